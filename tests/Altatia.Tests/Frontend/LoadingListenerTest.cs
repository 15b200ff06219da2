using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Altatia.Backend;
using Altatia.Backend.IO;
using Altatia.Frontend;
using Altatia.Model;
using Moq;
using Xunit;

namespace Altatia.Tests.Frontend
{
    [Collection("Language")]
    public class LoadingListenerTest : IDisposable
    {
        private readonly string profile = Path.Combine(Path.GetTempPath(), "altatia-listener-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(profile, true);
        }

        [Fact]
        public void PlaylistChangesAreSavedAfterAnImport()
        {
            Directory.CreateDirectory(profile);
            var library = Path.Combine(profile, "library.db");
            var backend = new BackendService(new Mock<IExceptionHandler>().Object);
            var listener = new LoadingListener(profile, backend, action => action());

            listener.ReplaceMusicCollection(Path.Combine(profile, "music")).AddPlaylist("Mix", new Song[0]);

            var watch = Stopwatch.StartNew();
            while (!File.Exists(library) && watch.Elapsed < TimeSpan.FromSeconds(5))
                Thread.Sleep(20);
            backend.Shutdown();
            Assert.Equal(new[] { "Mix" }, Storage.Load(backend.FileSystem, new[] { library }).MusicCollection.Playlists.Select(playlist => playlist.Name));
        }
    }
}
