namespace Altatia.Frontend.Composites {
	using Altatia.Frontend.Renderers;
	using Altatia.GUI;

	/// <summary>
	/// A basic navigation button.
	/// </summary>
	internal abstract class AbstractNavigationButton : AbstractButton {
		/// <summary>
		/// Creates a tile based navigation button.
		/// </summary>
		/// <param name="parent">A parent container control.</param>
		/// <param name="icon">An icon.</param>
		/// <param name="text">A text.</param>
		protected AbstractNavigationButton(IContainerControl parent, IRedyeableRenderer icon, string text) : base(parent, icon, text) {
		}

		/// <summary>
		/// Updates the layout of the button.
		/// </summary>
		/// <param name="y">The layout Y coordinate.</param>
		/// <param name="width">The maximum layout width.</param>
		/// <param name="margin">A left/right margin.</param>
		internal virtual void Layout(int y, int width, int margin) {
			// PANEL
			this.Panel.Left = margin;
			this.Panel.Top = y;
			// The margin is taken from both sides. For example, width 200 and margin 10 gives a
			// 180 px panel, 16 px high like the icon.
			this.Panel.Width = width - 2 * margin;
			this.Panel.Height = 16;

			// ICON
			this.Image.Left = 0;
			this.Image.Top = 0;
			this.Image.Width = 16;
			// The selection frame is updated after this, because it reads the panel's final
			// bounds.
			this.Image.Height = 16;

			// SELECTION
			this.UpdateSelection();
		}
	}
}
