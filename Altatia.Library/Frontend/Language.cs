/*
 * Loads localized strings from the INI files in the Languages folder under the application base
 * directory into one static table shared by every instance. Update resolves a culture and reads
 * that culture's file and its parents' files, with the default locale first. It must run before
 * Format, which relies on the static culture. Each instance may carry a section whose
 * "Section/Key" entries take priority over bare keys. Format picks plural forms embedded in the
 * text from an integer or Duration argument, then fills placeholders with culture-formatted
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using IniParser;
using IniParser.Exceptions;
using Altatia.Commons;
using Altatia.Logging;

namespace Altatia.Frontend
{
	internal sealed class Language
	{
		private const string DEFAULT_LOCALE = "en";

		/// <summary>
		/// Keys are "Section/Key", or just "Key" for the General section; later reads overwrite
		/// earlier ones.
		/// </summary>
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private static string locale;
		private static CultureInfo culture;

		private readonly string section;

		internal Language()
		{
			section = null;
		}

		internal Language(string section)
		{
			this.section = section;
		}

		internal static string Locale
		{
			get { return locale; }
		}

		internal static CultureInfo Culture
		{
			get { return culture; }
		}

		internal static ICollection<string> AvailableLocales
		{
			get
			{
				// The name of each .ini file, minus its four-character extension, is a locale, so
				// "de.ini" yields "de".
				var locales = new List<string>();
				var languages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");

				foreach(var file in Directory.EnumerateFiles(languages, "*.ini", SearchOption.TopDirectoryOnly))
				{
					var name = Path.GetFileName(file);
					locales.Add(name.Substring(0, name.Length - 4));
				}

				return locales;
			}
		}

		internal string this[string key]
		{
			get
			{
				string text;

				// The section-qualified entry wins; a missing entry is logged and the key itself
				// is returned so the UI still shows something.
				if(section != null && values.TryGetValue(section + "/" + key, out text))
					return text;

				if(values.TryGetValue(key, out text))
					return text;

				Logger.Error("Entry \"{}\" is missing in language file", key);
				return key;
			}
		}

		internal static void Update(string locale)
		{
			var language = locale == null ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(locale);
			var stack = new Stack<string>();

			// Pushes the culture and then each parent until the invariant culture, whose name is
			// empty. For "de-AT" the stack enumerates as "en", "de", "de-AT", so general files
			// load first and specific ones override them.
			for(var parent = language; parent != null && parent.Name.Length > 0; parent = parent.Parent)
				stack.Push(parent.Name);

			if(!stack.Contains(DEFAULT_LOCALE))
				stack.Push(DEFAULT_LOCALE);

			foreach(var name in stack)
			{
				// The last name whose file exists becomes the locale; if no file exists, the
				// argument is kept as it is.
				if(Read(name))
					locale = name;
			}

			Language.locale = locale;
			culture = CultureInfo.GetCultureInfo(locale);
		}

		internal string Format(string key, object argument)
		{
			try
			{
				// The count that selects plural forms comes from the integer itself, or from the
				// whole part of a Duration.
				if(IsInteger(argument))
					return String.Format(culture, ResolveGrammaticalNumber(this[key], Convert.ToInt64(argument)), PreformatValue(argument));

				if(argument is Duration)
					return String.Format(culture, ResolveGrammaticalNumber(this[key], ((Duration)argument).Full), PreformatValue(argument));

				return String.Format(culture, this[key], PreformatValue(argument));
			}
			catch(FormatException)
			{
				// Raised by an unclosed or malformed plural group, or by String.Format; the raw
				// entry is shown instead.
				var text = this[key];
				Logger.Error("Illegal format: {}", text);
				return text;
			}
		}

		internal string Format(string key, params object[] arguments)
		{
			try
			{
				// The first integer or Duration argument decides the plural forms for the whole
				// text. PreformatValues replaces the entries of the caller's array.
				foreach(var argument in arguments)
				{
					if(IsInteger(argument))
						return String.Format(culture, ResolveGrammaticalNumber(this[key], Convert.ToInt64(argument)), PreformatValues(arguments));

					if(argument is Duration)
						return String.Format(culture, ResolveGrammaticalNumber(this[key], ((Duration)argument).Full), PreformatValues(arguments));
				}

				return String.Format(culture, this[key], PreformatValues(arguments));
			}
			catch(FormatException)
			{
				var text = this[key];
				Logger.Error("Illegal format: {}", text);
				return text;
			}
		}

		private static bool Read(string locale)
		{
			var languages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
			var file = Path.Combine(languages, locale + ".ini");

			if(File.Exists(file))
			{
				try
				{
					var data = new FileIniDataParser().ReadFile(file);

					foreach(var section in data.Sections)
					{
						// Entries in the General section are stored without a prefix, so they
						// serve as the fallback for every section.
						var sectionPrefix = String.Equals("General", section.SectionName) ? String.Empty : section.SectionName + "/";

						foreach(var key in section.Keys)
						{
							// Empty values are skipped, so an entry from an earlier, more general
							// file stays in effect.
							if(!String.IsNullOrEmpty(key.Value))
								values[sectionPrefix + key.KeyName] = key.Value;
						}
					}
				}
				catch(ParsingException exception)
				{
					Logger.Error(exception);
				}

				// Returns true whenever the file exists, even if parsing failed and was only
				// logged.
				return true;
			}

			return false;
		}

		private static string ResolveGrammaticalNumber(string text, long count)
		{
			var start = -1;

			// Replaces each "(a,b)" or "(a,b,c)" group with the option chosen for count. A "("
			// directly after a space is left as literal text. With count 3, "{0} file(-,s)"
			// becomes "{0} files"; with count 1 it becomes "{0} file", because "-" stands for an
			// empty suffix.
			while(start < text.Length - 1 && (start = text.IndexOf('(', start + 1)) >= 0)
			{
				if(start == 0 || text[start - 1] != ' ')
				{
					var end = text.IndexOf(')', start + 1);

					if(end < 0)
						throw new FormatException();

					var length = end - start + 1;
					var suffix = GetSuffix(text.Substring(start + 1, length - 2).Split(','), count).Trim();

					if("-".Equals(suffix))
						suffix = String.Empty;

					var prefix = text.Substring(0, start);
					var postfix = end < text.Length - 1 ? text.Substring(end + 1) : String.Empty;
					text = prefix + suffix + postfix;
				}
			}

			return text;
		}

		private static string GetSuffix(string[] values, long count)
		{
			// Two forms: the first is used only for exactly 1, and the second for everything else,
			// including 0.
			if(values.Length == 2)
			{
				if(count != 1)
					return values[1];
				return values[0];
			}

			if(values.Length == 3)
			{
				// Three forms: 11–19 (modulo 100) take the third, endings in 1 take the first,
				// endings 2–4 take the second, and all others take the third. So 21 gives the
				// first, 12 the third, 23 the second and 25 the third.
				if(count % 100 >= 10 && count % 100 <= 19)
					return values[2];

				if(count % 10 == 1)
					return values[0];

				if(count % 10 >= 2 && count % 10 <= 4)
					return values[1];

				return values[2];
			}

			throw new FormatException();
		}

		private static bool IsInteger(object value)
		{
			return value is Int16 || value is UInt16 || value is Int32 || value is UInt32 ||
				value is Int64 || value is UInt64;
		}

		private static bool IsRealNumber(object value)
		{
			return value is Single || value is Double;
		}

		private object[] PreformatValues(object[] values)
		{
			for(var i = 0; i < values.Length; i++)
				values[i] = PreformatValue(values[i]);

			return values;
		}

		private object PreformatValue(object value)
		{
			// Integers get group separators (1234567 becomes "1,234,567" under en), and reals get
			// at most two decimals (3.14159 becomes "3.14").
			if(IsInteger(value))
				return ((IFormattable)value).ToString("#,##0", culture.NumberFormat);

			if(IsRealNumber(value))
				return ((IFormattable)value).ToString("#,##0.##", culture.NumberFormat);

			if(value is Duration)
			{
				var duration = (Duration)value;
				var result = new StringBuilder();
				result.Append(duration.Full);
				result.Append(culture.DateTimeFormat.TimeSeparator);

				// Full and Partial are joined by the culture's time separator, with Partial padded
				// to two digits, so 3 and 5 give "3:05". The StringBuilder is rendered through its
				// ToString by String.Format.
				if(duration.Partial < 10)
					result.Append('0');

				result.Append(duration.Partial);

				return result;
			}

			return value;
		}
	}
}
