namespace Altatia.Frontend.Composites {
	using System;
	using Altatia.Frontend.Renderers;
	using Altatia.GUI;

	/// <summary>
	/// A basic navigation button.
	/// </summary>
	internal abstract class AbstractButton {
		/// <summary>
		/// The icon must be an IRedyeableRenderer, because UpdateStyle casts and redyes it. The
		/// selection frame is created on the parent, not the panel, so Dispose releases it
		/// separately.
		/// </summary>
		internal AbstractButton(IContainerControl parent, IRedyeableRenderer icon, string text) {
			this.selection = parent.CreateImage();
			this.selection.Source = new SelectionRenderer();
			this.selection.IsVisible = false;
			this.panel = parent.CreatePanel();
			this.image = this.panel.CreateImage();
			this.image.Source = icon;
			this.label = this.panel.CreateLabel();
			this.label.Text = text;
			this.hovered = false;
			this.selected = false;
			this.dragged = false;
			// Hover only affects whether the frame is shown, not the colours.
			this.panel.MouseEntered += () => {
				this.hovered = true;
				this.UpdateStyle();
			};
			this.panel.MouseLeft += () => {
				this.hovered = false;
				this.UpdateStyle();
			};
		}

		/// <summary>
		/// Clicked event handling.
		/// </summary>
		internal event Action Clicked {
			add { this.panel.LeftClicked += value; }
			remove { this.panel.LeftClicked -= value; }
		}

		/// <summary>
		/// Gets or sets whether the button is selected.
		/// </summary>
		internal bool IsSelected {
			get => this.selected;
			set {
				this.selected = value;
				this.UpdateStyle();
			}
		}

		/// <summary>
		/// Gets or sets whether the button is dragged.
		/// </summary>
		internal bool IsDragged {
			get => this.dragged;
			set {
				this.dragged = value;
				this.UpdateStyle();
			}
		}

		/// <summary>
		/// Gets or sets a button label.
		/// </summary>
		internal string Text {
			get => this.label.Text;
			set { this.label.Text = value; }
		}

		/// <summary>
		/// Gets the control panel of the button.
		/// </summary>
		protected IPanel Panel {
			get => this.panel;
		}

		/// <summary>
		/// Gets the button icon.
		/// </summary>
		protected IImage Image {
			get => this.image;
		}

		/// <summary>
		/// Gets the button text.
		/// </summary>
		protected ILabel Label {
			get => this.label;
		}

		/// <summary>
		/// Stops drawing all button controls.
		/// </summary>
		internal virtual void Dispose() {
			this.selection.Dispose();
			this.panel.Dispose();
		}

		/// <summary>
		/// Update the selection frame.
		/// </summary>
		protected void UpdateSelection() {
			// BACK
			this.selection.Left = this.panel.Left - 10;
			// The frame extends 10 px beyond each side and 6 px above. Its fixed height of 28
			// covers the 16 px panel plus 6 px above and below.
			this.selection.Top = this.panel.Top - 6;
			this.selection.Width = this.panel.Width + 20;
			this.selection.Height = 28;
		}

		/// <summary>
		/// Updates the visual style of the button.
		/// </summary>
		private void UpdateStyle() {
			// BACK
			this.selection.Source = (this.selection.Source as IRedyeableRenderer).Redye((this.selected || this.dragged) ? 0x79BC49FFu : 0xEFEFEFFFu);
			// The redye above relies on Source still being an IRedyeableRenderer, or the cast
			// yields null. The frame shows on hover, selection or drag, but is green only when
			// selected or dragged.
			this.selection.IsVisible = this.hovered || this.selected || this.dragged;

			// ICON
			this.image.Source = (this.image.Source as IRedyeableRenderer).Redye((this.selected || this.dragged) ? 0x375621FFu : 0x333333FFu);

			// TEXT
			this.label.Bold = this.selected || this.dragged;
			// The label colour follows the same rule as the icon colour.
			this.label.Color = (this.selected || this.dragged) ? 0x375621FFu : 0x333333FFu;
		}

		private readonly IImage selection;
		private readonly IPanel panel;
		private readonly IImage image;
		private readonly ILabel label;
		private bool hovered;
		private bool selected;
		private bool dragged;
	}
}
