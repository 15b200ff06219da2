namespace Altatia.Frontend.Editor.Tabs
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Altatia.GUI;

    /// <summary>
    /// Represents an abstract tab composite.
    /// </summary>
    internal abstract class AbstractTabComposite
    {
        /// <summary>The language.</summary>
        private readonly Language language;

        /// <summary>The parent window.</summary>
        private readonly IWindow window;

        /// <summary>The parent tab control.</summary>
        private readonly ITabControl parent;

        /// <summary>The root panel.</summary>
        private readonly ITabPanel panel;

        /// <summary>
        /// Gets the language.
        /// </summary>
        protected Language Language
        {
            get
            {
                return this.language;
            }
        }

        /// <summary>
        /// Gets the parent window.
        /// </summary>
        protected IWindow Window
        {
            get
            {
                return this.window;
            }
        }

        /// <summary>
        /// Gets the parent tab control.
        /// </summary>
        protected ITabControl Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Gets the root panel.
        /// </summary>
        protected ITabPanel Panel
        {
            get
            {
                return this.panel;
            }
        }

        /// <summary>
        /// Creates a new abstract tab composite.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="window">The parent window.</param>
        /// <param name="parent">The parent panel.</param>
        /// <param name="title">The title of the tab.</param>
        internal AbstractTabComposite(Language language, IWindow window, ITabControl parent, string title)
        {
            this.language = language;
            this.window = window;
            this.parent = parent;
            // The tab is added in the base constructor, which runs before the subclass constructor
            // body, so subclasses can create controls on Panel right away.
            this.panel = parent.AddTab(title);

            // Layout runs on every resize of the tab's panel; subclasses never call it themselves.
            this.panel.SizeChanged += this.TriggerLayout;
        }

        /// <summary>
        /// Lays out the GUI controls.
        /// </summary>
        protected abstract void Layout();

        /// <summary>
        /// Removes the colon at the end of the specified text's label.
        /// </summary>
        /// <param name="text">The original text.</param>
        /// <returns>The resulting text.</returns>
        protected static string RemoveColon(string text)
        {
            // Cuts at the last colon and trims, e.g. "Album:" becomes "Album" and "A: B:" becomes
            // "A: B". Text without a colon is returned unchanged.
            int colon = text.LastIndexOf(':');

            if (colon >= 0)
            {
                return text.Substring(0, colon).Trim();
            }

            return text;
        }

        /// <summary>
        /// Combines a list of strings.
        /// </summary>
        /// <param name="strings">The strings.</param>
        /// <returns>The result.</returns>
        protected static string Combine(IList<string> strings)
        {
            // An empty list gives an empty string, never null.
            if (strings.Count == 0)
            {
                return string.Empty;
            }

            if (strings.Count == 1)
            {
                return strings[0];
            }

            // Joins with ", ", e.g. ["Rock", "Pop"] becomes "Rock, Pop"; Split turns it back into
            // the same list as long as no value contains a comma.
            StringBuilder builder = new StringBuilder(strings[0]);

            for (int k = 1; k < strings.Count; k++)
            {
                builder.Append(", ").Append(strings[k]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Normalizes the specified text.
        /// </summary>
        /// <param name="text">The original text.</param>
        /// <returns>The normalized text.</returns>
        protected static string Normalize(string text)
        {
            // Null and whitespace-only text both become null, so an emptied field is stored as "no
            // value" and not as an empty string.
            if (text == null)
            {
                return null;
            }

            text = text.Trim();
            return text.Length == 0 ? null : text;
        }

        /// <summary>
        /// Splits the specified text.
        /// </summary>
        /// <param name="text">The text to split.</param>
        /// <returns>The list of split strings.</returns>
        protected static IList<string> Split(string text)
        {
            List<string> list = new List<string>();

            // text must not be null. Blank pieces are dropped: " Rock, ,Pop " gives ["Rock",
            // "Pop"], and empty text gives an empty list.
            foreach (string split in text.Split(','))
            {
                string normalized = Normalize(split);

                if (normalized != null)
                {
                    list.Add(normalized);
                }
            }

            return list;
        }

        /// <summary>
        /// Validates the specified number.
        /// </summary>
        /// <param name="text">The text to validate.</param>
        /// <param name="minimumValue">The minimum valid value.</param>
        /// <returns><c>true</c> if the string holds a valid number; otherwise <c>false</c>.</returns>
        protected static bool ValidateNumber(string text, int minimumValue)
        {
            text = Normalize(text);

            // An empty field counts as valid because it clears the value.
            if (text == null)
            {
                return true;
            }

            int number;
            // Text that is not an integer, overflows int, or is below minimumValue fails; "0" with
            // a minimum of 1 is rejected.
            return int.TryParse(text, out number) && number >= minimumValue;
        }

        /// <summary>
        /// Parses the number in the specified text.
        /// </summary>
        /// <param name="text">The text to parse.</param>
        /// <returns>The number.</returns>
        protected static int? ParseNumber(string text)
        {
            text = Normalize(text);

            // Empty and unparsable text both give null, so callers must validate first to tell the
            // two apart.
            if (text == null)
            {
                return null;
            }

            int number;

            if (int.TryParse(text, out number))
            {
                return number;
            }

            return null;
        }

        /// <summary>
        /// Gets the maximum width of the specified labels.
        /// </summary>
        /// <param name="labels">The labels.</param>
        /// <returns>The maximum width.</returns>
        protected static int MaxWidth(params ILabel[] labels)
        {
            // With no labels the result is 0.
            int max = 0;

            foreach (ILabel label in labels)
            {
                max = Math.Max(max, label.Width);
            }

            return max;
        }

        /// <summary>
        /// Gets the maximum height of the specified labels.
        /// </summary>
        /// <param name="labels">The labels.</param>
        /// <returns>The maximum height.</returns>
        protected static int MaxHeight(params ILabel[] labels)
        {
            int max = 0;

            foreach (ILabel label in labels)
            {
                max = Math.Max(max, label.Height);
            }

            return max;
        }

        /// <summary>
        /// Gets the maximum height of the specified text boxes.
        /// </summary>
        /// <param name="textBoxes">The text boxes.</param>
        /// <returns>The maximum height.</returns>
        protected static int MaxHeight(params ITextBox[] textBoxes)
        {
            int max = 0;

            foreach (ITextBox textBox in textBoxes)
            {
                max = Math.Max(max, textBox.Height);
            }

            return max;
        }
        #region Event Handlers

        /// <summary>
        /// Triggers a layout operation.
        /// </summary>
        private void TriggerLayout()
        {
            // A zero-sized panel, such as a tab that has never been shown, is skipped so that
            // widths computed from the panel size never go negative.
            if (this.panel.Width > 0 && this.panel.Height > 0)
            {
                this.Layout();
            }
        }
        #endregion
    }
}
