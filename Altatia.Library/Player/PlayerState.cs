namespace Altatia.Player
{
    /// <summary>
    /// Status eines <see cref="IPlayer"/>.
    /// </summary>
    public enum PlayerState
    {
        /// <summary>
        /// Stopped has the value 0, so it is the default of a PlayerState.
        /// </summary>
        Stopped,
        Playing,
        Paused
    }
}
