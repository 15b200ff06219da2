/*
 * Builds the page shown after sending a report failed. It holds a title, a text naming the website
 * and e-mail address, and the log file path with a button that opens the log. When the user wrote
 * a description, it is shown again read-only. All controls except the close button live on one
 * panel, and the close button sits on the window below that panel. The constructor only creates
 * and fills controls; Layout, called by the owning dialog, positions them from the window's
 * current client size.
 */
using System.Diagnostics;
using Altatia.Commons;
using Altatia.GUI;
using Altatia.Logging;

namespace Altatia.Frontend.ErrorReport
{
	/// <summary>
	/// This class is the page of the error dialog which is shown when the message should be sent
	/// to the Altatia backend, but the send fails. This can happen for example if the user's
	/// computer is offline or if the receiving backend is offline too. This page contains a
	/// link to the website and e-mail address.
	/// </summary>
	internal sealed class SendingFailedPage : IPage
	{
		private const string E_MAIL_ADDRESS = "error@reports.example";
		private const string WEB_SITE_URL = "www.product.example";

		private readonly Language language;
		private readonly IWindow window;
		private readonly IPanel panel;
		private readonly ILabel titleLabel;
		private readonly IMultilineLabel messageLabel;
		private readonly ILabel logInfoLabel, logPathLabel;
		private readonly IButton openLogButton;
		private readonly ILabel descriptionLabel;
		private readonly ITextArea descriptionTextArea;
		private readonly IButton closeButton;

		internal SendingFailedPage(IWindow window, Language language, UserData data)
		{
			this.language = language;
			this.window = window;
			this.panel = window.CreatePanel();
			this.panel.BackgroundColor = Colors.Background;
			this.titleLabel = this.panel.CreateLabel();
			this.titleLabel.Text = language["SendingFailed"];
			this.titleLabel.Bold = true;
			this.titleLabel.FontSize = Sizes.TitleSize;
			this.messageLabel = this.panel.CreateMultilineLabel();
			this.messageLabel.Text = language.Format("FailedInfoText", WEB_SITE_URL, E_MAIL_ADDRESS);
			this.logInfoLabel = this.panel.CreateLabel();
			this.logInfoLabel.Text = language["LogFile"];
			this.logInfoLabel.Bold = true;
			this.logPathLabel = this.panel.CreateLabel();
			this.logPathLabel.Text = Logger.File;
			this.openLogButton = this.panel.CreateButton();
			this.openLogButton.Text = language["Open"];
			this.openLogButton.Clicked += this.OpenLogFile;
			// The description controls stay null when the user gave no description, and Layout
			// checks for that before placing them.
			if (data.Description != null)
			{
				this.descriptionLabel = this.panel.CreateLabel();
				this.descriptionLabel.Text = language["RepeatDescription"];
				this.descriptionLabel.Bold = true;
				this.descriptionTextArea = this.panel.CreateTextArea();
				this.descriptionTextArea.Text = data.Description;
				this.descriptionTextArea.IsWritable = false;
			}
			// Created on the window rather than the panel, so it sits outside the panel's area and
			// Dispose has to release it separately.
			this.closeButton = window.CreateButton();
			this.closeButton.Text = language["Close"];
			this.closeButton.Clicked += window.Close;
		}

		public void Layout()
		{
			this.panel.Left = 0;
			this.panel.Top = 0;
			this.panel.Width = this.window.ClientWidth;
			// The panel ends above a strip that holds the close button with 12 px above and below
			// it; e.g. a client height of 450 and a 30 px button give a panel height of 450 - 12 -
			// 30 - 12 = 396.
			this.panel.Height = this.window.ClientHeight - 12 - this.closeButton.Height - 12;
			this.titleLabel.Left = 24;
			this.titleLabel.Top = 16;
			this.messageLabel.Left = 24;
			this.messageLabel.Top = this.titleLabel.Bottom + 32;
			this.messageLabel.Width = this.panel.Width - 48;
			this.logInfoLabel.Left = this.messageLabel.Left;
			this.logInfoLabel.Top = this.messageLabel.Bottom + 32;
			this.logPathLabel.Left = this.messageLabel.Left;
			this.logPathLabel.Top = this.logInfoLabel.Bottom + 8;
			// Leaves room for the 24 px left margin, an 8 px gap, the open button and the 24 px
			// right margin, so a long path cannot run under the button; e.g. a panel width of 624
			// and a button width of 80 give 624 - 24 - 8 - 80 - 24 = 488.
			this.logPathLabel.MaximumWidth = this.panel.Width - 24 - 8 - this.openLogButton.Width - 24;
			this.openLogButton.Right = this.panel.Width - 24;
			// Centres the button vertically on the path label, then moves it down one pixel; e.g.
			// a label height of 16 and a button height of 24 give the label's top - 4 + 1.
			this.openLogButton.Top = this.logPathLabel.Top - (this.openLogButton.Height - this.logPathLabel.Height) / 2 + 1;
			if (this.descriptionLabel != null && this.descriptionTextArea != null)
			{
				this.descriptionLabel.Left = 24;
				this.descriptionLabel.Top = this.logPathLabel.Bottom + 32;
				this.descriptionTextArea.Left = 24;
				this.descriptionTextArea.Top = this.descriptionLabel.Bottom + 8;
				this.descriptionTextArea.Width = this.panel.Width - 48;
				// The text area takes all remaining panel height, down to 16 px above the panel's
				// bottom edge.
				this.descriptionTextArea.Height = this.panel.Height - this.descriptionTextArea.Top - 16;
			}
			this.closeButton.Width = Sizes.CommandButtonWidth;
			this.closeButton.Right = this.window.ClientWidth - 16;
			this.closeButton.Bottom = this.window.ClientHeight - 12;
		}

		public void Dispose()
		{
			this.panel.Dispose();
			this.closeButton.Dispose();
		}

		private void OpenLogFile()
		{
			// Process.Start may return null when no new process is started, hence the conditional
			// Dispose; disposing only releases the handle and leaves the opened program running.
			Process.Start(Logger.File)?.Dispose();
		}
	}
}
