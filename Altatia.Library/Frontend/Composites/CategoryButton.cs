/*
 * Draws a selectable sidebar entry made of a name label and an info label that counts albums and
 * songs, with a selection backdrop placed beside the panel on the parent. Hover state and
 * selection state both feed UpdateStyle, which redyes and shows the backdrop and restyles both
 * labels. Clicks are forwarded as LeftClicked and RightClicked.
 */
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Util;
using Altatia.GUI;
using System;

namespace Altatia.Frontend.Composites {
	internal sealed class CategoryButton {
		
		private readonly IImage selection;
		private readonly IPanel panel;
		private readonly ILabel nameLabel;
		private readonly ILabel infoLabel;
		
		private bool hovered = false;
		private bool selected = false;
		
		/// <summary>
		/// Count phrases and the connector word are looked up in the "Media" language section.
		/// </summary>
		private readonly Language language = new Language("Media");
	
		internal CategoryButton(IContainerControl parent, string name, int albums, int songs) {
			selection = parent.CreateImage();
			selection.Source = new SelectionRenderer();
			panel = parent.CreatePanel();
			panel.LeftClicked += delegate {
				FireEvent(LeftClicked);
			};
			panel.RightClicked += delegate {
				FireEvent(RightClicked);
			};
			nameLabel = panel.CreateLabel();
			nameLabel.Text = name;
			infoLabel = panel.CreateLabel();
			infoLabel.Text = RenderText(albums, songs);
			// Styling once before any hover means an entry that is not selected starts with its
			// backdrop hidden.
			UpdateStyle();
			panel.MouseEntered += delegate {
				hovered = true;
				UpdateStyle();
			};
			panel.MouseLeft += delegate {
				hovered = false;
				UpdateStyle();
			};
		}
		
		internal event Action LeftClicked;
		internal event Action RightClicked;
		
		internal bool IsSelected {
			get { return selected; }
			set {
				selected = value;
				UpdateStyle();
			}
		}

		internal void UpdateName(string name) {
			nameLabel.Text = name;
		}
		
		internal void UpdateInfo(int albums, int songs) {
			infoLabel.Text = RenderText(albums, songs);
		}
		
		/// <summary>
		/// The panel is inset by margin on both sides, so width 200 and margin 10 give a panel 180
		/// wide at x 10. Its height, which is also returned, is the sum of the two label heights.
		/// </summary>
		internal int Layout(int y, int width, int margin) {
			panel.Left = margin;
			panel.Top = y;
			panel.Width = width - 2 * margin;
			panel.Height = nameLabel.Height + infoLabel.Height;
			nameLabel.Top = 0;
			nameLabel.Left = 0;
			nameLabel.MaximumWidth = panel.Width;
			infoLabel.Top = nameLabel.Bottom;
			infoLabel.Left = 0;
			infoLabel.MaximumWidth = panel.Width;
			UpdateSelection();
			return panel.Height;
		}
		
		internal void Dispose() {
			selection.Dispose();
			panel.Dispose();
		}
		
		private static void FireEvent(Action handler) {
			if (handler != null) {
				handler();
			}
		}
		
		private void UpdateSelection() {
			selection.Left = panel.Left - 10;
			selection.Top = panel.Top - 6;
			selection.Width = panel.Width + 20;
			selection.Height = panel.Height + 12;
		}
		
		private void UpdateStyle() {
			// The current renderer is redyed instead of replaced, so the backdrop keeps its shape
			// and only its color follows the selection.
			selection.Source = (selection.Source as IRedyeableRenderer).Redye(selected ? 0x79bc49ffu : 0xefefefffu);
			// The backdrop shows while the entry is selected or hovered.
			selection.IsVisible = selected || hovered;
			nameLabel.Bold = selected;
			nameLabel.Color = (uint) (selected ? 0x375621ff : 0x333333ff);
			infoLabel.Color = (uint) (selected ? 0x375621ff : 0x6e6e6eff);
		}
				
		/// <summary>
		/// No albums and no songs give an empty string, and a single nonzero count gives that
		/// phrase alone. With both counts, for example 2 albums and 15 songs, the albums phrase,
		/// the connector word and the titles phrase are joined by spaces.
		/// </summary>
		private string RenderText(int albums, int songs) {
			if (albums == 0) {
				if (songs == 0) {
					return string.Empty;
				} else {
					return language.Format("CountTitles", songs);
				}
			} else {
				if (songs == 0) {
					return language.Format("CountAlbums", albums);
				} else {
					return Connect(language.Format("CountAlbums", albums), language.Format("CountTitles", songs));
				}
			}
		}
		
		private string Connect(string first, string second) {
			return first + " " + language["AndConnector"] + " " + second;			
		}
	
	}
}
