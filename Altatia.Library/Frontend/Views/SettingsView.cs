/*
 * Builds the settings screen as a scroll panel with rows for the music folder, shown only when a
 * collection is loaded, the interface language, the resume mode and updates. Each control writes
 * its change straight into Settings. A language change then rewrites every text and lays the
 * screen out again, and the resume row relays out because its hint shows only for one mode. The
 * constructor subscribes to Settings.Changed and starts a version check, so the latest-version
 * labels appear once Settings.Update is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

using Altatia.Backend;
using Altatia.GUI;
using Altatia.Model;

using Altatia.Logging;

namespace Altatia.Frontend.Views
{
	internal sealed class SettingsView : AbstractView<IScrollPanel>
	{
		// General
		private readonly Language language;

		// Music collection
		private readonly ILabel? collectionLabel;
		private readonly ITextBox? collectionTextBox;
		private readonly IButton? collectionChangeButton;

		// Language
		private readonly ILabel languageLabel;
		private readonly IComboBox<string> languageComboBox;
		private readonly ICheckBox languageCheckBox;

		// Resume
		private readonly ILabel resumeLabel;
		private readonly IComboBox<ResumeMode> resumeComboBox;
		private readonly IMultilineLabel resumeHintLabel;

		// Updates
		private readonly ILabel updateLabel;
		private readonly ILabel installedTextLabel;
		private readonly ILabel installedVersionLabel;
		private readonly ILabel latestTextLabel;
		private readonly ILabel latestVersionLabel;
		private readonly ICheckBox autoUpdatingCheckBox;

		internal SettingsView(Application application)
			: base(application, application.Window.CreateScrollPanel())
		{
			Logger.Info("Open settings view");

			this.language = new Language("Settings");

			// The folder fields stay null without a loaded collection; Layout and UpdateTexts test
			// collectionLabel before touching any of them.
			if (this.MusicCollection != null)
			{
				this.collectionLabel = this.Panel.CreateLabel();
				this.collectionLabel.Text = this.language["Folder"];

				this.collectionTextBox = this.Panel.CreateTextBox();
				this.collectionTextBox.Text = this.MusicCollection.Path;
				this.collectionTextBox.IsWritable = false;

				this.collectionChangeButton = this.Panel.CreateButton();
				this.collectionChangeButton.Text = this.language["ChangeButton"];
				this.collectionChangeButton.Clicked += this.ResetFolder;
			}

			this.languageLabel = this.Panel.CreateLabel();
			this.languageLabel.Text = this.language["Language"];

			this.languageComboBox = this.Panel.CreateComboBox<string>();
			this.languageComboBox.Items = this.LoadLanguages();
			// An explicit saved locale wins; otherwise the combo box shows the detected one, and
			// the checkbox below is ticked exactly when no locale is saved.
			this.languageComboBox.Value = Settings.Locale ?? Language.Locale;
			this.languageComboBox.Changed += this.UpdateCustomLanguage;

			this.languageCheckBox = this.Panel.CreateCheckBox();
			this.languageCheckBox.Text = this.language["AutoDetection"];
			this.languageCheckBox.IsChecked = Settings.Locale == null;
			this.languageCheckBox.Changed += this.UpdateAutomaticLanguage;

			this.resumeLabel = this.Panel.CreateLabel();
			this.resumeLabel.Text = this.language["Resume"];

			this.resumeComboBox = this.Panel.CreateComboBox<ResumeMode>();
			this.resumeComboBox.Items = this.LoadResumeModes();
			this.resumeComboBox.Value = Settings.Resume;
			this.resumeComboBox.Changed += this.UpdateResumeMode;

			this.resumeHintLabel = this.Panel.CreateMultilineLabel();
			this.resumeHintLabel.Text = this.CreateResumeHint();

			this.updateLabel = this.Panel.CreateLabel();
			this.updateLabel.Text = this.language["Updates"];

			this.installedTextLabel = this.Panel.CreateLabel();
			this.installedTextLabel.Text = this.language["InstalledVersion"];

			this.installedVersionLabel = this.Panel.CreateLabel();
			// Shows the ProductVersion of the entry assembly's file.
			this.installedVersionLabel.Text = FileVersionInfo
				.GetVersionInfo(Assembly.GetEntryAssembly()!.Location).ProductVersion;
			this.installedVersionLabel.Bold = true;

			this.latestTextLabel = this.Panel.CreateLabel();
			this.latestTextLabel.Text = this.language["LatestVersion"];
			this.latestTextLabel.IsVisible = Settings.Update != null;

			this.latestVersionLabel = this.Panel.CreateLabel();
			this.latestVersionLabel.Text = Settings.Update?.Version;
			this.latestVersionLabel.Bold = true;
			this.latestVersionLabel.IsVisible = Settings.Update != null;

			this.autoUpdatingCheckBox = this.Panel.CreateCheckBox();
			this.autoUpdatingCheckBox.Text = this.language["AutoUpdating"];
			this.autoUpdatingCheckBox.IsChecked = Settings.AutoUpdating;
			this.autoUpdatingCheckBox.Changed += this.UpdateAutoUpdating;

			Settings.Changed += this.UpdateVersion;
			this.Backend.Updater.CheckLatestVersion(Settings.Update, Settings.AutoUpdating);
		}

		/// <summary>
		/// Rows are stacked from y 16 with 24 pixels between them. Labels sit at x 24 and each
		/// row's controls start at x + l + 24, where l is the widest label, so the controls line up
		/// in one column and are centred vertically on their label. w caps the usable width at
		/// SettingsMaxWidth.
		/// </summary>
		protected override void Layout()
		{
			const int x = 24;
			int y = 16;

			const int width = Sizes.SettingsMaxWidth;
			int w = Math.Min(width, this.Panel.Width - x * 2);
			int l = MaxWidth(this.collectionLabel, this.languageLabel, this.resumeLabel, this.updateLabel);

			if (this.collectionLabel != null)
			{
				// Shifts the first row down by half the amount its control is taller than its
				// label, so the control does not rise above the top margin; a 30-pixel button
				// beside a 20-pixel label moves y by 5.
				y += Math.Max(0, this.collectionChangeButton!.Height - this.collectionLabel.Height) / 2;

				this.collectionLabel.Left = x;
				this.collectionLabel.Top = y;

				this.collectionTextBox!.Left = x + l + 24;
				this.collectionTextBox.Top = y + (this.collectionLabel.Height - this.collectionTextBox.Height) / 2;
				this.collectionTextBox.Width = w - l - 16 - 8 - this.collectionChangeButton.Width;

				this.collectionChangeButton.Left = this.collectionTextBox.Right + 8;
				this.collectionChangeButton.Top = y + (this.collectionLabel.Height - this.collectionChangeButton.Height) / 2;

				y += this.collectionLabel.Height + 16 + 8;
			}
			else
			{
				y += Math.Max(0, this.languageComboBox.Height - this.languageLabel.Height) / 2;
			}

			this.languageLabel.Left = x;
			this.languageLabel.Top = y;

			this.languageComboBox.Left = x + l + 24;
			this.languageComboBox.Top = y + (this.languageLabel.Height - this.languageComboBox.Height) / 2;
			this.languageComboBox.Width = Sizes.LanguageComboBoxWidth;

			this.languageCheckBox.Left = this.languageComboBox.Right + 8;
			this.languageCheckBox.Top = y + (this.languageLabel.Height - this.languageCheckBox.Height) / 2;

			y += this.languageLabel.Height + 16 + 8;

			this.resumeLabel.Left = x;
			this.resumeLabel.Top = y;

			this.resumeComboBox.Left = x + l + 24;
			this.resumeComboBox.Top = y + (this.resumeLabel.Height - this.resumeComboBox.Height) / 2;
			this.resumeComboBox.Width = Sizes.ResumeComboBoxWidth;

			// Only for AudiobooksOnly is the hint placed under the combo box, and its height
			// pushes the next row down; otherwise it is hidden and takes no space.
			if (this.resumeComboBox.Value == ResumeMode.AudiobooksOnly)
			{
				this.resumeHintLabel.IsVisible = true;
				this.resumeHintLabel.Left = this.resumeComboBox.Left;
				this.resumeHintLabel.Top = this.resumeComboBox.Bottom + 8;
				this.resumeHintLabel.Width = this.Panel.Width - this.resumeHintLabel.Left - 24;

				y += this.resumeHintLabel.Height;
			}
			else
			{
				this.resumeHintLabel.IsVisible = false;
			}

			y += this.resumeLabel.Height + 16 + 8;

			this.updateLabel.Left = x;
			this.updateLabel.Top = y;

			this.installedTextLabel.Left = x + l + 24;
			this.installedTextLabel.Top = y;

			this.installedVersionLabel.Left = this.installedTextLabel.Right + 8;
			this.installedVersionLabel.Top = y;

			this.latestTextLabel.Left = this.installedVersionLabel.Right + 16;
			this.latestTextLabel.Top = y;

			this.latestVersionLabel.Left = this.latestTextLabel.Right + 8;
			this.latestVersionLabel.Top = y;

			this.autoUpdatingCheckBox.Left = this.installedTextLabel.Left;
			this.autoUpdatingCheckBox.Top = this.installedTextLabel.Bottom + 8;
		}

		/// <summary>
		/// Null labels are skipped, so a missing folder row does not widen the column; the result
		/// is 0 when all labels are null.
		/// </summary>
		private static int MaxWidth(params ILabel?[] labels)
		{
			int width = 0;
			foreach (ILabel? label in labels)
			{
				if (label != null && label.Width > width)
				{
					width = label.Width;
				}
			}
			return width;
		}

		private void ResetFolder()
		{
			if (this.Window.ShowConfirmation(this.language["Confirmation"], this.language["ConfirmChangingFolder"]))
			{
				Logger.Info("Unset music collection");
				this.Application.ReplaceMusicCollection(null);
			}
		}

		/// <summary>
		/// Returns a map from locale to display name, filled in display-name order. Each name is
		/// the culture's native name cut before " (" and capitalised in that culture, so "français
		/// (France)" becomes "Français".
		/// </summary>
		private IDictionary<string, string> LoadLanguages()
		{
			SortedList<string, string> sorted = new(StringComparer.InvariantCulture);
			foreach (string locale in Language.AvailableLocales)
			{
				try
				{
					CultureInfo culture = CultureInfo.CreateSpecificCulture(locale);

					string name = culture.NativeName;
					int index = name.IndexOf(" (", StringComparison.Ordinal);
					if (index > 0)
					{
						name = name.Substring(0, index);
					}
					name = name.Substring(0, 1).ToUpper(culture) + name.Substring(1);

					// The catch covers this Add too: a locale whose display name is already listed
					// throws ArgumentException here. It is skipped and logged in the same way as a
					// locale that CreateSpecificCulture rejects.
					sorted.Add(name, locale);
				}
				catch (ArgumentException)
				{
					Logger.Error("Invalid locale \"{}\"", locale);
				}
			}

			Dictionary<string, string> inverted = new();
			foreach (KeyValuePair<string, string> pair in sorted)
			{
				inverted.Add(pair.Value, pair.Key);
			}

			return inverted;
		}

		/// <summary>
		/// A hand-picked language becomes a saved locale and unticks auto-detection. UpdateTexts
		/// runs after Language.Update so that it reads the new strings.
		/// </summary>
		private void UpdateCustomLanguage()
		{
			string locale = this.languageComboBox.Value!;

			Language.Update(locale);
			Settings.Locale = locale;
			this.languageCheckBox.IsChecked = false;
			this.UpdateTexts();
		}

		private void UpdateAutomaticLanguage()
		{
			if (this.languageCheckBox.IsChecked)
			{
				Language.Update(null);
				Settings.Locale = null;

				// The handler is detached around the assignment so that showing the detected
				// locale does not run UpdateCustomLanguage, which would save it as a fixed choice
				// and untick the box again.
				this.languageComboBox.Changed -= this.UpdateCustomLanguage;
				this.languageComboBox.Value = Language.Locale;
				this.languageComboBox.Changed += this.UpdateCustomLanguage;
				this.UpdateTexts();
			}
			else
			{
				// Unticking keeps the current language but saves it as a fixed choice, so no texts
				// change.
				Settings.Locale = this.languageComboBox.Value;
			}
		}

		private IDictionary<ResumeMode, string> LoadResumeModes() => new Dictionary<ResumeMode, string>
		{
			{ ResumeMode.Always, this.language["ResumeAlways"] },
			{ ResumeMode.AudiobooksOnly, this.language["ResumeAudiobooks"] },
			{ ResumeMode.Never, this.language["ResumeNever"] }
		};

		/// <summary>
		/// The genre list is a comma-separated entry. Its trimmed items become the format
		/// arguments, so "a, b" passes "a" and "b".
		/// </summary>
		private string CreateResumeHint()
		{
			string[] values = this.language["AudiobooksGenres"].Split(',');
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = values[i].Trim();
			}
			return this.language.Format("AudiobooksHint", values);
		}

		/// <summary>
		/// Lays out again because the hint's visibility and the position of the rows below it
		/// depend on the mode.
		/// </summary>
		private void UpdateResumeMode()
		{
			Settings.Resume = this.resumeComboBox.Value;
			this.Layout();
		}

		/// <summary>
		/// Turning auto-updating on checks for a new version immediately; turning it off only saves
		/// the setting.
		/// </summary>
		private void UpdateAutoUpdating()
		{
			Settings.AutoUpdating = this.autoUpdatingCheckBox.IsChecked;
			if (Settings.AutoUpdating)
			{
				this.Backend.Updater.CheckLatestVersion(Settings.Update, true);
			}
		}

		private void UpdateTexts()
		{
			if (this.collectionLabel != null)
			{
				this.collectionLabel.Text = this.language["Folder"];
				this.collectionChangeButton!.Text = this.language["ChangeButton"];
			}

			this.languageLabel.Text = this.language["Language"];
			this.languageCheckBox.Text = this.language["AutoDetection"];

			this.resumeLabel.Text = this.language["Resume"];
			// The resume items are rebuilt as well, since their display texts come from the
			// language.
			this.resumeComboBox.Items = this.LoadResumeModes();
			this.resumeHintLabel.Text = this.CreateResumeHint();

			this.updateLabel.Text = this.language["Updates"];
			this.installedTextLabel.Text = this.language["InstalledVersion"];
			this.latestTextLabel.Text = this.language["LatestVersion"];
			this.autoUpdatingCheckBox.Text = this.language["AutoUpdating"];

			this.Layout();
		}

		/// <summary>
		/// Runs on every Settings change. The latest-version pair stays hidden while
		/// Settings.Update is null, and Layout recomputes positions for the new text width.
		/// </summary>
		private void UpdateVersion()
		{
			this.latestTextLabel.IsVisible = Settings.Update != null;
			this.latestVersionLabel.Text = Settings.Update?.Version;
			this.latestVersionLabel.IsVisible = Settings.Update != null;
			this.Layout();
		}
	}
}
