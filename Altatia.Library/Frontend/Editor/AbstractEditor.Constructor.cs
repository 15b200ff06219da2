/*
 * Builds the frame shared by the editor dialogs: a window created from the parent, holding a
 * panel, a tab control and OK and Cancel buttons labelled from the "Editor" language section. OK
 * is the default button and saves and closes, while Cancel only closes. Every size change of the
 * window triggers the layout.
 */
namespace Altatia.Frontend.Editor
{
    using Altatia.Backend;
    using Altatia.GUI;
    using Altatia.Model;

    /// <summary>
    /// Represents an editor dialog.
    /// </summary>
    internal abstract partial class AbstractEditor
    {
        /// <summary>
        /// Creates a new editor dialog.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <param name="collection">The music collection.</param>
        /// <param name="backend">The backend service.</param>
        protected AbstractEditor(IWindow parent, MusicCollection collection, BackendService backend)
        {
            this.language = new Language("Editor");
            this.collection = collection;
            this.backend = backend;

            // The panel, tab control and buttons are all created through this window, so it has to
            // exist first.
            this.window = parent.CreateWindow();
            this.window.SizeChanged += this.TriggerLayout;

            this.panel = this.window.CreatePanel();
            this.tabControl = this.window.CreateTabControl();

            this.okButton = this.window.CreateButton();
            this.okButton.Text = this.language["OK"];
            this.okButton.IsDefault = true;
            this.okButton.Clicked += this.SaveAndClose;

            this.cancelButton = this.window.CreateButton();
            this.cancelButton.Text = this.language["Cancel"];
            this.cancelButton.Clicked += this.window.Close;
        }
    }
}
