/*
 * Groups the songs that share one album name into discs kept in number order. From those songs it
 * derives the album's leading artists and genres and the deepest folder that holds all its files.
 * MusicCollection creates albums, and Song asks for a disc through GetOrCreateDisc. Disc calls
 * back into Remove when it empties, and that deletes the album from the collection once it has no
 * discs left. The derived values are recomputed in Update, which the collection runs while firing
 * its events, so they can lag behind disc changes made in between.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Altatia.Model
{
    public sealed class Album
    {
        private readonly MusicCollection collection;
        private readonly string name;
        /// <summary>
        /// Filled by Update with the values that reach the half-count threshold, most frequent
        /// first.
        /// </summary>
        private readonly List<string> artists;
        private readonly List<string> genres;
        /// <summary>
        /// Numbered discs stay in ascending order; see GetOrCreateDisc.
        /// </summary>
        private readonly List<Disc> discs;
        private string commonPath;
        private CoverData cover;

        internal Album(MusicCollection collection, string name)
        {
            this.collection = collection;
            this.name = name;
            this.artists = new List<string>();
            this.genres = new List<string>();
            this.discs = new List<Disc>();
        }

        public MusicCollection MusicCollection
        {
            get { return collection; }
        }

        public string Name
        {
            get { return name; }
        }

        public IList<string> Artists
        {
            get { return artists.AsReadOnly(); }
        }

        public IList<string> Genres
        {
            get { return genres.AsReadOnly(); }
        }

        public IList<Disc> Discs
        {
            get { return discs.AsReadOnly(); }
        }

        /// <summary>
        /// Builds a new list on every call: discs in order, and each disc's songs in track order.
        /// </summary>
        public IList<Song> Songs
        {
            get
            {
                IList<Song> ret = new List<Song>();
                foreach (Disc disc in discs)
                    foreach (Song song in disc.Songs)
                        ret.Add(song);
                return ret;
            }
        }

        public IList<string> AudioFiles
        {
            get
            {
                    IList<string> ret = new List<string>();
                    foreach (Disc disc in discs)
                        foreach (Song song in disc.Songs)
                            ret.Add(song.Path);
                    return ret;
            }
        }

        public string CommonPath
        {
            get { return commonPath; }
        }

        /// <summary>
        /// Setting a cover marks the album as updated and fires the collection's pending events at
        /// once, together with anything else already queued.
        /// </summary>
        public CoverData CoverData
        {
            get { return cover; }
            set
            {
                this.cover = value;
                collection.Update(this);
                collection.FireEvents();
            }
        }

        public Bitmap Cover
        {
            get { return cover != null ? cover.Bitmap : null; }
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// A null number reuses the last disc only when that disc is itself unnumbered; otherwise a
        /// new unnumbered disc is appended. A number returns the disc with that number, or inserts
        /// a new one before the first disc with a larger number. Unnumbered discs compare as
        /// neither equal nor larger, so the scan steps over them. Example: discs [1, 3, null] with
        /// number 2 give [1, 2, 3, null]; number 4 on the same list appends, giving [1, 3, null,
        /// 4].
        /// </summary>
        internal Disc GetOrCreateDisc(int? number)
        {
            Disc ret = null;
            if (number == null)
            {
                if (discs.Count > 0)
                {
                    int? retNumber = discs[discs.Count - 1].Number;
                    if (retNumber == null)
                        ret = discs[discs.Count - 1];
                }
            }
            else
            {
                for (int i = 0; i < discs.Count; i++)
                {
                    int? otherNumber = discs[i].Number;
                    if (number == otherNumber)
                    {
                        ret = discs[i];
                        break;
                    }
                    else if (number < otherNumber)
                    {
                        ret = new Disc(this, number);
                        discs.Insert(i, ret);
                        break;
                    }
                }
            }
            if (ret == null)
            {
                ret = new Disc(this, number);
                discs.Add(ret);
            }
            return ret;
        }

        /// <summary>
        /// Recomputes the summary values from the current songs; MusicCollection calls it before
        /// putting the album into the search index.
        /// </summary>
        internal void Update()
        {
            Update(artists, song => song.Artists);
            Update(genres, song => song.Genres);
            UpdateCommonPath();
        }

        /// <summary>
        /// Removing the last disc deletes the album, which also drops it from the collection's
        /// pending updated set.
        /// </summary>
        internal void Remove(Disc disc)
        {
            discs.Remove(disc);
            if (discs.Count == 0)
                collection.Delete(this);
        }

        /// <summary>
        /// Counts every value across all songs, so a song listing a value twice counts it twice. It
        /// keeps the values whose count reaches half the total, using integer division. Example: A
        /// on three songs and B on one give a total of 4 and a threshold of 2, so only A is kept. A
        /// on two songs and B on one give a total of 3 and a threshold of 1, so both are kept, A
        /// first. With no values at all the list stays empty.
        /// </summary>
        private void Update(List<string> target, Func<Song, IEnumerable<string>> mapper)
        {
            target.Clear();
            int total = 0;
            IDictionary<string, int> counts = new Dictionary<string, int>();
            foreach (Disc disc in discs)
            {
                foreach (Song song in disc.Songs)
                {
                    foreach (string item in mapper(song))
                    {
                        total++;
                        if (counts.ContainsKey(item))
                            counts[item]++;
                        else
                            counts[item] = 1;
                    }
                }
            }
            foreach (KeyValuePair<string, int> kvp in counts)
                if (kvp.Value >= total / 2)
                    target.Add(kvp.Key);
            target.Sort((a, b) => counts[b].CompareTo(counts[a]));
        }

        /// <summary>
        /// Null when the discs share no folder or any disc has no common path.
        /// </summary>
        private void UpdateCommonPath()
        {
            commonPath = Paths.GetCommonPath(discs, disc => disc.CommonPath);
        }
    }
}
