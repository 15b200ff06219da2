namespace Altatia.Frontend.Editor
{
    using System.Collections.Generic;
    using Altatia.Backend;
    using Altatia.GUI;
    using Altatia.Model;

    /// <summary>
    /// Represents an editor dialog.
    /// </summary>
    internal abstract partial class AbstractEditor
    {
        /// <summary>The language.</summary>
        private readonly Language language;

        /// <summary>The editor's window.</summary>
        private readonly IWindow window;

        /// <summary>The root panel.</summary>
        private readonly IPanel panel;

        /// <summary>The tab control.</summary>
        private readonly ITabControl tabControl;

        /// <summary>The OK button.</summary>
        private readonly IButton okButton;

        /// <summary>The cancel button.</summary>
        private readonly IButton cancelButton;

        /// <summary>The music collection.</summary>
        private readonly MusicCollection collection;

        /// <summary>The backend service.</summary>
        private readonly BackendService backend;

        /// <summary>
        /// Gets the language.
        /// </summary>
        internal Language Language
        {
            get
            {
                return this.language;
            }
        }

        /// <summary>
        /// Gets the music collection.
        /// </summary>
        internal MusicCollection MusicCollection
        {
            get
            {
                return this.collection;
            }
        }

        /// <summary>
        /// Gets the window.
        /// </summary>
        internal IWindow Window
        {
            get
            {
                return this.window;
            }
        }

        /// <summary>
        /// Gets the tab control.
        /// </summary>
        internal ITabControl TabControl
        {
            get
            {
                return this.tabControl;
            }
        }

        /// <summary>
        /// Opens the dialog.
        /// </summary>
        internal void Open()
        {
            // Lays out before opening so the controls fit the initial size. This is skipped while
            // the client area is still empty.
            this.TriggerLayout();
            this.window.Open();
        }

        /// <summary>
        /// Saves the data using the backend service.
        /// </summary>
        /// <param name="data">The data to save.</param>
        protected void Save(ICollection<SongData> data)
        {
            // Empty collections never reach the backend.
            if (data.Count > 0)
            {
                this.backend.FileSystem.Save(data);
            }
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <returns><c>true</c> if data was saved; otherwise <c>false</c>.</returns>
        protected abstract bool Save();

        /// <summary>
        /// Lays out the GUI controls.
        /// </summary>
        private void Layout()
        {
            this.panel.Left = 0;
            this.panel.Top = 0;
            this.panel.Width = this.Window.ClientWidth;
            // Leaves room at the bottom for the button row: the button height plus a 12 px margin.
            this.panel.Height = this.Window.ClientHeight - this.okButton.Height - 12;

            this.tabControl.Left = 16;
            // Uses a 12 px top margin when the window frame (outer minus client height) is at
            // least 14 px, and 16 px otherwise.
            this.tabControl.Top = this.Window.Height - this.Window.ClientHeight < 14 ? 16 : 12;
            this.tabControl.Width = this.panel.Width - 32;
            this.tabControl.Height = this.panel.Height - this.tabControl.Top - 12;

            this.cancelButton.Width = Sizes.CommandButtonWidth;
            // Cancel sits 16 px from the right edge and OK 8 px to its left, both 12 px above the
            // bottom.
            this.cancelButton.Right = this.Window.ClientWidth - 16;
            this.cancelButton.Bottom = this.Window.ClientHeight - 12;

            this.okButton.Width = Sizes.CommandButtonWidth;
            // Cancel must be placed first, because OK's position reads cancelButton.Left.
            this.okButton.Right = this.cancelButton.Left - 8;
            this.okButton.Bottom = this.cancelButton.Bottom;
        }

        /// <summary>
        /// Triggers a layout operation.
        /// </summary>
        private void TriggerLayout()
        {
            // With a zero client size, Layout would produce negative sizes, such as a panel height
            // of -(okButton.Height + 12).
            if (this.window.ClientWidth > 0 && this.window.ClientHeight > 0)
            {
                this.Layout();
            }
        }

        // ===========================================================================================
        #region Event Handlers

        /// <summary>
        /// Handles the click event of the OK button.
        /// </summary>
        private void SaveAndClose()
        {
            // The window stays open when Save returns false.
            if (this.Save())
            {
                this.Window.Close();
            }
        }

        #endregion
    }
}
