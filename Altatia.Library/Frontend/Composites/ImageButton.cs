/*
 * Shows an icon as a clickable square, optionally with a hover backdrop drawn on the parent behind
 * it. Layout sizes panel and icon together and, if there is a backdrop, grows it evenly around the
 * panel. Clicks are exposed as Clicked.
 */
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.GUI.Graphics;
using System;

namespace Altatia.Frontend.Composites {
	internal sealed class ImageButton {
	
		private readonly IImage selection;
		private readonly IPanel panel;
		private readonly IImage image;
	
		/// <summary>
		/// When showSelection is false no backdrop is made, so selection stays null and both Layout
		/// and Dispose skip it.
		/// </summary>
		internal ImageButton(IContainerControl parent, IRenderer icon, bool showSelection=false) {
			if (showSelection) {
				selection = parent.CreateImage();
				selection.Source = new SelectionRenderer(0xefefefff);
				selection.IsVisible = false;
			}
			panel = parent.CreatePanel();
			image = panel.CreateImage();
			image.Source = icon;
			if (showSelection) {
				panel.MouseEntered += delegate {
					selection.IsVisible = true;
				};
				panel.MouseLeft += delegate {
					selection.IsVisible = false;
				};
			}
		}
		
		internal event Action Clicked {
			add { panel.LeftClicked += value; }
			remove { panel.LeftClicked -= value; }
		}
		
		internal int Left { get { return panel.Left; } }
		internal int Right { get { return panel.Right; } }
		internal int Top { get { return panel.Top; } }
		internal int Bottom { get { return panel.Bottom; } }
		/// <summary>
		/// Width and Height come from the image, which Layout keeps the same size as the panel.
		/// </summary>
		internal int Width { get { return image.Width; } }
		internal int Height { get { return image.Height; } }
		
		internal void SetToolTip(string text) {
			panel.SetToolTip(text, false);
		}
		
		internal void Update(IRenderer icon) {
			image.Source = icon;
		}
		
		internal void Layout(int x, int y, int size) {
			panel.Left = x;
			panel.Top = y;
			panel.Width = size;
			panel.Height = size;
			image.Left = 0;
			image.Top = 0;
			image.Width = size;
			image.Height = size;
			if (selection != null) {
				// The smaller of the two selection margins is used on every side to keep the
				// backdrop even. If m is 6 and size is 24, the backdrop is 36 by 36 and starts 6
				// pixels up and left of the panel.
				var m = System.Math.Min(Sizes.HorizontalSelection, Sizes.VerticalSelection);
				selection.Left = panel.Left - m;
				selection.Top = panel.Top - m;
				selection.Width = panel.Width + 2 * m;
				selection.Height = panel.Height + 2 * m;
			}
		}
		
		internal void Dispose() {
			if (selection != null) {
				selection.Dispose();
			}
			panel.Dispose();
		}

	}
}
