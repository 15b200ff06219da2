using System;
using System.IO;
using Altatia.Backend.IO;
using Altatia.Frontend;
using Altatia.GUI;
using Altatia.Model;
using Moq;
using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>The program's start through <see cref="Application"/>, with Moq's mocks standing in for the WPF toolkit.</summary>
    [Collection("Language")]
    public class ApplicationTest : IDisposable
    {
        private readonly string profile = Path.Combine(Path.GetTempPath(), "altatia-app-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(profile, true);
        }

        /// <summary>Mocks whose properties keep what is set, as the toolkit's controls do.</summary>
        internal sealed class Controls : DefaultValueProvider
        {
            internal static T Create<T>()
            {
                return (T)new Controls().GetDefaultValue(typeof(T), null);
            }

            protected override object GetDefaultValue(Type type, Mock mock)
            {
                if (type.IsInterface)
                {
                    var control = (Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(type));
                    control.DefaultValueProvider = this;
                    control.GetType().GetMethod("SetupAllProperties").Invoke(control, null);
                    return control.Object;
                }
                return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void StartBuildsTheWindowAndWarnsWhenTheMusicFolderIsGone()
        {
            Directory.CreateDirectory(profile);
            var library = new Library();
            library.ReplaceMusicCollection(Path.Combine(profile, "gone"));
            File.WriteAllBytes(Path.Combine(profile, "library.db"), Storage.Save(library));
            var window = Controls.Create<IWindow>();
            var toolkit = new Mock<IToolkit>();
            toolkit.Setup(t => t.CreateWindow()).Returns(window);

            new Application(toolkit.Object, profile);

            Mock.Get(window).Verify(w => w.ShowWarning(It.IsAny<string>(), It.Is<string>(message => message.Contains(Path.Combine(profile, "gone")))));
            Mock.Get(window).Verify(w => w.RegisterMediaAction(MediaKey.PlayPause, It.IsAny<Action>()));
            Mock.Get(window).Verify(w => w.Open());
        }
    }
}
