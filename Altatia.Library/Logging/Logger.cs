using System;
using System.Collections;
using System.Diagnostics;
using System.Text;

namespace Altatia.Logging
{
    /// <summary>
    /// Logs messages to a log file.
    /// </summary>
    public static class Logger
    {
        const string LOG_FILES_FOLDER = "Logs";
        /// <summary>
        /// Uses dashes because colons are not allowed in Windows file names. One log file is named
        /// per second.
        /// </summary>
        const string FILE_NAME_FORMAT = "yyyy-MM-dd HH-mm-ss";
        /// <summary>
        /// In a custom TimeSpan format, literal characters must be escaped.
        /// </summary>
        const string TIME_SPAN_FORMAT = @"hh\:mm\:ss\.fff";
        const int THREAD_NAME_LENGTH = 14;

        static string file;

        static readonly Stopwatch watch = Stopwatch.StartNew();
        static readonly FileWriter writer = new FileWriter();

        /// <summary>
        /// Gets the full path of the log file.
        /// </summary>
        public static string File
        {
            get { return file; }
        }

        /// <summary>
        /// Creates a new log file with the specified date to write messages.
        /// </summary>
        /// <param name="profile">The path to the profile folder.</param>
        public static void Init(string profile)
        {
            string directory = System.IO.Path.Combine(profile, LOG_FILES_FOLDER);
            // Does nothing if the folder already exists.
            System.IO.Directory.CreateDirectory(directory);
            file = System.IO.Path.Combine(directory, DateTime.Now.ToString(FILE_NAME_FORMAT) + ".log");
            writer.Attach(file);
        }

        /// <summary>
        /// Writes the specified <paramref name="message"/> to the log file.
        /// </summary>
        /// <param name="message">The message.</param>
        [Conditional("TRACE")]
        public static void Trace(string message)
        {
            Output(message);
        }

        /// <summary>
        /// Writes the <paramref name="message"/> and arguments to the log file.
        /// <code>Logger.Trace("Message: {}, from: {}", message, sender);</code>
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="arguments">The arguments.</param>
        [Conditional("TRACE")]
        public static void Trace(string message, params Object[] arguments)
        {
            Output(Format(message, arguments));
        }

        /// <summary>
        /// Writes the specified <paramref name="message"/> to the log file.
        /// </summary>
        /// <param name="message">The message.</param>
        [Conditional("DEBUG")]
        public static void Debug(string message)
        {
            Output(message);
        }

        /// <summary>
        /// Writes the <paramref name="message"/> and arguments to the log file.
        /// <code>Logger.Debug("Message: {}, from: {}", message, sender);</code>
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="arguments">The arguments.</param>
        [Conditional("DEBUG")]
        public static void Debug(string message, params Object[] arguments)
        {
            Output(Format(message, arguments));
        }

        /// <summary>
        /// Writes the specified <paramref name="message"/> to the log file.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Info(string message)
        {
            Output(message);
        }

        /// <summary>
        /// Writes the <paramref name="message"/> and arguments to the log file.
        /// <code>Logger.Info("Message: {}, from: {}", message, sender);</code>
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="arguments">The arguments.</param>
        public static void Info(string message, params Object[] arguments)
        {
            Output(Format(message, arguments));
        }

        /// <summary>
        /// Writes the specified <paramref name="message"/> to the log file.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Error(string message)
        {
            Output(message);
        }

        /// <summary>
        /// Writes the <paramref name="message"/> and arguments to the log file.
        /// <code>Logger.Error("Message: {}, from: {}", message, sender);</code>
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="arguments">The arguments.</param>
        public static void Error(string message, params Object[] arguments)
        {
            Output(Format(message, arguments));
        }

        /// <summary>
        /// Writes the specified <paramref name="exception"/> to the log file.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Error(Exception exception)
        {
            Output(exception.ToString());
        }

        static string Format(string message, params Object[] arguments)
        {
            var builder = new StringBuilder(256);
            int previous = 0;
            for (int i = 0; i < arguments.Length && previous < message.Length; i++)
            {
                // Placeholders are filled in order, one argument each. Extra arguments are dropped
                // and extra placeholders stay literal, so "a {} b {}" with ["x"] gives "a x b {}".
                int current = message.IndexOf("{}", previous, StringComparison.Ordinal);
                if (current < 0)
                {
                    break;
                }
                builder.Append(message, previous, current - previous);
                builder.Append(Format(arguments[i]));
                // Skips the two characters of the "{}" just replaced.
                previous = current + 2;
            }
            builder.Append(message, previous, message.Length - previous);
            return builder.ToString();
        }

        static void Output(string message)
        {
            // Time is measured from when the class is first used, not wall-clock time. Days are
            // dropped: 90061.5 seconds shows as "01:01:01.500".
            string time = watch.Elapsed.ToString(TIME_SPAN_FORMAT);
            writer.WriteLine(time + " - " + message);
        }

        static string Format(Object value)
        {
            // StringBuilder.Append of a null string appends nothing, so a null argument shows as
            // empty text.
            if (value == null)
            {
                return null;
            }
            // Strings are checked before IEnumerable because a string is also an IEnumerable of
            // chars and would otherwise be logged as "a, b, c".
            if (value is string)
            {
                return (string)value;
            }
            // Elements are joined with ", " using their own ToString, so a nested collection is
            // not expanded.
            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                var builder = new StringBuilder();
                foreach (var element in enumerable)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(element);
                }
                return builder.ToString();
            }
            return value.ToString();
        }
    }
}
