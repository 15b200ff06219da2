using System;
using System.Collections.Generic;
using System.Text;

namespace Altatia.Frontend.Util
{
	/// <summary>
	/// Raw string formatting.
	/// </summary>
	internal static class Formatter
	{
		#region Internal Static Methods

		/// <summary>
		/// Format the specified duration.
		/// </summary>
		/// <param name="duration">The duration.</param>
		/// <returns>The string.</returns>
		internal static string Format(TimeSpan duration)
		{
			// Fractional seconds are dropped and minutes are not wrapped into hours: 3725 seconds
			// gives m = 62, s = 5, shown as "62:05" with a ':' separator.
			int seconds = (int)duration.TotalSeconds;
			int s = seconds % 60;
			int m = seconds / 60;
			StringBuilder builder = new StringBuilder();
			builder.Append(m);
			builder.Append(Language.Culture.DateTimeFormat.TimeSeparator);
			// Pads seconds to two digits.
			if (s < 10)
			{
				builder.Append('0');
			}
			builder.Append(s);
			return builder.ToString();
		}

		/// <summary>
		/// Combines the specified strings.
		/// </summary>
		/// <param name="strings">The strings.</param>
		/// <returns>The combined text.</returns>
		internal static string Combine(IList<string> strings)
		{
			if (strings.Count == 0)
			{
				return string.Empty;
			}
			if (strings.Count == 1)
			{
				return strings[0];
			}
			// Items are joined with ", " except the last pair, which uses " & ": ["a","b","c"]
			// gives "a, b & c".
			StringBuilder result = new StringBuilder(strings[0]);
			for (int index = 1; index < strings.Count - 1; index++)
			{
				result.Append(", ").Append(strings[index]);
			}
			result.Append(" & ").Append(strings[strings.Count - 1]);
			return result.ToString();
		}

		#endregion
	}
}
