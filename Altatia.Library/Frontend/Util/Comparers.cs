using System;
using System.Collections.Generic;
using System.Globalization;
using Altatia.Model;

namespace Altatia.Frontend.Util
{
	/// <summary>
	/// Default comparers.
	/// </summary>
	internal static class Comparers
	{
		#region Private Classes

		/// <summary>
		/// Shared base that compares strings in one culture, with nulls always ordered after
		/// non-null values.
		/// </summary>
		private abstract class BaseComparer
		{
			private readonly CultureInfo culture;

			protected BaseComparer(CultureInfo culture)
			{
				this.culture = culture;
			}

			protected int ComparePaths(Song first, Song second)
			{
				return CompareStrings(first.Path, second.Path);
			}

			/// <summary>
			/// Nulls are placed last explicitly so the order does not depend on the framework, and
			/// two nulls compare equal.
			/// </summary>
			protected int CompareStrings(string first, string second)
			{
				// Some frameworks order null elements first, others order null elements last
				if (first == null && second == null)
				{
					return 0;
				}
				if (first == null)
				{
					return 1;
				}
				if (second == null)
				{
					return -1;
				}
				// StringSort treats hyphens and apostrophes like other symbols instead of giving
				// them minimal weight.
				return string.Compare(first, second, culture, CompareOptions.StringSort);
			}
		}

		private sealed class AlphabeticalAlbumComparer : BaseComparer, IComparer<Album>
		{
			internal AlphabeticalAlbumComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(Album first, Album second)
			{
				return CompareStrings(first.Name, second.Name);
			}
		}

		private sealed class AlphabeticalSongComparer : BaseComparer, IComparer<Song>
		{
			internal AlphabeticalSongComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(Song first, Song second)
			{
				int result = CompareStrings(first.Title, second.Title);
				if (result != 0)
				{
					return result;
				}
				// Songs with equal titles are ordered by path, so distinct songs still get a
				// definite order.
				return ComparePaths(first, second);
			}
		}

		private sealed class AlphabeticalPlaylistComparer : BaseComparer, IComparer<Playlist>
		{
			internal AlphabeticalPlaylistComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(Playlist first, Playlist second)
			{
				return CompareStrings(first.Name, second.Name);
			}
		}

		private sealed class AlphabeticalTextComparer : BaseComparer, IComparer<string>
		{
			internal AlphabeticalTextComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(string first, string second)
			{
				return CompareStrings(first, second);
			}
		}

		private sealed class AlphabeticalArtistComparer : BaseComparer, IComparer<Song>
		{
			internal AlphabeticalArtistComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(Song first, Song second)
			{
				// A song without artists counts as having a null artist, so it sorts after songs
				// that have one.
				string firstArtist = first.Artists.Count == 0 ? null : first.Artists[0];
				string secondArtist = second.Artists.Count == 0 ? null : second.Artists[0];
				return CompareStrings(firstArtist, secondArtist);
			}
		}

		private sealed class AlbumComparer : BaseComparer, IComparer<Song>
		{
			internal AlbumComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(Song first, Song second)
			{
				// order by album
				if (first.Album != second.Album)
				{
					int result = CompareStrings(first.Album?.Name, second.Album?.Name);
					if (result != 0)
					{
						return result;
					}
					return ComparePaths(first, second);
				}

				// Two songs that both have no album compare equal here, leaving the order to any
				// following comparer.
				if (first.Album != null && second.Album != null)
				{
					// same album, order by disc
					int? firstDisc = first.Disc?.Number;
					int? secondDisc = second.Disc?.Number;
					if (firstDisc != secondDisc)
					{
						// Move null discs last
						if (firstDisc == null)
						{
							return 1;
						}
						if (secondDisc == null)
						{
							return -1;
						}
						// Order discs
						int result = (int)firstDisc - (int)secondDisc;
						if (result != 0)
						{
							return result;
						}
						return ComparePaths(first, second);
					}
					// same disc, order by track
					if (first.Track != null || second.Track != null)
					{
						// Move null tracks last
						if (first.Track == null)
						{
							return 1;
						}
						if (second.Track == null)
						{
							return -1;
						}
						// Order tracks
						int result = (int)first.Track - (int)second.Track;
						if (result != 0)
						{
							return result;
						}
						return ComparePaths(first, second);
					}
				}

				// Equal
				return 0;
			}
		}

		/// <summary>
		/// The culture is passed only to satisfy the base constructor, because durations are not
		/// compared as strings.
		/// </summary>
		private sealed class DurationComparer : BaseComparer, IComparer<Song>
		{
			internal DurationComparer(CultureInfo culture)
				: base(culture)
			{
				// Do nothing
			}

			public int Compare(Song first, Song second)
			{
				return first.Duration.CompareTo(second.Duration);
			}
		}

		/// <summary>
		/// Inverts the sign of the wrapped comparer's result.
		/// </summary>
		private sealed class ReverseComparer<T> : IComparer<T>
		{
			private readonly IComparer<T> comparer;

			internal ReverseComparer(IComparer<T> comparer)
			{
				this.comparer = comparer;
			}

			public int Compare(T first, T second)
			{
				return comparer.Compare(first, second) * -1;
			}
		}

		/// <summary>
		/// Tries the comparers in the order given and returns the first non-zero result. Earlier
		/// comparers take priority.
		/// </summary>
		private sealed class MultiComparer<T> : IComparer<T>
		{
			private readonly List<IComparer<T>> comparers;

			internal MultiComparer(params IComparer<T>[] comparers)
			{
				this.comparers = new List<IComparer<T>>(comparers);
			}

			public int Compare(T first, T second)
			{
				foreach (IComparer<T> comparer in comparers)
				{
					int result = comparer.Compare(first, second);
					if (result != 0)
					{
						return result;
					}
				}
				return 0;
			}
		}

		#endregion

		#region Internal Static Properties

		/// <summary>
		/// Gets the comparer for alphabetically ordering albums.
		/// </summary>
		internal static IComparer<Album> AlphabeticalAlbums
		{
			// Every get creates a new comparer that captures the UI culture current at that
			// moment.
			get
			{
				return new AlphabeticalAlbumComparer(CultureInfo.CurrentUICulture);
			}
		}

		/// <summary>
		/// Gets the comparer for alphabetically ordering songs.
		/// </summary>
		internal static IComparer<Song> AlphabeticalSongs
		{
			get
			{
				return new AlphabeticalSongComparer(CultureInfo.CurrentUICulture);
			}
		}

		/// <summary>
		/// Gets the comparer for ordering by artist, then album, then title.
		/// </summary>
		internal static IComparer<Song> ArtistThenAlbumThenSong
		{
			get
			{
				// Songs without an album tie in the album step and are then ordered by title.
				return new MultiComparer<Song>(new AlphabeticalArtistComparer(CultureInfo.CurrentUICulture), new AlbumComparer(CultureInfo.CurrentUICulture), new AlphabeticalSongComparer(CultureInfo.CurrentUICulture));
			}
		}

		/// <summary>
		/// Gets the comparer for ordering by album.
		/// </summary>
		internal static IComparer<Song> AlbumThenSong
		{
			get
			{
				return new MultiComparer<Song>(new AlbumComparer(CultureInfo.CurrentUICulture), new AlphabeticalSongComparer(CultureInfo.CurrentUICulture));
			}
		}

		/// <summary>
		/// Gets the comparer for ordering by duration.
		/// </summary>
		internal static IComparer<Song> DurationThenSong
		{
			get
			{
				return new MultiComparer<Song>(new DurationComparer(CultureInfo.CurrentUICulture), new AlphabeticalSongComparer(CultureInfo.CurrentUICulture));
			}
		}

		/// <summary>
		/// Gets the comparer for alphabetically ordering playlists.
		/// </summary>
		internal static IComparer<Playlist> AlphabeticalPlaylists
		{
			get
			{
				return new AlphabeticalPlaylistComparer(CultureInfo.CurrentUICulture);
			}
		}

		/// <summary>
		/// Gets the comparer for alphabetically ordering text lines.
		/// </summary>
		internal static IComparer<string> AlphabeticalTexts
		{
			get
			{
				return new AlphabeticalTextComparer(CultureInfo.CurrentUICulture);
			}
		}

		#endregion

		#region Internal Static Methods

		/// <summary>
		/// Reverses the specified comparer.
		/// </summary>
		/// <typeparam name="T">The type of object to compare.</typeparam>
		/// <param name="comparer">The comparer to reverse.</param>
		/// <returns>The reversed comparer.</returns>
		internal static IComparer<T> Reverse<T>(IComparer<T> comparer)
		{
			return new ReverseComparer<T>(comparer);
		}

		#endregion
	}
}
