/*
 * Shows one song as a row panel with a small status icon and labels for title, artists, an
 * optional album and the duration. It forwards clicks as the ISelectable events: a left click
 * raises Select with the modifier key, a double click raises Perform, and a right click raises
 * ShowContextMenu. UpdateIcon picks one of three icon states from the active, current and selected
 * flags, and each state has a plain and a selected color. While the mouse is over the row, no
 * modifier key is held and a Perform handler exists, the icon becomes a play button whose click
 * performs. Selection is read back from the duration label's color.
 */
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Selection;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.GUI.Graphics;
using Altatia.Model;
using System;

namespace Altatia.Frontend.Composites
{
    internal sealed class SongComposite : ISelectable, IDisposable
    {
        /// <summary>
        /// Renderers are static and shared by every instance; ShowPlayIcon compares the image
        /// source against the play pair by reference.
        /// </summary>
        private static readonly IRenderer standardDotRenderer = new SongDotRenderer(Colors.GrayNormal);
        private static readonly IRenderer selectionDotRenderer = new SongDotRenderer(Colors.ColorfulForeground);
        private static readonly IRenderer standardCurrentRenderer = new SvgParser("Volume").Create(Colors.GrayDark);
        private static readonly IRenderer selectionCurrentRenderer = new SvgParser("Volume").Create(Colors.ColorfulForeground);
        private static readonly IRenderer standardPlayRenderer = new PlayButtonRenderer(Colors.GrayDark);
        private static readonly IRenderer selectionPlayRenderer = new PlayButtonRenderer(Colors.ColorfulForeground);
        /// <summary>
        /// No-op handler that is subscribed to the button's double click together with
        /// PerformIfPossible and removed with it.
        /// </summary>
        private static readonly System.Action nothing = () => { };
        private readonly IPanel panel;
        private readonly IPanel button;
        private readonly IImage playIcon;
        private readonly ILabel nameLabel;
        private readonly ILabel artistLabel;
        private readonly ILabel albumLabel;
        private readonly ILabel durationLabel;
        /// <summary>
        /// current marks the song flagged through IsCurrent; active marks that the play icon is
        /// showing during hover.
        /// </summary>
        private bool current;
        private bool active;
        /// <summary>
        /// Background to restore on deselection. UpdateBackground sets it even while the row is
        /// selected.
        /// </summary>
        private uint backgroundColor;

        internal SongComposite(IContainerControl parent, Song song, bool showAlbum)
        {
            panel = parent.CreatePanel();
            // ModifierChanged is subscribed only while the mouse is inside, so pressing or
            // releasing a modifier key during hover toggles the play icon; MouseLeft unsubscribes
            // it again.
            panel.MouseEntered += delegate
            {
                panel.ModifierChanged += UpdatePlayIcon;
                ShowPlayIcon();
            };
            panel.MouseLeft += delegate
            {
                HidePlayIcon();
                panel.ModifierChanged -= UpdatePlayIcon;
            };
            panel.LeftClicked += delegate
            {
                Select?.Invoke(panel.ModifierKey);
            };
            panel.DoubleClicked += delegate
            {
                Perform?.Invoke();
            };
            panel.RightClicked += delegate
            {
                ShowContextMenu?.Invoke();
            };
            button = panel.CreatePanel();
            button.Width = Sizes.SongIconSize;
            button.Height = Sizes.SongIconSize;
            playIcon = button.CreateImage();
            playIcon.Height = Sizes.SongIconSize;
            playIcon.Width = Sizes.SongIconSize;
            playIcon.Source = standardDotRenderer;
            nameLabel = panel.CreateLabel();
            nameLabel.Text = song.Title;
            artistLabel = panel.CreateLabel();
            artistLabel.Text = Formatter.Combine(song.Artists);
            // When showAlbum is false, albumLabel stays null; Update and Layout test for null to
            // choose between two and three text columns.
            if (showAlbum)
            {
                albumLabel = panel.CreateLabel();
                // A song without an album leaves the album label text unset.
                if (song.Album != null) albumLabel.Text = song.Album.Name;
            }
            durationLabel = panel.CreateLabel();
            durationLabel.Text = Formatter.Format(song.Duration);
            durationLabel.Color = Colors.GrayDark;
            current = false;
            active = false;
            backgroundColor = panel.BackgroundColor;
        }

        public event System.Action<Modifier> Select;
        public event System.Action Perform;
        public event System.Action ShowContextMenu;

        public event System.Action<IDragObject> DragStarted
        {
            add => panel.DragStarted += value;
            remove => panel.DragStarted -= value;
        }

        public bool IsCurrent
        {
            get => current;
            set
            {
                // Setting the same value again skips the icon refresh.
                if (current != value)
                {
                    current = value;
                    UpdateIcon();
                }
            }
        }

        public bool IsSelected
        {
            get => durationLabel.Color == Colors.ColorfulForeground;
            set
            {
                if (value)
                {
                    panel.BackgroundColor = Colors.ColorfulBackground;
                    durationLabel.Color = Colors.ColorfulForeground;
                }
                else
                {
                    panel.BackgroundColor = backgroundColor;
                    durationLabel.Color = Colors.GrayDark;
                }

                // Always refreshes the icon, because every icon state has a separate selected
                // color.
                UpdateIcon();
            }
        }

        internal bool IsVisible
        {
            get => panel.IsVisible;
            set => panel.IsVisible = value;
        }

        public void Dispose()
        {
            panel.Dispose();
        }

        internal void Update(Song song)
        {
            nameLabel.Text = song.Title;
            artistLabel.Text = Formatter.Combine(song.Artists);
            if (albumLabel != null) albumLabel.Text = song.Album?.Name;
            durationLabel.Text = Formatter.Format(song.Duration);
        }

        internal void UpdateBackground(uint color)
        {
            backgroundColor = color;

            // Tests the shown color rather than IsSelected: a highlighted row keeps its highlight
            // and picks up the stored color when it is deselected.
            if (panel.BackgroundColor != Colors.ColorfulBackground)
            {
                panel.BackgroundColor = color;
            }
        }

        internal void Layout(int x, int y, int width, int height)
        {
            panel.Left = x;
            panel.Top = y;
            panel.Width = width;
            panel.Height = height;
            button.Left = 0;
            button.Top = 0;
            // Button covers the icon plus one inner gap on each side, for example 12 + 16 = 28,
            // and spans the full row height.
            button.Width = Sizes.SongIconSize + 2 * Sizes.InnerGap;
            button.Height = panel.Height;
            playIcon.Left = Sizes.InnerGap;
            playIcon.Top = (panel.Height - Sizes.SongIconSize) / 2;
            // Multiplies before dividing so integer math keeps precision. For example, width 900
            // gives 800, then 266 per column with an album or 400 without.
            int maximumWidth = panel.Width * 8 / 9 / (albumLabel == null ? 2 : 3);
            nameLabel.Left = button.Right;
            nameLabel.Top = (panel.Height - nameLabel.Height) / 2;
            nameLabel.MaximumWidth = maximumWidth;
            // Each following column starts one column width plus an inner gap to the right.
            artistLabel.Left = nameLabel.Left + maximumWidth + Sizes.InnerGap;
            artistLabel.Top = nameLabel.Top;
            artistLabel.MaximumWidth = maximumWidth;
            if (albumLabel != null)
            {
                albumLabel.Left = artistLabel.Left + maximumWidth + Sizes.InnerGap;
                albumLabel.Top = artistLabel.Top;
                albumLabel.MaximumWidth = maximumWidth;
            }
            // Duration is right-aligned, one inner gap from the panel's edge.
            durationLabel.Right = panel.Width - Sizes.InnerGap;
            durationLabel.Top = nameLabel.Top;
        }

        private void UpdatePlayIcon(Modifier modifier)
        {
            if (modifier == Modifier.None) ShowPlayIcon();
            else HidePlayIcon();
        }

        private void ShowPlayIcon()
        {
            // Does nothing while a modifier key is held or when nobody handles Perform, so the row
            // then keeps its dot or current icon.
            if (panel.ModifierKey == Modifier.None && Perform != null)
            {
                // When the play icon already shows, the button handlers were attached on an
                // earlier call, so this check keeps them from being added twice.
                if (playIcon.Source != selectionPlayRenderer && playIcon.Source != standardPlayRenderer)
                {
                    button.LeftClicked += PerformIfPossible;
                    button.DoubleClicked += nothing;
                }

                active = true;
                UpdateIcon();
            }
        }

        private void HidePlayIcon()
        {
            // Runs on every mouse leave and modifier press, and removes the play handlers whether
            // or not they were attached.
            button.LeftClicked -= PerformIfPossible;
            button.DoubleClicked -= nothing;
            active = false;
            UpdateIcon();
        }

        private void PerformIfPossible()
        {
            Perform?.Invoke();
        }

        private void UpdateIcon()
        {
            // Priority: the hover play icon beats the current-song icon, which beats the plain
            // dot. Each uses the selection color when selected.
            if (active) playIcon.Source = IsSelected ? selectionPlayRenderer : standardPlayRenderer;
            else if (IsCurrent) playIcon.Source = IsSelected ? selectionCurrentRenderer : standardCurrentRenderer;
            else playIcon.Source = IsSelected ? selectionDotRenderer : standardDotRenderer;
        }
    }
}
