/*
 * Keeps a fixed snapshot of songs next to a parallel array of pending edits, with one slot per
 * song index. Each Set method fills that slot with a complete SongData, copying every field from
 * the previous edit or, if there is none, from the original Song, and replacing only the one field
 * being set. Each Get method reads the edit when one exists and otherwise the original. The
 * Changed methods compare one field of the edit with the original, and IsChanged combines them.
 * Changes gathers only the edits that still differ, so an edit set back to its original values
 * drops out. Undo empties a slot, and every index must lie in 0..Count-1.
 */
using System.Collections.Generic;
using Altatia.Model;

namespace Altatia.Frontend.Editor
{
    internal sealed class SongsChangesStorage
    {
        /// <summary>
        /// CopyTo fills a new array with the list's element references, so later adding or removing
        /// items in the caller's list does not alter this snapshot.
        /// </summary>
        private readonly Song[] original;
        /// <summary>
        /// A null slot means the song has no edit; a non-null slot holds every field of the song,
        /// including fields that were never edited.
        /// </summary>
        private readonly SongData[] changed;

        internal SongsChangesStorage(IList<Song> songs)
        {
            // Both arrays get the same length so that one index addresses the same song in each;
            // their size is fixed from here on.
            original = new Song[songs.Count];
            changed = new SongData[songs.Count];
            songs.CopyTo(original, 0);
        }

        internal int Count
        {
            get
            {
                return original.Length;
            }
        }

        internal IList<SongData> Changes
        {
            get
            {
                // A new list is built on every read. Example: after SetTitle(0, "A") and then
                // SetTitle(0, originalTitle), slot 0 is non-null but IsChanged(0) is false, so it
                // is left out.
                List<SongData> changes = new List<SongData>();
                for (int i = 0; i < changed.Length; i++)
                {
                    if (IsChanged(i))
                    {
                        changes.Add(changed[i]);
                    }
                }
                return changes;
            }
        }

        public bool IsChanged(int index)
        {
            // The null check comes first; each Changed method also returns false for an empty
            // slot, so an index that was never edited is never reported.
            return changed[index] != null && (ChangedTitle(index) || ChangedArtists(index) || ChangedGenres(index) || ChangedAlbum(index) || ChangedDisc(index) || ChangedTrack(index));
        }

        internal string GetPath(int index)
        {
            return original[index].Path;
        }

        internal bool ChangedTitle(int index)
        {
            SongData songData = changed[index];
            // object.Equals treats two nulls as equal and a null against a non-null as different,
            // so a missing title set to null does not count as a change.
            return songData != null && !object.Equals(original[index].Title, songData.Title);
        }

        internal string GetTitle(int index)
        {
            SongData songData = changed[index];
            // The edited value is returned even when it equals the original.
            return songData != null ? songData.Title : original[index].Title;
        }

        internal void SetTitle(int index, string title)
        {
            Song song = original[index];
            SongData songData = changed[index];
            if (songData == null)
            {
                // The first edit flattens Album to its name and Disc to its number, because
                // SongData keeps only those; a missing album or disc becomes null.
                changed[index] = new SongData(song.Path, song.Size, song.Timestamp, song.Duration, song.Codec, song.Bitrate, title, song.Artists, song.Genres, song.Album?.Name, song.Disc?.Number, song.Track);
            }
            else
            {
                // A new SongData replaces the old one rather than altering it, carrying over
                // earlier edits to other fields so that successive setters add up.
                changed[index] = new SongData(songData.Path, songData.Size, songData.Timestamp, songData.Duration, songData.Codec, songData.Bitrate, title, songData.Artists, songData.Genres, songData.Album, songData.Disc, songData.Track);
            }
        }

        internal bool ChangedArtists(int index)
        {
            SongData songData = changed[index];
            // Artist lists are compared through Enumerables.Equals rather than by reference, since
            // each edit may hold a different list instance.
            return songData != null && !Altatia.Commons.Collections.Enumerables.Equals(original[index].Artists, songData.Artists);
        }

        internal IList<string> GetArtists(int index)
        {
            SongData songData = changed[index];
            return songData != null ? songData.Artists : original[index].Artists;
        }

        internal void SetArtists(int index, IList<string> artists)
        {
            Song song = original[index];
            SongData songData = changed[index];
            if (songData == null)
            {
                changed[index] = new SongData(song.Path, song.Size, song.Timestamp, song.Duration, song.Codec, song.Bitrate, song.Title, artists, song.Genres, song.Album?.Name, song.Disc?.Number, song.Track);
            }
            else
            {
                changed[index] = new SongData(songData.Path, songData.Size, songData.Timestamp, songData.Duration, songData.Codec, songData.Bitrate, songData.Title, artists, songData.Genres, songData.Album, songData.Disc, songData.Track);
            }
        }

        internal bool ChangedGenres(int index)
        {
            SongData songData = changed[index];
            return songData != null && !Altatia.Commons.Collections.Enumerables.Equals(original[index].Genres, songData.Genres);
        }

        internal IList<string> GetGenres(int index)
        {
            SongData songData = changed[index];
            return songData != null ? songData.Genres : original[index].Genres;
        }

        internal void SetGenres(int index, IList<string> genres)
        {
            Song song = original[index];
            SongData songData = changed[index];
            if (songData == null)
            {
                changed[index] = new SongData(song.Path, song.Size, song.Timestamp, song.Duration, song.Codec, song.Bitrate, song.Title, song.Artists, genres, song.Album?.Name, song.Disc?.Number, song.Track);
            }
            else
            {
                changed[index] = new SongData(songData.Path, songData.Size, songData.Timestamp, songData.Duration, songData.Codec, songData.Bitrate, songData.Title, songData.Artists, genres, songData.Album, songData.Disc, songData.Track);
            }
        }

        internal bool ChangedAlbum(int index)
        {
            SongData songData = changed[index];
            // The comparison is against the album name because the edit stores only a string.
            return songData != null && !object.Equals(original[index].Album?.Name, songData.Album);
        }

        internal string GetAlbum(int index)
        {
            SongData songData = changed[index];
            return songData != null ? songData.Album : original[index].Album?.Name;
        }

        internal void SetAlbum(int index, string album)
        {
            Song song = original[index];
            SongData songData = changed[index];
            if (songData == null)
            {
                changed[index] = new SongData(song.Path, song.Size, song.Timestamp, song.Duration, song.Codec, song.Bitrate, song.Title, song.Artists, song.Genres, album, song.Disc?.Number, song.Track);
            }
            else
            {
                changed[index] = new SongData(songData.Path, songData.Size, songData.Timestamp, songData.Duration, songData.Codec, songData.Bitrate, songData.Title, songData.Artists, songData.Genres, album, songData.Disc, songData.Track);
            }
        }

        internal bool ChangedDisc(int index)
        {
            SongData songData = changed[index];
            // Lifted int? comparison: null against null is equal, and null against 3 counts as
            // changed.
            return songData != null && original[index].Disc?.Number != songData.Disc;
        }

        internal int? GetDisc(int index)
        {
            SongData songData = changed[index];
            return songData != null ? songData.Disc : original[index].Disc?.Number;
        }

        internal void SetDisc(int index, int? disc)
        {
            Song song = original[index];
            SongData songData = changed[index];
            if (songData == null)
            {
                changed[index] = new SongData(song.Path, song.Size, song.Timestamp, song.Duration, song.Codec, song.Bitrate, song.Title, song.Artists, song.Genres, song.Album?.Name, disc, song.Track);
            }
            else
            {
                changed[index] = new SongData(songData.Path, songData.Size, songData.Timestamp, songData.Duration, songData.Codec, songData.Bitrate, songData.Title, songData.Artists, songData.Genres, songData.Album, disc, songData.Track);
            }
        }

        internal bool ChangedTrack(int index)
        {
            SongData songData = changed[index];
            // Same nullable rule as the disc: an original null track and an edited null track are
            // equal.
            return songData != null && original[index].Track != songData.Track;
        }

        internal int? GetTrack(int index)
        {
            SongData songData = changed[index];
            return songData != null ? songData.Track : original[index].Track;
        }

        internal void SetTrack(int index, int? track)
        {
            Song song = original[index];
            SongData songData = changed[index];
            if (songData == null)
            {
                changed[index] = new SongData(song.Path, song.Size, song.Timestamp, song.Duration, song.Codec, song.Bitrate, song.Title, song.Artists, song.Genres, song.Album?.Name, song.Disc?.Number, track);
            }
            else
            {
                changed[index] = new SongData(songData.Path, songData.Size, songData.Timestamp, songData.Duration, songData.Codec, songData.Bitrate, songData.Title, songData.Artists, songData.Genres, songData.Album, songData.Disc, track);
            }
        }

        /// <summary>
        /// Drops every field edit for the index at once, not just one field; the getters then
        /// return the original values again.
        /// </summary>
        internal void Undo(int index)
        {
            changed[index] = null;
        }
    }
}
