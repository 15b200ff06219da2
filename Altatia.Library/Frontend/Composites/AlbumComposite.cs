/*
 * Builds and drives one album tile: a hidden selection backdrop created beside a panel that holds
 * a cover image and two labels for the album name and artists. Mouse events on the panel are
 * turned into the tile's own Select, Perform and ShowContextMenu events. Hovering without a
 * modifier key lays a clickable overlay over the cover. Callers place the tile with Layout, which
 * returns its height, refresh cover and texts with Update, and toggle the highlight through
 * IsSelected.
 */
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Selection;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.GUI.Graphics;
using Altatia.Model;
using System;
using Altatia.Frontend.Util;

namespace Altatia.Frontend.Composites {
	internal sealed class AlbumComposite : ISelectable, IDisposable {
		
		/// <summary>
		/// These renderers are static, so every tile shares the same instances.
		/// </summary>
		private static readonly IRenderer selectionRenderer = new SelectionRenderer();
		private static readonly IRenderer defaultCoverRenderer = new DefaultCoverRenderer(0x6e6e6eff, 0xdfdfdfff);
		private static readonly IRenderer overlayRenderer = new OverlayRenderer(0x333333ff, 0xeeeeeebf);
		
		private readonly IImage selection;
		private readonly IPanel panel;
		private readonly IPanel button;
		private readonly IImage cover;
		private readonly ILabel name;
		private readonly ILabel artist;
		
		private IImage overlay = null;

		internal AlbumComposite(IContainerControl parent, Album album) {
			selection = parent.CreateImage();
			selection.Source = selectionRenderer;
			selection.IsVisible = false;
			
			panel = parent.CreatePanel();
			// ModifierChanged is subscribed only while the pointer is over the panel and removed
			// again on MouseLeft, so modifier presses elsewhere never touch the overlay.
			panel.MouseEntered += delegate {
				panel.ModifierChanged += UpdateOverlay;
			};
			panel.MouseEntered += ShowOverlay;			
			panel.MouseLeft += HideOverlay;	
			panel.MouseLeft += delegate {
				panel.ModifierChanged -= UpdateOverlay;
			};		
			panel.LeftClicked += delegate {
				var handler = Select;
				if (handler!= null) {
					// The receiver gets the modifier key held at the moment of the click.
					handler(panel.ModifierKey);
				}
			};
			panel.DoubleClicked += delegate {
				var handler = Perform;
				if (handler!= null) {
					handler();
				}
			};
			panel.RightClicked += delegate {
				var handler = ShowContextMenu;
				if (handler != null) {
					handler();
				}
			};
			
			button = panel.CreatePanel();
			button.Width = Sizes.CoverSize;
			button.Height = Sizes.CoverSize;
			
			cover = button.CreateImage();
			cover.Width = Sizes.CoverSize;
			cover.Height = Sizes.CoverSize;
			// The cast to object gives both sides of ?? a common type, so a missing cover falls
			// back to the default cover renderer.
			cover.Source = (object) album.Cover ?? defaultCoverRenderer;
			
			name = panel.CreateLabel();
			name.Bold = true;
			name.Text = album.Name;
			name.MaximumWidth = Sizes.CoverSize;
			
			artist = panel.CreateLabel();
			artist.Color = 0x6e6e6eff;
			artist.Text = Formatter.Combine(album.Artists);
			artist.MaximumWidth = Sizes.CoverSize;
		}
		
		public event Action<Altatia.GUI.Modifier> Select;
		public event Action Perform;
		public event Action ShowContextMenu;
		public event Action<IDragObject> DragStarted {
			add { panel.DragStarted += value; }
			remove { panel.DragStarted -= value; }
		}
				
		/// <summary>
		/// Selection state lives in the backdrop's visibility, and the setter also switches both
		/// label colors between their selected and unselected values.
		/// </summary>
		public bool IsSelected {
			get { return selection.IsVisible; }
			set {
				unchecked {
					selection.IsVisible = value;
					name.Color = (uint) (value ? 0x375621ff : 0x333333ff);
					artist.Color = (uint) (value ? 0x375621ff : 0x6e6e6eff);			
				}
			}
		}
		
		/// <summary>
		/// The backdrop is created on the parent rather than inside panel, so it is disposed
		/// separately.
		/// </summary>
		public void Dispose() {
			selection.Dispose();
			panel.Dispose();
		}
		
		/// <summary>
		/// Stacks cover, an 8 pixel gap, name and artist inside the panel, then makes the backdrop
		/// 10 pixels wider on each side and 6 taller above and below. For a panel at (100, 50) that
		/// is 200 high, the backdrop starts at (90, 44) and is 212 high. The returned height lets
		/// the caller advance to the next row.
		/// </summary>
		internal int Layout(int x, int y) {
			button.Left = 0;
			button.Top = 0;
				
			cover.Left = 0;
			cover.Top = 0;
			
			if (overlay != null) {
				overlay.Left = 0;
				overlay.Top = 0;
			}
			
			name.Left = 0;
			name.Top = cover.Top + cover.Height + 8;
			
			artist.Left = 0;
			artist.Top = name.Top + name.Height;
		
			panel.Left = x;
			panel.Top = y;
			panel.Width = Sizes.CoverSize;
			panel.Height = artist.Top + artist.Height;
			
			selection.Left = panel.Left - 10;
			selection.Top = panel.Top - 6;
			selection.Width = panel.Width + 20;
			selection.Height = panel.Height + 12;
			
			return panel.Height;
		}
		
		internal void Update(Album album) {
			cover.Source = (object) album.Cover ?? defaultCoverRenderer;
			name.Text = album.Name;
			artist.Text = Formatter.Combine(album.Artists);
		}
		
		/// <summary>
		/// While hovered, pressing any modifier hides the overlay and releasing all modifiers shows
		/// it again.
		/// </summary>
		private void UpdateOverlay(Altatia.GUI.Modifier modifier) {
			if (modifier == Altatia.GUI.Modifier.None ) {
				ShowOverlay();
			} else {
				HideOverlay();
			}
		}
		
		/// <summary>
		/// The overlay is created only once and only with no modifier held. While it exists, a left
		/// click on the cover button fires Perform directly, and the button's double click gets an
		/// empty handler.
		/// </summary>
		private void ShowOverlay() {
			if (overlay == null && panel.ModifierKey == Altatia.GUI.Modifier.None) {
				button.LeftClicked += PerformIfPossible;
				button.DoubleClicked += nothing;
				overlay = button.CreateImage();
				overlay.Source = overlayRenderer;
				overlay.Left = cover.Left;
				overlay.Top = cover.Top;
				overlay.Width = cover.Width;
				overlay.Height = cover.Height;			
			}
		}
		
		/// <summary>
		/// Removes exactly what ShowOverlay attached, so the two handlers are never registered
		/// twice.
		/// </summary>
		private void HideOverlay() {
			if (overlay != null) {
				button.LeftClicked -= PerformIfPossible;
				button.DoubleClicked -= nothing;
				overlay.Dispose();
				overlay = null;
			}
		}
		
		private void PerformIfPossible() {
			var handler = Perform;
			if (handler!= null) {
				handler();
			}
		}
		
		private static readonly Action nothing = delegate {};

	}
}
