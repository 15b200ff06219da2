/*
 * Base class for views that list albums and songs. It forwards the music collection's add, update
 * and delete events to abstract handlers and lays the view out again when file-system loading
 * starts or finishes. It also keeps the song composites that show the playing song in step with
 * the play queue. Layout picks one of three states: a loading ring while empty and loading, a text
 * label while empty and idle, or content layout by the subclass. The menu, play, enqueue, edit and
 * playlist actions hand the chosen albums and songs to the play queue, an editor or the
 * collection, then clear the selection.
 */
using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Editor;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Logging;
using Altatia.Model;
using System;
using System.Collections.Generic;

namespace Altatia.Frontend.Views
{
	internal abstract class AbstractMediaView : AbstractView<IPanel>, IView
	{
		private readonly Language language;
		/// <summary>
		/// Composites currently drawn with IsCurrent set, kept so UpdateCurrentSong can reset
		/// exactly these before marking new ones.
		/// </summary>
		private readonly ISet<SongComposite> currentSongComposites;

		/// <summary>
		/// Both indicators exist only while the view is empty and are null otherwise; Layout
		/// creates and disposes them on demand.
		/// </summary>
		private ILabel emptyLabel;
		private ILoadingRing loadingRing;

		/// <summary>
		/// Subscribes every collection and backend handler that Dispose later detaches. Play-queue
		/// song changes reach UpdateCurrentSong through FireCurrentSongChanged and the
		/// CurrentSongChanged event.
		/// </summary>
		internal AbstractMediaView(Application application) : base(application, application.Window.CreatePanel())
		{
			language = new Language("Media");

			MusicCollection.Added += Add;
			MusicCollection.Updated += Update;
			MusicCollection.Deleted += Delete;
			// Both the start and the end of loading re-run Layout, so the view can switch between
			// the ring and the label.
			Backend.FileSystem.StartedLoading += SafeLayout;
			Backend.FileSystem.FinishedLoading += SafeLayout;
			Backend.PlayQueue.SongChanged += FireCurrentSongChanged;
			currentSongComposites = new HashSet<SongComposite>();
			CurrentSongChanged += UpdateCurrentSong;
		}

		public event Action<string> CurrentSongChanged;

		protected abstract bool IsEmpty
		{
			get;
		}

		public Language Language => language;

		protected string CurrentSong => Application.CurrentSong;

		protected virtual bool IsLoading => Backend.FileSystem.IsLoading;

		protected virtual string EmptyText => language["Empty"];

		/// <summary>
		/// Detaches the handlers added in the constructor; CurrentSongChanged is this object's own
		/// event and is left as is.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			MusicCollection.Added -= Add;
			MusicCollection.Updated -= Update;
			MusicCollection.Deleted -= Delete;
			Backend.FileSystem.StartedLoading -= SafeLayout;
			Backend.FileSystem.FinishedLoading -= SafeLayout;
			Backend.PlayQueue.SongChanged -= FireCurrentSongChanged;
		}

		/// <summary>
		/// Applies the shared ring style; the caller owns the ring and must dispose it.
		/// </summary>
		protected static ILoadingRing CreateLoadingRing( IContainerControl parent)
		{
			ILoadingRing loadingRing = parent.CreateLoadingRing();
			loadingRing.Color = Colors.GrayDark;
			loadingRing.Thickness = Sizes.LoadingRingThickness;
			loadingRing.Duration = Durations.LoadingRingRotation;
			loadingRing.Size = Sizes.LoadingRingSize;
			return loadingRing;
		}

		/// <summary>
		/// Marks a freshly built composite as current when its song path matches the playing song,
		/// and records it so the next UpdateCurrentSong unmarks it.
		/// </summary>
		protected virtual void HandleNewSongComposite(SongComposite composite, Song song)
		{
			if (Application.CurrentSong == song.Path)
			{
				composite.IsCurrent = true;
				currentSongComposites.Add(composite);
			}
		}

		/// <summary>
		/// Indicators are centred in the panel width minus the navigation width, raised by
		/// paddingTop. For example, a panel 400 high and a label 20 high give a top of (400 - 16 -
		/// 20) / 2 - 16 = 166.
		/// </summary>
		protected override void Layout()
		{
			const int navigationWidth = Sizes.NavigationWidth;
			const int ringWidth = Sizes.LoadingRingSize;
			const int paddingTop = 16;

			if (IsEmpty)
			{
				// The opposite indicator is disposed before the needed one is created, so at most
				// one of them exists at a time.
				if (IsLoading)
				{
					if (emptyLabel != null)
						DisposeEmptyLabel();
					if (loadingRing == null)
						CreateLoadingRing();
					loadingRing.Left = (Panel.Width - navigationWidth - ringWidth) / 2;
					loadingRing.Top = (Panel.Height - paddingTop - ringWidth) / 2 - paddingTop;
				}
				else
				{
					if (loadingRing != null)
						DisposeLoadingRing();
					if (emptyLabel == null)
						CreateEmptyLabel();
					emptyLabel.Left = (Panel.Width - navigationWidth - emptyLabel.Width) / 2;
					emptyLabel.Top = (Panel.Height - paddingTop - emptyLabel.Height) / 2 - paddingTop;
				}
				// Called in both empty cases, so the subclass can drop its content whatever
				// indicator is shown.
				Layout(true);
			}
			else
			{
				if (emptyLabel != null)
					DisposeEmptyLabel();
				if (loadingRing != null)
					DisposeLoadingRing();
				Layout(false);
			}
		}

		/// <summary>
		/// Builds Play and Enqueue entries, then Open and Edit for exactly one album with no songs,
		/// or Edit for songs only. An Add to submenu follows with a new playlist entry and each
		/// existing playlist. The lambdas capture albums and songs, so the actions use these lists
		/// when clicked.
		/// </summary>
		protected virtual void ShowMenu(IList<Album> albums, IList<Song> songs)
		{
			IContextMenu menuPlay = Panel.CreateContextMenu();
			menuPlay.AddItem(language["Play"], () => Play(albums, songs), true);
			menuPlay.AddItem(language["Enqueue"], () => Enqueue(albums, songs));

			if (albums.IsSingleton() && songs.IsEmpty())
			{
				menuPlay.AddSeparator();
				if (!(this is AlbumDetailsView))
					menuPlay.AddItem(language["Open"], () => Application.Overlay = new AlbumDetailsView(Application, albums.GetFirst()));
				menuPlay.AddItem(language["Edit"], () => Edit(albums.GetFirst()));
			}
			else if (albums.IsEmpty() && !songs.IsEmpty())
			{
				menuPlay.AddSeparator();
				menuPlay.AddItem(language["Edit"], () => Edit(new List<Song>(songs)));
			}

			IContextSubMenu menuAdd = menuPlay.CreateSubMenu(language["AddTo"]);
			menuAdd.AddItem(language["NewPlaylist"], () => CreatePlaylist(albums, songs));

			// Sorting a copy leaves the collection's own playlist order untouched.
			List<Playlist> playlists = new List<Playlist>(MusicCollection.Playlists);
			playlists.Sort(Comparers.AlphabeticalPlaylists);
			if (playlists.Count > 0)
			{
				menuAdd.AddSeparator();
				foreach (Playlist playlist in playlists)
					menuAdd.AddItem(playlist.Name, () => ExtendPlaylist(playlist, albums, songs));
			}

			menuPlay.Open();
		}

		protected virtual void Play(Album album)
		{
			Logger.Info("Start album \"{}\" with {} song(s)", album.Name, album.AudioFiles.Count);
			Backend.PlayQueue.Play(album.AudioFiles);
			ClearSelection();
		}

		/// <summary>
		/// Resolves the start song to its index in songs. A song missing from the list logs an
		/// error and nothing plays; otherwise the index overload runs.
		/// </summary>
		protected virtual void Play(IList<Song> songs, Song start)
		{
			int offset = songs.IndexOf(start);
			if (offset < 0)
			{
				Logger.Error("Failed to trigger playing song: Collection of queued songs does not contain \"{}\"", start);
				return;
			}
			Play(songs, offset);
		}

		/// <summary>
		/// Paths are gathered before the range check. For example, with 3 songs a start of 3 is
		/// rejected and nothing is queued.
		/// </summary>
		protected virtual void Play(IList<Song> songs, int start)
		{
			List<string> filenames = new List<string>();
			foreach (Song song in songs)
				filenames.Add(song.Path);

			if (start < 0 || start >= filenames.Count)
			{
				Logger.Error("Failed to trigger playing song: \"{}\" is out of range", start);
				return;
			}

			if (filenames.Count == 1)
				Logger.Info("Start song \"{}\"", songs[start].Title);
			else
				Logger.Info("Start song \"{}\" within a queue of {} song(s)", songs[start].Title, songs.Count);
			Backend.PlayQueue.Play(filenames, start);
			ClearSelection();
		}

		/// <summary>
		/// Replaces the queue with the album files followed by the song paths. The log line names
		/// one album when there are no songs, names the first song when there are no albums, and
		/// otherwise counts both.
		/// </summary>
		protected virtual void Play(IList<Album> albums, IList<Song> songs)
		{
			List<Album> albumList = new List<Album>(albums);
			List<Song> songList = new List<Song>(songs);

			IList<string> files = ExtractFiles(albums, songs);

			if (songList.Count == 0 && albumList.Count == 1)
				Logger.Info("Start album \"{}\" with {} song(s)", albumList[0], files.Count);
			else if (songList.Count != 0 && albumList.Count == 0)
				Logger.Info("Start song \"{}\" within a queue of {} song(s)", songList[0].Title, files.Count);
			else
				Logger.Info("Start {} album(s) and {} song(s)", albumList.Count, songList.Count);
			Backend.PlayQueue.Play(files);
			ClearSelection();
		}

		protected virtual void Play(Song song)
		{
			Logger.Info("Start song \"{}\"", song.Title);
			Backend.PlayQueue.Play(song.Path);
			ClearSelection();
		}

		protected virtual void Enqueue(Album album)
		{
			Logger.Info("Enqueue album \"{}\" with {} song(s)", album.Name, album.AudioFiles.Count);
			Backend.PlayQueue.Append(album.AudioFiles);
			ClearSelection();
		}

		/// <summary>
		/// Same selection and logging as the play overload, but appends to the queue instead of
		/// replacing it.
		/// </summary>
		protected virtual void Enqueue(IList<Album> albums, IList<Song> songs)
		{
			List<Album> albumList = new List<Album>(albums);
			List<Song> songList = new List<Song>(songs);

			IList<string> files = ExtractFiles(albums, songs);

			if (songList.Count == 0 && albumList.Count == 1)
				Logger.Info("Enqueue album \"{}\" with {} song(s)", albumList[0], files.Count);
			else if (songList.Count != 0 && albumList.Count == 0)
				Logger.Info("Enqueue song \"{}\" within a queue of {} song(s)", songList[0].Title, files.Count);
			else
				Logger.Info("Enqueue {} album(s) and {} song(s)", albumList.Count, songList.Count);
			Backend.PlayQueue.Append(files);
			ClearSelection();
		}

		protected virtual void Edit(Album album)
		{
			Logger.Info("Open tag editor for album \"{}\"", album.Name);
			new SingleAlbumEditor(Window, MusicCollection, Backend, album).Open();
			ClearSelection();
		}

		/// <summary>
		/// Exactly one song opens the single-song editor; any other count, zero included, opens the
		/// multi-song editor.
		/// </summary>
		protected virtual void Edit(IList<Song> songs)
		{
			Logger.Info("Open tag editor for {} song(s)", songs.Count);
			if (songs.Count == 1)
				new SingleSongEditor(Window, MusicCollection, Backend, songs[0]).Open();
			else
				new MultipleSongsEditor(Window, MusicCollection, Backend, songs).Open();

			ClearSelection();
		}

		/// <summary>
		/// One album with no songs gives its name, and one song with no albums gives its title.
		/// Larger counts are formatted, so no songs and 3 albums yields the CountAlbums text for 3.
		/// Both kinds give both counts joined by the AndConnector text, and both empty gives
		/// CountAlbums for 0.
		/// </summary>
		protected string GenerateDragHint(IEnumerable<Album> albums, IEnumerable<Song> songs)
		{
			if (songs.IsEmpty())
			{
				if (albums.IsSingleton())
					return albums.GetFirst().Name;
				else
					return language.Format("CountAlbums", albums.Count());
			}
			else if (albums.IsEmpty())
			{
				if (songs.IsSingleton())
					return songs.GetFirst().Title;
				else
					return language.Format("CountTitles", songs.Count());
			}
			else
			{
				return language.Format("CountAlbums", albums.Count()) + " " + language["AndConnector"] + " " + language.Format("CountTitles", songs.Count());
			}
		}

		/// <summary>
		/// Called at the end of every play, enqueue and edit action.
		/// </summary>
		protected abstract void ClearSelection();

		/// <summary>
		/// Album files come first in album order, then song paths; duplicates are kept.
		/// </summary>
		protected static IList<string> ExtractFiles(IEnumerable<Album> albums, IEnumerable<Song> songs)
		{
			List<string> files = new List<string>();
			foreach (Album album in albums)
				files.AddRange(album.AudioFiles);
			foreach (Song song in songs)
				files.Add(song.Path);
			return files;
		}

		/// <summary>
		/// Receives true when the view has no items, after the empty or loading indicator has been
		/// handled.
		/// </summary>
		protected abstract void Layout(bool empty);

		protected abstract void Add(ICollection<Album> albums, ICollection<Song> songs);

		protected abstract void Update(ICollection<Album> albums, ICollection<Song> songs);
		protected abstract void Delete(ICollection<Album> albums, ICollection<Song> songs);

		/// <summary>
		/// Expands albums through their Songs rather than file paths, since the playlist holds Song
		/// objects; the new playlist gets an empty name.
		/// </summary>
		private void CreatePlaylist(IEnumerable<Album> albums, IEnumerable<Song> songs)
		{
			List<Song> newSongs = new List<Song>();
			foreach (Album album in albums)
				newSongs.AddRange(album.Songs);
			newSongs.AddRange(songs);

			Logger.Info("Create a new playlist with {} song(s)", newSongs.Count);
			MusicCollection.AddPlaylist(string.Empty, newSongs);
		}

		private void ExtendPlaylist(Playlist playlist, IEnumerable<Album> albums, IEnumerable<Song> songs)
		{
			List<Song> newSongs = new List<Song>();
			foreach (Album album in albums)
				newSongs.AddRange(album.Songs);
			newSongs.AddRange(songs);

			Logger.Info("Add {} song(s) to playlist \"{}\"", newSongs.Count, playlist.Name);
			playlist.Add(newSongs);
		}

		/// <summary>
		/// Reads EmptyText only when the label is created, so a changed text appears after the
		/// label is rebuilt.
		/// </summary>
		private void CreateEmptyLabel()
		{
			emptyLabel = Panel.CreateLabel();
			emptyLabel.Text = EmptyText;
		}

		private void CreateLoadingRing()
		{
			loadingRing = CreateLoadingRing(Panel);
		}

		/// <summary>
		/// Setting the field to null lets Layout's null checks decide when to recreate the label;
		/// the same holds for the ring.
		/// </summary>
		private void DisposeEmptyLabel()
		{
			emptyLabel.Dispose();
			emptyLabel = null;
		}

		private void DisposeLoadingRing()
		{
			loadingRing.Dispose();
			loadingRing = null;
		}

		private void SafeLayout()
		{
			SafeInvoke(Layout);
		}

		/// <summary>
		/// Only the current path is forwarded; the previous and next paths are ignored.
		/// </summary>
		private void FireCurrentSongChanged(string previous, string current, string next)
		{
			SafeInvoke(() => CurrentSongChanged?.Invoke(current));
		}

		/// <summary>
		/// Clears the old marks first. A null path or a path missing from the collection leaves no
		/// composite marked; otherwise every composite the subclass returns for the song is marked
		/// and recorded.
		/// </summary>
		private void UpdateCurrentSong(string path)
		{
			foreach (SongComposite control in currentSongComposites)
				control.IsCurrent = false;
			currentSongComposites.Clear();

			if (path != null)
			{
				Song song = MusicCollection.FindSong(path);
				if (song != null)
					foreach (SongComposite control in GetComposites(song))
					{
						control.IsCurrent = true;
						currentSongComposites.Add(control);
					}
			}
		}

		protected abstract IEnumerable<SongComposite> GetComposites(Song song);
	}
}
