namespace Altatia.Commons
{
    /// <summary>
    /// A duration in two units, such as minutes and seconds or hours and minutes.
    /// </summary>
    public struct Duration
    {
        private readonly int full;
        private readonly int partial;

        /// <summary>
        /// Both units are stored as given, so partial is never carried over into full.
        /// </summary>
        public Duration(int full, int partial)
        {
            this.full = full;
            this.partial = partial;
        }

        public int Full
        {
            get { return full; }
        }

        public int Partial
        {
            get { return partial; }
        }
    }
}
