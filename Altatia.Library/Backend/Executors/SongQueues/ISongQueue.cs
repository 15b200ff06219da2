using System.Collections.Generic;

namespace Altatia.Backend.Executors.SongQueues
{
    /// <summary>
    ///     Queue for making songs playing order.
    /// </summary>
    internal interface ISongQueue
    {
        /// <summary>
        ///     Path of previous song.
        /// </summary>
        /// <value>
        ///     <ul>
        ///         <li> <code>null</code> in cases when there is no previous songs played.</li>
        ///         <li>Absolute path of previous song.</li>
        ///     </ul>
        /// </value>
        string Previous { get; }

        /// <summary>
        ///     Path of current song.
        /// </summary>
        /// <value>
        ///     <ul>
        ///         <li> <code>null</code> when there is no enqueued songs played.</li>
        ///         <li>Absolute path of current song.</li>
        ///     </ul>
        /// </value>
        string Current { get; }

        /// <summary>
        ///     Path of next song.
        /// </summary>
        /// <value>
        ///     <ul>
        ///         <li> <code>null</code> in cases when there is no enqueued songs played and repeat is turned off or queue is
        ///             empty.</li>
        ///         <li>Absolute path of next song.</li>
        ///     </ul>
        /// </value>
        string Next { get; }

        /// <summary>
        ///     Creates new empty queue from current.
        /// </summary>
        /// <returns>New instance of queue.</returns>
        ISongQueue AsEmpty();

        /// <summary>
        ///     Creates new queue from queue being modified and "from" argument with appended files.
        /// </summary>
        /// <param name="files">Files to enqueue after successful switch.</param>
        /// <param name="weak">Whether new queue based on random queue would be equal to this or not.</param>
        /// <param name="append">Whether to append music and create new queue or start with new.</param>
        /// <returns>New instance of queue based on current with enqueued songs.</returns>
        ISongQueue WithFiles(IList<string> files, bool weak, bool append);

        /// <summary>
        ///     Creates new queue from queue being modified and "from" argument with shuffle state set.
        /// </summary>
        /// <param name="shuffle">Whether to shuffle files.</param>
        /// <returns>New instance of queue based on current with shuffle set.</returns>
        ISongQueue WithShuffle(bool shuffle);

        /// <summary>
        ///     Creates new queue from queue being modified and "from" argument with repeat state set.
        /// </summary>
        /// <param name="repeat">Whether to repeat finished queue.</param>
        /// <returns>New instance of queue based on current with repeat set.</returns>
        ISongQueue WithRepeat(bool repeat);

        /// <summary>
        ///     Switches queue to previous song.
        /// </summary>
        /// <returns>Whether to shift successfully or not. There can be no previous songs if queue was empty.</returns>
        bool Back();

        /// <summary>
        ///     Switches queue to next song.
        /// </summary>
        /// <returns>Whether to shift successfully or not. There can be no next songs if repeat was turned off.</returns>
        bool Forward();
    }
}
