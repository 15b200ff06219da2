/*
 * Toggle button with a backdrop and a 16 pixel icon in one panel, both redyed between an activated
 * and an inactive color. Each left click flips IsActivated, which swaps both renderers and raises
 * Toggled.
 */
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Util;
using Altatia.GUI;
using System;

namespace Altatia.Frontend.Composites {
	internal sealed class ImageToggle {
	
		private readonly IPanel panel;
		private readonly IImage selection;
		private readonly IImage image;

		private bool activated;
		private IRedyeableRenderer background;
		private IRedyeableRenderer foreground;
		
		/// <summary>
		/// Builds the icon from the SVG in the inactive color, and the main constructor then redyes
		/// it to match activated.
		/// </summary>
		internal ImageToggle(IContainerControl parent, SvgParser icon, bool activated) : this(parent, icon.Create(0x6e6e6eff), activated) {}
	
		internal ImageToggle(IContainerControl parent, IRedyeableRenderer icon, bool activated) {
			this.activated = activated;
			this.background = new SelectionRenderer(activated ? 0x79bc49ffu : 0xdfdfdfffu);
			this.foreground = icon.Redye(activated ? 0x375621ffu : 0x6e6e6effu);
			panel = parent.CreatePanel();
			panel.LeftClicked += delegate {
				IsActivated = !IsActivated;
			};
			selection = panel.CreateImage();
			selection.Source = background;
			image = panel.CreateImage();
			image.Source = foreground;
		}
		
		internal event Action Toggled;
		
		internal bool IsVisible {
			get { return panel.IsVisible; }
			set { panel.IsVisible = value; }
		}
		
		/// <summary>
		/// Setting the current value again is ignored, so Toggled fires only on a real change,
		/// whether it comes from a click or from code.
		/// </summary>
		internal bool IsActivated {
			get { return activated; }
			set {
				if (activated != value) {
					activated = value;
					background = background.Redye(activated ? 0x79bc49ffu : 0xdfdfdfffu);
					foreground = foreground.Redye(activated ? 0x375621ffu : 0x6e6e6effu);
					selection.Source = background;
					image.Source = foreground;
					if (Toggled != null) {
						Toggled();
					}
				}
			}
		}
		
		internal void SetToolTip(string text) {
			panel.SetToolTip(text, false);
		}
		
		internal void Layout(int x, int y, int size) {
			panel.Left = x;
			panel.Top = y;
			panel.Width = size;
			panel.Height = size;
			selection.Left = 0;
			selection.Top = 0;
			selection.Width = size;
			selection.Height = size;
			// The icon sits centered in a fixed 16 by 16 box, so a size of 24 puts it 4 pixels in
			// on both axes.
			image.Left = (size - 16) / 2;
			image.Top = (size - 16) / 2;
			image.Width = 16;
			image.Height = 16;
		}
	
	}
}
