/*
 * Builds the whole frontend through the Application constructor, with Moq mocks for the toolkit
 * and a fresh profile folder per test. Controls makes every interface the code asks for into a
 * mock whose properties keep their values, and whose own returned controls are made the same way.
 * One test writes a library pointing at a missing folder and checks the warning and the window's
 * setup. One checks that the navigation's "New playlist" item runs without a music folder. One
 * drops songs on a playlist view and checks that the order is unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Altatia.Backend.IO;
using Altatia.Frontend;
using Altatia.Frontend.Views;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Model;
using Moq;
using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>The program's start through <see cref="Application"/>, with Moq's mocks standing in for the WPF toolkit.</summary>
    [Collection("Language")]
    public class ApplicationTest : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test has its own path. Every test
        /// must create the folder, because Directory.Delete in Dispose throws when it does not
        /// exist.
        /// </summary>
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
                // Goes through the same path Moq uses for unset returns, with no owning mock.
                return (T)new Controls().GetDefaultValue(typeof(T), null);
            }

            /// <summary>
            /// For an interface, builds a Mock&lt;T&gt; by reflection, since T is known only at run
            /// time. The mock gets this provider, so whatever its members return is made the same
            /// way. SetupAllProperties makes properties keep what is assigned.
            /// </summary>
            protected override object GetDefaultValue(Type type, Mock mock)
            {
                if (type.IsInterface)
                {
                    var control = (Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(type));
                    control.DefaultValueProvider = this;
                    control.GetType().GetMethod("SetupAllProperties").Invoke(control, null);
                    return control.Object;
                }
                // Any other type gets an empty array, a zeroed value such as 0 or false, or null
                // for classes such as string.
                return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void StartBuildsTheWindowAndWarnsWhenTheMusicFolderIsGone()
        {
            Directory.CreateDirectory(profile);
            var library = new Library();
            // The saved collection points at a folder that is never created. Application reads
            // this library.db at start and must warn about it.
            library.ReplaceMusicCollection(Path.Combine(profile, "gone"));
            File.WriteAllBytes(Path.Combine(profile, "library.db"), Storage.Save(library));
            var window = Controls.Create<IWindow>();
            var toolkit = new Mock<IToolkit>();
            toolkit.Setup(t => t.CreateWindow()).Returns(window);

            // All of the start happens in the constructor: loading, building the window,
            // registering media keys, opening.
            new Application(toolkit.Object, profile);

            Mock.Get(window).Verify(w => w.ShowWarning(It.IsAny<string>(), It.Is<string>(message => message.Contains(Path.Combine(profile, "gone")))));
            Mock.Get(window).Verify(w => w.RegisterMediaAction(MediaKey.PlayPause, It.IsAny<Action>()));
            Mock.Get(window).Verify(w => w.Open());
        }

        [Fact]
        public void NewPlaylistFromTheNavigationWithoutAMusicFolderDoesNotThrow()
        {
            Directory.CreateDirectory(profile);
            var window = Controls.Create<IWindow>();
            new Application(Mock.Of<IToolkit>(t => t.CreateWindow() == window), profile);

            IScrollPanel navigation = window.CreateScrollPanel();
            // Raising RightClicked on the navigation panel makes the frontend build its context
            // menu.
            Mock.Get(navigation).Raise(panel => panel.RightClicked += null);
            // The last AddItem call on the menu mock is taken as the item under test. Its label is
            // checked, and then its action is run; the test fails only if that throws.
            var item = Mock.Get(navigation.CreateContextMenu()).Invocations.Last(invocation => invocation.Method.Name == "AddItem");

            Assert.Equal("New playlist", item.Arguments[0]);
            ((Action)item.Arguments[1])();
        }

        [Fact]
        public void SongsDroppedFromAnotherViewLeaveThePlaylistsOrder()
        {
            Directory.CreateDirectory(profile);
            var library = new Library();
            MusicCollection saved = library.ReplaceMusicCollection(Path.Combine(profile, "gone"));
            // Three songs named 1.mp3 to 3.mp3 in the missing folder. The playlist Mix holds them
            // ordered by path.
            saved.Update(Enumerable.Range(1, 3).Select(track => new SongData(Path.Combine(profile, "gone", track + ".mp3"), null, DateTime.UtcNow,
                TimeSpan.Zero, null, null, "Song " + track, new[] { "X" }, new[] { "Rock" }, "Album A", 1, track)).ToList());
            saved.AddPlaylist("Mix", saved.Songs.OrderBy(song => song.Path));
            File.WriteAllBytes(Path.Combine(profile, "library.db"), Storage.Save(library));
            var window = Controls.Create<IWindow>();
            var application = new Application(Mock.Of<IToolkit>(t => t.CreateWindow() == window), profile);
            Playlist playlist = application.MusicCollection.Playlists.Single();
            var order = playlist.Songs.ToList();
            var panel = Controls.Create<IPanel>();
            // Set up only after the start, so the panel mock reaches the PlaylistView built next
            // and not the main window's views.
            Mock.Get(window).Setup(w => w.CreatePanel()).Returns(panel);

            // Gives the view a size before SizeChanged is raised.
            new PlaylistView(application, playlist).Resize(0, 0, 800, 600);
            Mock.Get(panel).Raise(view => view.SizeChanged += null);
            // Reaches the song list through the same shared mocks the view was given when it built
            // its controls.
            IPanel list = panel.CreateScrollPanel().CreatePanel();
            Mock.Get(list.CreatePanel()).Raise(song => song.LeftClicked += null); // the songs share one mock: the last one ends selected
            // A drop object with ID 7 at the top of the list. The assertion requires that this
            // drop leaves the playlist's order as it was.
            Mock.Get(list).Raise(view => view.Dropped += null, Mock.Of<IDropObject>(drop => drop.ID == 7 && drop.MouseY == 0));

            Assert.Equal(order, playlist.Songs);
        }
    }
}
