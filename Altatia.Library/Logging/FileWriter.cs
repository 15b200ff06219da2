/*
 * Buffers log lines in memory and copies them to a file from a background thread. WriteLine
 * appends to a shared StringBuilder under a lock. The loop started by Attach opens the file,
 * prunes older .log files, and then once a second takes the buffered text and writes it as UTF-8.
 * A ProcessExit handler writes whatever remains and disposes the stream, locking on the stream so
 * it cannot overlap the loop's write.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Altatia.Logging
{
    /// <summary>
    /// Writes text to a log file.
    /// </summary>
    sealed class FileWriter
    {
        const string THREAD_NAME = "Log Writer";
        const string LOG_FILES_PATTERN = "*.log";
        const int MAX_LOG_FILES = 5;
        static readonly TimeSpan WRITING_INTERVAL = TimeSpan.FromSeconds(1);

        readonly StringBuilder builder;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileWriter"/> class.
        /// </summary>
        internal FileWriter()
        {
            builder = new StringBuilder();
        }

        /// <summary>
        /// Opens the log file in the specified path and starts a thread with a writing loop.
        /// </summary>
        /// <param name="path">The path to the log file.</param>
        internal void Attach(string path)
        {
            var thread = new Thread(WritingLoop);
            thread.Name = THREAD_NAME;
            thread.IsBackground = true;
            thread.Start(path);
        }

        /// <summary>
        /// Writes the message to the current text.
        /// </summary>
        /// <param name="message">The message.</param>
        internal void WriteLine(string message)
        {
            lock (builder)
            {
                builder.AppendLine(message);
            }
        }

        void WritingLoop(Object path)
        {
            // FileMode.Create truncates any existing file at this path, and FileShare.Read lets
            // other programs read the log while it is open.
            using (var fileStream = new FileStream((string)path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // The thread is a background thread, so without this handler up to one interval of
                // buffered lines would be lost at exit.
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => { Close(fileStream); };
                DeleteOldFiles((string)path);
                while (true)
                {
                    Write(fileStream);
                    try
                    {
                        Thread.Sleep(WRITING_INTERVAL);
                    }
                    catch (ThreadInterruptedException)
                    {
                        // Does not happen.
                    }
                }
            }
        }

        void DeleteOldFiles(string path)
        {
            string[] files = System.IO.Directory.GetFiles(
                System.IO.Path.GetDirectoryName(path), LOG_FILES_PATTERN, System.IO.SearchOption.TopDirectoryOnly);
            // With 7 matching files, the first 2 in ordinal order are deleted. Logger names files
            // yyyy-MM-dd HH-mm-ss, so ordinal order is also oldest first.
            if (files.Length > MAX_LOG_FILES)
            {
                Array.Sort(files, StringComparer.Ordinal);
                for (int i = 0; i < files.Length - MAX_LOG_FILES; i++)
                {
                    string file = files[i];
                    // The new log file is already on disk and counted among the matches, so it is
                    // excluded here.
                    if (!path.Equals(file))
                    {
                        try
                        {
                            System.IO.File.Delete(file);
                        }
                        catch (IOException exception)
                        {
                            Logger.Error(exception);
                        }
                    }
                }
            }
        }

        void Write(FileStream stream)
        {
            lock (stream)
            {
                // The text is taken and the buffer is cleared in one step, so lines appended
                // during the file write go to the next pass.
                string text = ReceiveText();
                // CanWrite is false once Close has disposed the stream, so a loop pass after exit
                // skips the write.
                if (text != null && text.Length > 0 && stream.CanWrite)
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    try
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Flush();
                    }
                    catch (IOException exception)
                    {
                        Logger.Error(exception);
                    }
                }
            }
        }

        string ReceiveText()
        {
            lock (builder)
            {
                try
                {
                    return builder.ToString();
                }
                finally
                {
                    builder.Clear();
                }
            }
        }

        void Close(FileStream stream)
        {
            lock (stream)
            {
                try
                {
                    // Write locks the same stream again, which is allowed because Monitor locks
                    // are reentrant on one thread.
                    Write(stream);
                }
                finally
                {
                    stream.Dispose();
                }
            }
        }
    }
}
