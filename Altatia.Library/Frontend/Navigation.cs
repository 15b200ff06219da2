/*
 * Builds the navigation sidebar in a scroll panel and swaps the main View to match the selected
 * entry. It has six fixed buttons plus one control per playlist, each mapped to its playlist in
 * playlistButtons. Select keeps exactly one control marked as selected and calls SetView. SetView
 * falls back to the import view while there is no music collection, except for settings and
 * playlists. UpdatePlaylists rebuilds the playlist controls from the collection, reusing existing
 * ones and disposing stale ones. Renaming swaps a button for an inline editor, and ApplyText
 * either deletes the playlist on empty text or renames it and swaps back to a button.
 */
using System;
using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Util;
using Altatia.Frontend.Views;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Logging;
using Altatia.Model;
using System.Collections.Generic;

namespace Altatia.Frontend
{
	/// <summary>
	/// Main area.
	/// </summary>
	internal sealed class Navigation : AbstractView<IScrollPanel>
	{
		#region Private Fields

		private readonly Language language = new Language("Navigation");

		private readonly NavigationButton albumsButton;
		private readonly NavigationButton genresButton;
		private readonly NavigationButton artistsButton;
		private readonly NavigationButton tracksButton;
		private readonly NavigationButton playingButton;
		private readonly NavigationButton settingsButton;
		/// <summary>
		/// Keyed by the control rather than the playlist, so a clicked control finds its playlist
		/// directly. UpdatePlaylists inverts this map to find the existing control for each
		/// playlist.
		/// </summary>
		private readonly Dictionary<AbstractNavigationButton, Playlist> playlistButtons;

		/// <summary>
		/// Can be a plain button or an inline editor. Select keeps it in step with the IsSelected
		/// flags, and rename and apply hand it over when one control replaces another.
		/// </summary>
		private AbstractNavigationButton selectedButton;

		#endregion

		#region Constructors

		/// <summary>
		/// Create the main area.
		/// </summary>
		internal Navigation(Application application)
			: base(application, application.Window.CreateScrollPanel())
		{
			albumsButton = new NavigationButton(Panel, new AlbumIconRenderer(Colors.Text), language["Albums"]);
			// Matches selectedButton being set to albumsButton below, so the initial highlight and
			// the initial view agree.
			albumsButton.IsSelected = true;
			albumsButton.Clicked += () => { Select(albumsButton); };

			genresButton = new NavigationButton(Panel, new SvgParser("Genre").Create(Colors.Text), language["Genres"]);
			genresButton.Clicked += () => { Select(genresButton); };

			artistsButton = new NavigationButton(Panel, new SvgParser("Artist").Create(Colors.Text), language["Artists"]);
			artistsButton.Clicked += () => { Select(artistsButton); };

			tracksButton = new NavigationButton(Panel, new TracksIconRenderer(Colors.Text), language["Tracks"]);
			tracksButton.Clicked += () => { Select(tracksButton); };

			playingButton = new NavigationButton(Panel, new PlayingIconRenderer(Colors.Text), language["Playing"]);
			playingButton.Clicked += () => { Select(playingButton); };

			settingsButton = new NavigationButton(Panel, new SvgParser("Settings").Create(Colors.Text), language["Settings"]);
			settingsButton.Clicked += () => { Select(settingsButton); };

			// Order playlists and create buttons
			List<Playlist> playlists = new List<Playlist>(MusicCollection == null ? new List<Playlist>() : MusicCollection.Playlists);
			// Sorting uses CompareStrings in Comparers, which puts null names after all others.
			playlists.Sort(Comparers.AlphabeticalPlaylists);

			playlistButtons = new Dictionary<AbstractNavigationButton, Playlist>();
			foreach (Playlist playlist in playlists)
			{
				// Every playlist present at construction starts as an unselected plain button.
				NavigationButton button = CreateButton(playlist, false);
				playlistButtons.Add(button, playlist);
			}

			// Select first view
			selectedButton = albumsButton;
			// Without a collection, the albums entry shows the import view instead.
			View = MusicCollection != null ? new AlbumsView(application) : GetImportView();

			// Add listeners
			Panel.RightClicked += ShowGlobalMenu;
			Settings.Changed += UpdateTexts;
			if (MusicCollection != null)
			{
				// Only subscribed when a collection already exists. RegisterMusicCollection covers
				// a collection that arrives later.
				MusicCollection.PlaylistsChanged += UpdatePlaylists;
			}
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Register the music collection and update the playlists.
		/// </summary>
		internal void RegisterMusicCollection()
		{
			if (MusicCollection != null)
			{
				MusicCollection.PlaylistsChanged += UpdatePlaylists;
			}
			// Rebuilds immediately so playlists of a newly registered collection appear without
			// waiting for a change event.
			UpdatePlaylists();
		}

		/// <summary>
		/// Update the view.
		/// </summary>
		internal void Update(bool forceImportView)
		{
			// When the import view is forced while settings is shown, selection moves to albums,
			// which shows the import view if there is no collection. Otherwise the current entry
			// gets a freshly created view.
			if (forceImportView && selectedButton == settingsButton)
			{
				Select(albumsButton);
			}
			else
			{
				SetView(selectedButton);
			}
		}

		#endregion

		#region Protected Methods

		protected override void Layout()
		{
			// Buttons are 24 high on a 32-pixel pitch, starting at 16. With no playlists: albums
			// 16, genres 48, artists 80, tracks 112, playing 112+44=156, settings 188, content
			// height 188+16+16=220.
			int width = Sizes.NavigationWidth;
			int bottom = 16;
			int buttonHeight = 24;

			int top = 16;
			albumsButton.Layout(top, width, buttonHeight);
			top += 32; genresButton.Layout(top, width, buttonHeight);
			top += 32; artistsButton.Layout(top, width, buttonHeight);
			top += 32; tracksButton.Layout(top, width, buttonHeight);
			if (playlistButtons.Count > 0)
			{
				// One group gap separates the playlists from the fixed entries. With two playlists
				// and gap G, they sit at 144+G and 176+G, and playing moves to 220+G.
				top += Sizes.NavigationGroupGap;
				foreach (AbstractNavigationButton button in playlistButtons.Keys)
				{
					top += 32; button.Layout(top, width, buttonHeight);
				}
			}

			top += 44; playingButton.Layout(top, width, buttonHeight);
			top += 32; settingsButton.Layout(top, width, buttonHeight);

			Panel.ContentHeight = top + bottom + 16;
		}

		#endregion

		#region Private Methods

		private void Select(AbstractNavigationButton button)
		{
			// Clicking the already selected entry keeps its view and only clears any overlay.
			if (button.IsSelected)
			{
				Overlay = null;
				return;
			}
			albumsButton.IsSelected = albumsButton == button;
			genresButton.IsSelected = genresButton == button;
			artistsButton.IsSelected = artistsButton == button;
			tracksButton.IsSelected = tracksButton == button;
			playingButton.IsSelected = playingButton == button;
			settingsButton.IsSelected = settingsButton == button;
			foreach (AbstractNavigationButton playlistButton in playlistButtons.Keys)
			{
				playlistButton.IsSelected = playlistButton == button;
			}
			selectedButton = button;
			SetView(button);
		}

		/// <summary>
		/// Settings and playlist views are built even without a collection. An unrecognised control
		/// is logged, and View stays unchanged.
		/// </summary>
		private void SetView(AbstractNavigationButton button)
		{
			if (button == albumsButton)
			{
				View = MusicCollection != null ? new AlbumsView(Application) : GetImportView();
			}
			else if (button == genresButton)
			{
				View = MusicCollection != null ? new GenresView(Application) : GetImportView();
			}
			else if (button == artistsButton)
			{
				View = MusicCollection != null ? new ArtistsView(Application) : GetImportView();
			}
			else if (button == tracksButton)
			{
				View = MusicCollection != null ? new TracksView(Application) : GetImportView();
			}
			else if (button == playingButton)
			{
				View = MusicCollection != null ? new PlayingView(Application) : GetImportView();
			}
			else if (button == settingsButton)
			{
				View = new SettingsView(Application);
			}
			else if (playlistButtons.ContainsKey(button))
			{
				View = new PlaylistView(Application, playlistButtons[button]);
			}
			else
			{
				Logger.Error("Unknown button: {}", button == null ? null : button.Text);
			}
		}

		private IView GetImportView()
		{
			// Reuses the current import view, so repeated fallbacks do not replace it with a new
			// instance.
			return View as ImportView ?? new ImportView(Application);
		}

		/// <summary>
		/// Playlist names are user text, so only the fixed entries are re-translated when settings
		/// change.
		/// </summary>
		private void UpdateTexts()
		{
			albumsButton.Text = language["Albums"];
			genresButton.Text = language["Genres"];
			artistsButton.Text = language["Artists"];
			tracksButton.Text = language["Tracks"];
			playingButton.Text = language["Playing"];
			settingsButton.Text = language["Settings"];
		}

		private void UpdatePlaylists()
		{
			// Cache buttons
			Dictionary<Playlist, AbstractNavigationButton> oldButtons = new Dictionary<Playlist, AbstractNavigationButton>();
			foreach (KeyValuePair<AbstractNavigationButton, Playlist> pair in playlistButtons)
			{
				oldButtons[pair.Value] = pair.Key;
			}
			playlistButtons.Clear();

			// Order playlists and create buttons
			List<Playlist> playlists = new List<Playlist>(MusicCollection == null ? new List<Playlist>() : MusicCollection.Playlists);
			playlists.Sort(Comparers.AlphabeticalPlaylists);

			foreach (Playlist playlist in playlists)
			{
				AbstractNavigationButton button;
				// An existing control is kept and only its text is refreshed. Removing it from
				// oldButtons marks it as still in use.
				if (oldButtons.TryGetValue(playlist, out button))
				{
					button.Text = playlist.Name;
					oldButtons.Remove(playlist);
				}
				else if (string.IsNullOrEmpty(playlist.Name))
				{
					// A playlist with no name, such as one from CreatePlaylist, gets an inline
					// editor so the user can type its name.
					button = CreateEditor(playlist, false);
				}
				else
				{
					button = CreateButton(playlist, false);
				}
				playlistButtons.Add(button, playlist);
				oldButtons.Remove(playlist);
			}

			// Remove junk buttons
			foreach (AbstractNavigationButton button in oldButtons.Values)
			{
				// Whatever is left belongs to playlists no longer in the collection.
				button.Dispose();
			}

			// Layout
			Layout();
			// The panel's content height may have changed, so the application lays out again.
			Application.Layout();
		}

		private bool ValidateName(Playlist playlist, string name)
		{
			// Names are compared with ==, so the check is case-sensitive. The playlist's own
			// current name never counts as a clash.
			foreach (Playlist other in MusicCollection.Playlists)
			{
				if (playlist != other && other.Name == name)
				{
					// The error dialog is skipped when the application is not alive, but the name
					// is still rejected.
					if (Application.IsAlive)
					{
						Window.ShowError(language["Error"], language.Format("NameAlreadyAssigned", name));
					}
					return false;
				}
			}
			return true;
		}

		private void ApplyText(NavigationInlineEditor editor, Playlist playlist, string text)
		{
			// Apply passes trimmed text, so whitespace-only input deletes the playlist. Revert on
			// a new, unnamed playlist passes its empty name, so cancelling the first naming also
			// deletes it.
			if (string.IsNullOrEmpty(text))
			{
				// delete
				MusicCollection?.DeletePlaylist(playlist);
				// The editor is disposed only if it was still registered here.
				if (playlistButtons.Remove(editor))
				{
					editor.Dispose();
				}
				if (selectedButton == editor)
				{
					Select(albumsButton);
				}
			}
			else
			{
				// rename
				if (playlist.Name != text)
				{
					if (string.IsNullOrEmpty(playlist.Name))
					{
						Logger.Info("Name new playlist \"{}\"", text);
					}
					else
					{
						Logger.Info("Rename playlist \"{}\" to \"{}\"", playlist.Name, text);
					}
					playlist.Name = text;
				}
				// The editor is replaced by a normal button that inherits its selection.
				// selectedButton follows so SetView and Select keep working.
				if (playlistButtons.Remove(editor))
				{
					editor.Dispose();
					NavigationButton button = CreateButton(playlist, selectedButton == editor);
					playlistButtons.Add(button, playlist);
					if (selectedButton == editor)
					{
						selectedButton = button;
					}
				}
			}

			// Re-syncs the controls with the collection and lays out again.
			UpdatePlaylists();
		}

		#endregion

		#region Menus

		private void ShowGlobalMenu()
		{
			IContextMenu menu = Panel.CreateContextMenu();
			menu.AddItem(new Language("Media")["NewPlaylist"], () => { CreatePlaylist(); });
			menu.Open();
		}

		private void ShowMenu(AbstractNavigationButton button, Playlist playlist)
		{
			IContextMenu menu = Panel.CreateContextMenu();
			menu.AddItem(language["RenameButton"], () => { RenamePlaylist(button, playlist); });
			menu.AddItem(language["DeleteButton"], () => { DeletePlaylist(button, playlist); });
			menu.AddSeparator();
			menu.AddItem(new Language("Media")["NewPlaylist"], () => { CreatePlaylist(); });
			menu.Open();
			// A right-clicked entry that is not selected is highlighted only while its menu is
			// open. The Closed handler clears the highlight again.
			if (button != selectedButton)
			{
				button.IsSelected = true;
				menu.Closed += () => { button.IsSelected = false; };
			}
		}

		private void CreatePlaylist()
		{
			Logger.Info("Create a new empty playlist");
			// The empty name makes UpdatePlaylists create an inline editor for the new playlist.
			MusicCollection?.AddPlaylist(string.Empty, Enumerables.Empty<Song>());
		}

		private void RenamePlaylist(AbstractNavigationButton button, Playlist playlist)
		{
			Logger.Info("Trigger renaming playlist \"{}\"", playlist.Name);
			// The editor takes over the button's selection state. UpdatePlaylists then finds it in
			// the map and reuses it.
			NavigationInlineEditor editor = CreateEditor(playlist, button.IsSelected);
			button.Dispose();
			playlistButtons.Remove(button);
			playlistButtons.Add(editor, playlist);
			if (selectedButton == button)
			{
				selectedButton = editor;
			}
			UpdatePlaylists();
		}

		private void DeletePlaylist(AbstractNavigationButton button, Playlist playlist)
		{
			// Nothing happens unless the user confirms.
			if (Window.ShowConfirmation(language["Confirmation"], language.Format("ConfirmDeleting", playlist.Name)))
			{
				Logger.Info("Delete playlist \"{}\"", playlist.Name);
				MusicCollection.DeletePlaylist(playlist);
				if (selectedButton == button)
				{
					Select(albumsButton);
				}
			}
		}

		#endregion

		#region Button factories

		private NavigationButton CreateButton(Playlist playlist, bool selected)
		{
			NavigationButton button = new NavigationButton(Panel, new PlaylistIconRenderer(Colors.Text), playlist.Name);
			button.IsSelected = selected;
			button.Clicked += () => { Select(button); };
			button.RightClicked += () => ShowMenu(button, playlist);
			button.Dropped += (drop) => HandleDropOnPlaylist(button, playlist, drop);
			return button;
		}

		private NavigationInlineEditor CreateEditor(Playlist playlist, bool selected)
		{
			NavigationInlineEditor editor = new NavigationInlineEditor(Window, Panel, new PlaylistIconRenderer(Colors.Text), playlist.Name, (name) => ValidateName(playlist, name));
			editor.IsSelected = selected;
			// Trimming means "  Rock " is stored as "Rock".
			editor.ApplyText += (text) => { ApplyText(editor, playlist, text.Trim()); };
			editor.RevertText += () => { ApplyText(editor, playlist, playlist.Name); };
			return editor;
		}

		#endregion

		#region Drop Handling

		/// <summary>
		/// Accepts any enumerable whose elements are all songs or albums, each album contributing
		/// all its songs. Dropping one song and a 10-song album adds 11 songs. Any other element,
		/// such as the chars of a string, rejects the whole drop with nothing added.
		/// </summary>
		private void HandleDropOnPlaylist(NavigationButton button, Playlist playlist, IDropObject drop)
		{
			button.IsDragged = false;
			if (drop.Data is System.Collections.IEnumerable)
			{
				List<Song> songs = new List<Song>();
				foreach (object element in drop.Data as System.Collections.IEnumerable)
				{
					if (element is Song)
					{
						songs.Add(element as Song);
					}
					else if (element is Album)
					{
						songs.AddRange((element as Album).Songs);
					}
					else
					{
						Logger.Info("Invalid drop on playlist \"{}\"", playlist.Name);
						drop.Effect = DropEffect.None;
						return;
					}
				}
				// An enumerable with no songs, such as empty albums, is rejected as well.
				if (songs.Count == 0)
				{
					Logger.Info("Invalid drop on playlist \"{}\"", playlist.Name);
					drop.Effect = DropEffect.None;
					return;
				}
				playlist.Add(songs);
				Logger.Info("Add {} song(s) to playlist \"{}\"", songs.Count, playlist.Name);
				drop.Effect = DropEffect.Copy;
			}
			else
			{
				Logger.Info("Invalid drop on playlist \"{}\"", playlist.Name);
				drop.Effect = DropEffect.None;
			}
		}

		#endregion
	}
}
