/*
 * Loads the library from the profile's database file and its backup, applies its volume and
 * locale, and keeps it in sync with backend events. Every backend callback is routed through the
 * supplied safeInvoke delegate. Every change calls Dirty, which starts a DelayedTask that runs
 * Save through safeInvoke after 100 ms. Playback state (queue, current file, position) is marked
 * for saving only when Playback.Store is set, which the Resume setting decides. Position changes
 * are written to the library only at intervals, and the rest is held until SavePlaybackPosition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Altatia.Backend;
using Altatia.Backend.IO;
using Altatia.Commons;
using Altatia.Frontend.Util;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend
{
	internal sealed class LoadingListener
	{
		private const string LIBRARY_FILENAME = "library.db";
		private const string BACKUP_FILENAME = "library.db.backup";

		private static readonly TimeSpan SAVE_DELAY = TimeSpan.FromMilliseconds(100);
		private static readonly TimeSpan PLAYBACK_SAVE_INTERVAL = TimeSpan.FromSeconds(15);

		private readonly string libraryFile;
		private readonly string backupFile;

		private readonly Language language;
		private readonly BackendService backend;
		private readonly DelayedTask delayedSaver;

		private readonly Library library;

		/// <summary>
		/// The latest reported position, which may be ahead of the value written into the library.
		/// </summary>
		private TimeSpan unsavedPosition;

		internal LoadingListener(string profile, BackendService backend, Action<Action> safeInvoke)
		{
			language = new Language("Settings");
			this.backend = backend;

			delayedSaver = new DelayedTask(
				() => safeInvoke(Save),
				SAVE_DELAY);

			libraryFile = Path.Combine(profile, LIBRARY_FILENAME);
			backupFile = Path.Combine(profile, BACKUP_FILENAME);

			library = Storage.Load(backend.FileSystem, new[] { libraryFile, backupFile });
			unsavedPosition = TimeSpan.Zero;

			// Loading must happen first, because the volume and the locale below both come from
			// the stored settings.
			backend.PlayQueue.Volume = library.Settings.Volume;

			// Recomputing Store on any settings change lets a new Resume mode take effect at once.
			library.Settings.Changed += UpdatePlayback;
			library.Settings.Changed += Dirty;

			if(library.MusicCollection != null)
			{
				library.MusicCollection.Added += LoadCovers;
				library.MusicCollection.PlaylistsChanged += Dirty;
			}

			Language.Update(library.Settings.Locale);

			backend.FileSystem.SongUpdates += data => safeInvoke(
				() => UpdateMusicCollection(data));

			backend.FileSystem.DeletedSongs += files => safeInvoke(
				() => DeleteFromMusicCollection(files));

			backend.FileSystem.CoverUpdate += (album, cover) => safeInvoke(
				() => SetCover(album, cover));

			backend.PlayQueue.EnqueuedChanged += files => safeInvoke(
				() => UpdatePlayback(files));

			backend.PlayQueue.SongChanged += (previous, current, next) => safeInvoke(
				() => UpdatePlayback(current));

			backend.PlayQueue.PositionChanged += position => safeInvoke(
				() => UpdatePlayback(position));

			backend.Updater.LatestVersion += update => safeInvoke(
				() => Settings.Update = update);
		}

		internal Settings Settings
		{
			get { return library.Settings; }
		}

		internal MusicCollection MusicCollection
		{
			get { return library.MusicCollection; }
		}

		internal Playback Playback
		{
			get { return library.Playback; }
		}

		internal MusicCollection ReplaceMusicCollection(string path)
		{
			// Detaching the old collection's handlers stops it from loading covers or scheduling
			// saves once it is replaced.
			if(library.MusicCollection != null)
			{
				library.MusicCollection.Added -= LoadCovers;
				library.MusicCollection.PlaylistsChanged -= Dirty;
				backend.AbortLoading();
			}

			var collection = library.ReplaceMusicCollection(path);

			if(collection != null)
			{
				collection.Added += LoadCovers;
				collection.PlaylistsChanged += Dirty;
			}

			// Always marks the library dirty, even when the new collection is null.
			Dirty();
			return collection;
		}

		internal void CheckForModifications()
		{
			if(MusicCollection != null)
			{
				var songData = new List<SongData>();

				foreach(var song in MusicCollection.Songs)
					songData.Add(song.Data);

				// Passes the stored song data and each album's current cover so the backend can
				// compare them against the files on disk.
				backend.FileSystem.RefreshMusicCollection(MusicCollection.Path, songData);

				foreach(var album in MusicCollection.Albums)
					backend.FileSystem.RefreshCover(album, GetCoverPaths(album), Sizes.CoverSize, album.CoverData);
			}
		}

		internal void SavePlaybackPosition()
		{
			// Writes the held-back position and saves at once rather than through the delay. It
			// writes nothing when the position is unchanged.
			if(unsavedPosition != library.Playback.CurrentPosition)
			{
				library.Playback.CurrentPosition = unsavedPosition;

				if(library.Playback.Store)
					Save();
			}
		}

		private IList<string> GetCoverPaths(Album album)
		{
			var paths = new List<string>();

			// Candidate cover locations in order: the album folder unless it is the collection
			// root, then the first disc's folder unless it is the root or the album folder, then
			// the first song's path. An album in /Music/A with its disc in /Music/A/CD1 gives
			// /Music/A, /Music/A/CD1 and that song's path.
			if(album.CommonPath != null && !album.CommonPath.Equals(library.MusicCollection.Path))
				paths.Add(album.CommonPath);

			if(album.Discs.Count > 0)
			{
				var disc = album.Discs[0];

				if(disc.CommonPath != null && !disc.CommonPath.Equals(library.MusicCollection.Path) &&
					!disc.CommonPath.Equals(album.CommonPath))
				{
					paths.Add(disc.CommonPath);
				}

				if(disc.Songs.Count > 0)
					paths.Add(disc.Songs[0].Path);
			}

			return paths;
		}

		private void UpdateMusicCollection(ICollection<SongData> data)
		{
			if(MusicCollection != null)
			{
				MusicCollection.Update(data);
				Dirty();
			}
		}

		private void DeleteFromMusicCollection(ICollection<string> files)
		{
			if(MusicCollection != null)
			{
				MusicCollection.Delete(files);
				Dirty();
			}
		}

		private void LoadCovers(ICollection<Album> albums, ICollection<Song> songs)
		{
			foreach(var album in albums)
				backend.FileSystem.LoadCover(album, GetCoverPaths(album), Sizes.CoverSize);
		}

		private void SetCover(Album album, CoverData cover)
		{
			// Ignores covers that arrive for albums of a collection that has since been replaced.
			if(library.MusicCollection == album.MusicCollection)
			{
				if(cover != null && cover.Path != null)
				{
					Logger.Info("Set new cover for album \"{}\"", album.Name);
					album.CoverData = cover;
					Dirty();
				}
				else
				{
					// A null cover, or one without a path, clears the album's cover.
					Logger.Info("Remove cover from album \"{}\"", album.Name);
					album.CoverData = cover;
					Dirty();
				}
			}
		}

		private void UpdatePlayback()
		{
			// Store holds when Resume is Always, or when it is AudiobooksOnly and the current file
			// is a song in the collection with an audiobook genre.
			var value = library.Settings.Resume == ResumeMode.Always ||
				(library.Settings.Resume == ResumeMode.AudiobooksOnly &&
				library.Playback.CurrentFile != null && library.MusicCollection
				?.FindSong(library.Playback.CurrentFile) is Song song && IsAudiobook(song));

			if(value != library.Playback.Store)
			{
				library.Playback.Store = value;
				Dirty();
			}
		}

		private void UpdatePlayback(IReadOnlyList<string> files)
		{
			// The queue is always kept in memory, but it is only scheduled for saving while Store
			// is set.
			library.Playback.Files = files;

			if(library.Playback.Store)
				Dirty();
		}

		private void UpdatePlayback(string currentFile)
		{
			// The current file is set before Store is recomputed, because the audiobook check
			// reads it.
			library.Playback.CurrentFile = currentFile;
			UpdatePlayback();

			if(library.Playback.Store)
				Dirty();
		}

		private void UpdatePlayback(TimeSpan position)
		{
			var previous = library.Playback.CurrentPosition;

			// Writes the position when it resets to zero, moves backwards, or advances 15 s or
			// more. With 30 s stored, 40 s is only held in unsavedPosition, while 45 s or 10 s is
			// written.
			if(position == TimeSpan.Zero || position < previous || position >= previous.Add(PLAYBACK_SAVE_INTERVAL))
			{
				library.Playback.CurrentPosition = position;

				if(library.Playback.Store)
					Dirty();
			}

			unsavedPosition = position;
		}

		private bool IsAudiobook(Song song)
		{
			// Compares the comma-separated genres of the "AudiobooksGenres" entry with each song
			// genre, trimmed and case-insensitive.
			foreach(var genre in language["AudiobooksGenres"].Split(','))
			{
				foreach(var songGenre in song.Genres)
				{
					if(String.Equals(genre.Trim(), songGenre.Trim(), StringComparison.InvariantCultureIgnoreCase))
						return true;
				}
			}

			return false;
		}

		private void Dirty()
		{
			delayedSaver.Start();
		}

		private void Save()
		{
			backend.FileSystem.WriteData(libraryFile, backupFile, Storage.Save(library));
		}
	}
}
