/*
 * Sets up two tagged MP3s, a PNG to pick as cover, and a saved library naming both songs.
 * LoadingListener then loads that library over a BackendService that reports errors to TestFiles.
 * SingleAlbumEditor is opened on Album A inside mocked windows, tabs, text boxes and buttons. The
 * test renames the album, clicks a button on the album tab while the file dialog mock returns the
 * PNG, and clicks the editor window's first button. It then checks the collection, the tags on
 * disk, the written cover, the dialog's closing and that no error was reported.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Altatia.Backend;
using Altatia.Backend.IO;
using Altatia.Frontend;
using Altatia.Frontend.Editor;
using Altatia.GUI;
using Altatia.Model;
using Altatia.Tests.Backend;
using Moq;
using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>The album editor as a media view opens it, with Moq's controls standing in for the windows.</summary>
    [Collection("Language")]
    public class EditorTest : IDisposable
    {
        private readonly TestFiles files = new TestFiles();

        public void Dispose()
        {
            files.Dispose();
        }

        /// <summary>A tab whose text boxes and buttons are each a control of their own (Moq hands out one for all).</summary>
        private static ITabPanel Tab()
        {
            // Returns(lambda) evaluates the lambda on each call, so every CreateTextBox or
            // CreateButton gives a new control.
            var tab = ApplicationTest.Controls.Create<ITabPanel>();
            Mock.Get(tab).Setup(panel => panel.CreateTextBox()).Returns(() => ApplicationTest.Controls.Create<ITextBox>());
            Mock.Get(tab).Setup(panel => panel.CreateButton()).Returns(() => ApplicationTest.Controls.Create<IButton>());
            return tab;
        }

        private static T Created<T>(object control, string method, int index)
        {
            // Finds the control returned by the index-th call of method on a mock, so the test
            // reaches the editor's controls in the order it created them. For example, index 0 of
            // CreateTextBox on the album tab is its first text box. ElementAt throws if there were
            // fewer calls.
            return (T)((IMocked)control).Mock.Invocations.Where(invocation => invocation.Method.Name == method).ElementAt(index).ReturnValue;
        }

        [Fact]
        public void AlbumRenamedWithACoverFromAFileIsWrittenToTheFilesAndTheCollection()
        {
            string one = files.Mp3("Music/A/1.mp3", "One", "X", "Rock", "Album A", 1, 1);
            string two = files.Mp3("Music/A/2.mp3", "Two", "X", "Rock", "Album A", 1, 2);
            string picked = Path.Combine(files.Root, "picked.png");
            File.WriteAllBytes(picked, TestFiles.Png(300, 200, Color.Blue));
            string profile = Path.Combine(files.Root, "Profile");
            Directory.CreateDirectory(profile);
            var saved = new Library();
            saved.ReplaceMusicCollection(Path.Combine(files.Root, "Music")).Update(new[] { one, two }.Select((path, i) =>
                new SongData(path, null, DateTime.UtcNow, TimeSpan.Zero, null, null, "Song " + i, new[] { "X" }, new[] { "Rock" }, "Album A", 1, i + 1)).ToList());
            File.WriteAllBytes(Path.Combine(profile, "library.db"), Storage.Save(saved));
            var backend = new BackendService(files);
            // Stands for the window thread: the safeInvoke below runs each action while holding
            // this lock.
            var windowThread = new object();
            var listener = new LoadingListener(profile, backend, action => { lock (windowThread) action(); });
            MusicCollection collection = listener.MusicCollection;

            var window = ApplicationTest.Controls.Create<IWindow>();
            // Buttons on the editor window are each a control of their own, so the first one can
            // be picked out.
            Mock.Get(window).Setup(dialog => dialog.CreateButton()).Returns(() => ApplicationTest.Controls.Create<IButton>());
            var tabs = new Mock<ITabControl>();
            tabs.Setup(control => control.AddTab(It.IsAny<string>())).Returns(() => Tab());
            Mock.Get(window).Setup(dialog => dialog.CreateTabControl()).Returns(tabs.Object);
            // Whatever the editor asks, the file dialog answers with picked.png.
            Mock.Get(window).Setup(dialog => dialog.SelectFile(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<int>(), It.IsAny<Filter[]>())).Returns(picked);
            var editor = new SingleAlbumEditor(Mock.Of<IWindow>(parent => parent.CreateWindow() == window), collection, backend, collection.FindAlbum("Album A"));
            ITabPanel albumTab = Created<ITabPanel>(editor.TabControl, "AddTab", 0);
            ITextBox albumText = Created<ITextBox>(albumTab, "CreateTextBox", 0);
            // Setting Text alone tells the editor nothing; raising TextChanged makes it read the
            // new name.
            albumText.Text = "Album B";
            Mock.Get(albumText).Raise(text => text.TextChanged += null);
            // Clicks the first button on the album tab. The assertions on cover.png below depend
            // on this click.
            Mock.Get(Created<IButton>(albumTab, "CreateButton", 0)).Raise(button => button.Clicked += null);
            lock (windowThread) // as on the window's thread, the backend's events wait until the editor has saved
                Mock.Get(Created<IButton>(editor.Window, "CreateButton", 0)).Raise(button => button.Clicked += null);
            // The assertions run only after the backend is shut down.
            backend.Shutdown();

            Assert.Null(collection.FindAlbum("Album A"));
            Album album = collection.FindAlbum("Album B");
            Assert.Equal(new[] { one, two }, album.Songs.Select(song => song.Path));
            using (TagLib.File file = TagLib.File.Create(two))
                Assert.Equal(new[] { "Album B", "X" }, new[] { file.Tag.Album, file.Tag.FirstPerformer });
            // The cover is written as cover.png in the songs' folder, still 300 × 200, and the
            // album's CoverData points to it.
            string cover = Path.Combine(Path.GetDirectoryName(one), "cover.png");
            using (var written = new Bitmap(cover))
                Assert.Equal(new Size(300, 200), written.Size);
            Assert.Equal(cover, album.CoverData.Path);
            Mock.Get(window).Verify(dialog => dialog.Close());
            Assert.Empty(files.Reported);
        }
    }
}
