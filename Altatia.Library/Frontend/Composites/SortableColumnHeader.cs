/*
 * Column header with a bold title followed by an arrow icon that shows the sort direction. Setting
 * SortOrder swaps the icon and widens the panel to include it, or hides the icon and shrinks the
 * panel back to the label. Clicks are exposed as LeftClicked so callers can change the order.
 */
using Altatia.Frontend.Renderers;
using Altatia.GUI;
using System;

namespace Altatia.Frontend.Composites {
	internal sealed class SortableColumnHeader {
	
		private readonly IPanel panel;
		private readonly ILabel label;
		private readonly IImage image;
		
		private SortOrder order;
		
		internal SortableColumnHeader(IPanel parent, string name) {
			panel = parent.CreatePanel();
			label = panel.CreateLabel();
			label.Text = name;
			label.Bold = true;
			image = panel.CreateImage();
			image.IsVisible = false;
			// A label 16 pixels high, for example, puts the 13 pixel icon 2 pixels down.
			image.Top = (label.Height - 16 + 4) / 2; // "ug"
			image.Left = label.Right + 5;
			image.Width = 13;
			image.Height = 13;
			panel.Width = label.Width;
			panel.Height = label.Height;
			order = SortOrder.NONE;
		}
		
		internal event Action LeftClicked {
			add { panel.LeftClicked += value; }
			remove { panel.LeftClicked -= value; }
		}
		
		internal int Left {
			get { return panel.Left; }
			set { panel.Left = value; }
		}
		
		internal int Top {
			get { return panel.Top; }
			set { panel.Top = value; }
		}
		
		internal int Right {
			get { return panel.Right; }
			set { panel.Right = value; }
		}
		
		internal int Bottom {
			get { return panel.Bottom; }
			set { panel.Bottom = value; }
		}
		
		internal int Width {
			get { return panel.Width; }
		}
		
		internal int Height {
			get { return panel.Height; }
		}
		
		/// <summary>
		/// When sorted, the panel width reaches image.Right, which is the label's right edge plus a
		/// 5 pixel gap and the 13 pixel icon. Each set creates a new renderer. NONE or any other
		/// value clears the icon.
		/// </summary>
		internal SortOrder SortOrder {
			get { return order; }
			set {
				if (value == SortOrder.ASCENDING) {
					image.Source = new AscendingIconRenderer(0x333333ff);
					image.IsVisible = true;
					panel.Width = image.Right;
				} else if (value == SortOrder.DESCENDING) {
					image.Source = new DescendingIconRenderer(0x333333ff);
					image.IsVisible = true;
					panel.Width = image.Right;
				} else {
					image.Source = null;
					image.IsVisible = false;
					panel.Width = label.Width;
				}
				order = value;
			}
		}
		
		internal void Dispose() {
			panel.Dispose();
		}
		
	}
}
