/*
 * Adds an auto-complete popup to a WPF text box. Setting Suggestions to a non-empty list builds
 * the popup and list box on first use and attaches focus, mouse, key and text handlers; an empty
 * list detaches them again. While open, the popup lists suggestions containing the typed text,
 * matched case-insensitively after Unicode decomposition, and falls back to the full list when
 * nothing matches. The Up and Down keys move a selection that wraps through "nothing selected",
 * and Return, Escape or a click on an item fills the text box and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Altatia.GUI
{
    internal sealed class TextBox : AbstractText, ITextBox, IControl
    {
        /// <summary>
        /// Owned copy of the suggestions; the list box shows either this list or a filtered copy.
        /// </summary>
        private readonly IList<string> suggestions;
        /// <summary>
        /// Created lazily by the Suggestions setter; handlers are attached only after it exists, so
        /// they can use popup and listBox without null checks.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup popup;
        private ListBox listBox;

        internal TextBox(CustomDrawableCanvas parent) : base(parent)
        {
            this.suggestions = new List<string>();
            this.popup = null;
            // Measuring with unbounded space makes the element's desired size available before any
            // layout pass.
            this.Element.Measure(
                new Size(double.MaxValue, double.MaxValue));
        }

        // ----- INTERFACE -----
        public IList<string> Suggestions
        {
            // Returns a copy, so callers cannot change the internal list.
            get
            {
                return new List<string>(this.suggestions);
            }
            // The value must not be null, since its Count is read first. Detaching handlers that
            // are not attached does nothing, so an empty value is harmless at any time.
            set
            {
                if (value.Count == 0)
                {
                    this.Element.GotFocus -= this.OnGotFocus;
                    this.Element.LostFocus -= this.OnLostFocus;

                    this.Element.MouseEnter -= this.OnMouseEnter;
                    this.Element.MouseLeave -= this.OnMouseLeave;

                    this.Element.PreviewMouseLeftButtonDown -= this.OnMouseLeftButtonDown;

                    this.Element.PreviewKeyDown -= this.OnKeyDown;
                    this.Element.TextChanged -= this.OnTextChanged;
                }
                else if (this.suggestions.Count == 0 && value.Count > 0)
                {
                    // Handlers are attached only on the switch from no suggestions to some, so
                    // repeated non-empty assignments never subscribe twice.
                    if (this.popup == null)
                    {
                        // Hovering an item selects it, so SelectedItem is the item under the
                        // pointer when the popup's click handler runs.
                        Setter setter = new Setter();
                        setter.Property = ListBoxItem.IsSelectedProperty;
                        setter.Value = true;

                        Trigger trigger = new Trigger();
                        trigger.Property = UIElement.IsMouseOverProperty;
                        trigger.Value = true;
                        trigger.Setters.Add(setter);

                        Style style = new Style(typeof(ListBoxItem));
                        // Selection is painted in the highlight colour even while the list box is
                        // unfocused, because keyboard focus stays in the text box.
                        style.Resources[SystemColors.ControlBrushKey] = SystemColors.HighlightBrush;
                        style.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = SystemColors.HighlightBrush;
                        style.Triggers.Add(trigger);

                        this.listBox = new ListBox();
                        this.listBox.FontSize = this.Element.FontSize;
                        this.listBox.FontFamily = this.Element.FontFamily;
                        this.listBox.ItemContainerStyle = style;

                        this.popup = new System.Windows.Controls.Primitives.Popup();
                        this.popup.PlacementTarget = this.Element;
                        this.popup.Placement = PlacementMode.Bottom;
                        this.popup.PreviewMouseLeftButtonDown += this.OnMouseLeftButtonDownPopup;
                        // Shares OnMouseLeave with the text box, so moving the pointer from either
                        // one onto the other keeps the popup open.
                        this.popup.MouseLeave += this.OnMouseLeave;
                        this.popup.Child = this.listBox;
                        // The popup is a child of the parent canvas and is removed from it again
                        // in Dispose.
                        this.Parent.Children.Add(this.popup);
                    }

                    this.Element.GotFocus += this.OnGotFocus;
                    this.Element.MouseEnter += this.OnMouseEnter;
                    this.Element.MouseLeave += this.OnMouseLeave;
                    this.Element.LostFocus += this.OnLostFocus;

                    this.Element.PreviewMouseLeftButtonDown += this.OnMouseLeftButtonDown;

                    this.Element.PreviewKeyDown += this.OnKeyDown;
                    this.Element.TextChanged += this.OnTextChanged;
                }

                // Items are copied rather than referenced, so later changes to the caller's list
                // do not reach the popup.
                this.suggestions.Clear();

                foreach (string suggestion in value)
                {
                    this.suggestions.Add(suggestion);
                }

                // listBox is null until the first non-empty assignment.
                if (this.listBox != null)
                {
                    this.listBox.ItemsSource = this.suggestions;
                }
            }
        }

        /// <summary>
        /// The popup was added to the parent canvas, not to the element, so it is removed
        /// separately.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (this.popup != null)
            {
                this.Parent.Children.Remove(this.popup);
            }
        }

        private void OnGotFocus(object sender, EventArgs args)
        {
            this.ShowSuggestions();
        }

        private void OnLostFocus(object sender, EventArgs args)
        {
            this.HideSuggestions();
        }

        private void OnMouseEnter(object sender, EventArgs args)
        {
            if (this.Element.IsFocused)
            {
                this.ShowSuggestions();
            }
        }

        /// <summary>
        /// Hides only when the pointer is over neither the text box nor the popup.
        /// </summary>
        private void OnMouseLeave(object sender, EventArgs args)
        {
            if (!this.Element.IsMouseOver && !this.popup.IsMouseOver)
            {
                this.HideSuggestions();
            }
        }

        private void OnMouseLeftButtonDown(object sender, EventArgs args)
        {
            this.ShowSuggestions();
        }

        /// <summary>
        /// Preview handler, so it runs before the list box processes the click; the hover trigger
        /// has already made the clicked item SelectedItem.
        /// </summary>
        private void OnMouseLeftButtonDownPopup(object sender, EventArgs args)
        {
            if (this.listBox.SelectedItem != null)
            {
                this.Element.Text = this.listBox.SelectedItem as string;
                this.Element.CaretIndex = this.Element.Text.Length;

                // When the popup next closes, focus is returned to the text box; OnClosedPopup
                // removes itself, so this applies once per click.
                this.popup.Closed += this.OnClosedPopup;
            }
        }

        /// <summary>
        /// Example: typing "cafe" matches "Café", because FormD turns the é into e plus a combining
        /// mark, which still contains "cafe".
        /// </summary>
        private void OnTextChanged(object sender, EventArgs args)
        {
            if (this.Element.IsFocused)
            {
                this.ShowSuggestions();
            }

            // The popup is normally open here when focused; when it is not, the list is left
            // untouched.
            if (this.popup.IsOpen)
            {
                List<string> filteredSuggestions = new List<string>();
                // Whitespace-only input trims to an empty string, which every suggestion contains,
                // so the full list shows.
                string value = this.Element.Text.Trim().Normalize(
                    NormalizationForm.FormD).ToLowerInvariant();

                foreach (string suggestion in this.suggestions)
                {
                    if (suggestion.Normalize(
                        NormalizationForm.FormD).ToLowerInvariant().Contains(value))
                    {
                        filteredSuggestions.Add(suggestion);
                    }
                }

                // When nothing matches, the full list is shown instead of an empty popup.
                this.listBox.ItemsSource =
                    filteredSuggestions.Count > 0 ? filteredSuggestions : this.suggestions;
            }
        }

        /// <summary>
        /// GotFocus is detached around Focus so that refocusing after a pick does not reopen the
        /// popup.
        /// </summary>
        private void OnClosedPopup(object sender, EventArgs args)
        {
            this.popup.Closed -= this.OnClosedPopup;

            this.Element.GotFocus -= this.OnGotFocus;
            this.Element.Focus();
            this.Element.GotFocus += this.OnGotFocus;
        }

        /// <summary>
        /// Selection cycles through "nothing selected": with three items, Down goes none, 0, 1, 2,
        /// none and Up goes none, 2, 1, 0, none. Up and Down are not marked handled, so the text
        /// box still receives them.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key == System.Windows.Input.Key.Up)
            {
                if (this.listBox.SelectedItem == null)
                {
                    // On an empty list this sets index -1, which leaves nothing selected.
                    this.listBox.SelectedIndex = this.listBox.Items.Count - 1;
                }
                else
                {
                    if (this.listBox.SelectedIndex == 0)
                    {
                        this.listBox.SelectedItem = null;
                    }
                    else
                    {
                        this.listBox.SelectedIndex--;
                    }
                }

                this.ShowSelectedSuggestion();
            }
            else if (args.Key == System.Windows.Input.Key.Down)
            {
                if (this.listBox.SelectedItem == null)
                {
                    this.listBox.SelectedIndex = 0;
                }
                else
                {
                    // The >= comparison also catches a selection left over after the filtered list
                    // became shorter.
                    if (this.listBox.SelectedIndex >= this.listBox.Items.Count - 1)
                    {
                        this.listBox.SelectedItem = null;
                    }
                    else
                    {
                        this.listBox.SelectedIndex++;
                    }
                }

                this.ShowSelectedSuggestion();
            }
            else if (args.Key == System.Windows.Input.Key.Escape && this.popup.IsOpen)
            {
                // Marked handled only when the popup was open, so Escape otherwise still reaches
                // other handlers.
                this.HideSuggestions();

                args.Handled = true;
            }
            else if (args.Key == System.Windows.Input.Key.Return && this.popup.IsOpen)
            {
                // Return is marked handled whenever the popup is open, even when nothing is taken.
                if (this.listBox.SelectedItem != null)
                {
                    this.Element.Text = this.listBox.SelectedItem as string;
                    this.Element.CaretIndex = this.Element.Text.Length;

                    this.HideSuggestions();
                }
                else if (this.listBox.Items.Count == 1)
                {
                    // With exactly one item shown, for example a single filtered match, Return
                    // takes it without a selection.
                    this.Element.Text = this.listBox.Items[0] as string;
                    this.Element.CaretIndex = this.Element.Text.Length;

                    this.HideSuggestions();
                }

                args.Handled = true;
            }
        }

        /// <summary>
        /// The popup width follows the text box on every call. The full list is set only when
        /// opening, so focus or mouse events never undo a filter on an open popup.
        /// </summary>
        private void ShowSuggestions()
        {
            this.popup.Width = this.Width;
            this.popup.MaxHeight = 124;

            if (!this.popup.IsOpen)
            {
                this.listBox.ItemsSource = this.suggestions;
                this.popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Closing raises the popup's Closed event, which OnClosedPopup listens to after a click
        /// pick.
        /// </summary>
        private void HideSuggestions()
        {
            this.popup.IsOpen = false;
        }

        /// <summary>
        /// Keeps the keyboard selection visible in a scrolled list; does nothing when the selection
        /// was cleared.
        /// </summary>
        private void ShowSelectedSuggestion()
        {
            if (this.listBox.SelectedItem != null)
            {
                this.listBox.ScrollIntoView(this.listBox.SelectedItem);
            }
        }
    }
}
