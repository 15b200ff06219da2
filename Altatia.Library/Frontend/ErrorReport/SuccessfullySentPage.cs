/*
 * Builds the page shown after a report was sent: a title, a bold thank-you line and an
 * informational text on one panel, plus a close button on the window below that panel. Layout
 * positions these from the window's current client size, using the same margins as the failure
 * page. Dispose releases both the panel and the separately created button.
 */
using Altatia.Commons;
using Altatia.GUI;

namespace Altatia.Frontend.ErrorReport
{
	/// <summary>
	/// This class is the page of the error dialog which is shown when the message is successfully
	/// sent to the Altatia backend. This page simply says "thank you" just like web pages do.
	/// </summary>
	internal sealed class SuccessfullySentPage : IPage
	{
		private readonly Language language;
		private readonly IWindow window;
		private readonly IPanel panel;
		private readonly ILabel titleLabel;
		private readonly ILabel thankYouLabel;
		private readonly IMultilineLabel messageLabel;
		private readonly IButton closeButton;

		internal SuccessfullySentPage(IWindow window, Language language)
		{
			this.language = language;
			this.window = window;
			this.panel = window.CreatePanel();
			this.panel.BackgroundColor = Colors.Background;
			this.titleLabel = this.panel.CreateLabel();
			this.titleLabel.Text = language["ReportSent"];
			this.titleLabel.Bold = true;
			this.titleLabel.FontSize = Sizes.TitleSize;
			this.thankYouLabel = this.panel.CreateLabel();
			this.thankYouLabel.Text = language["ThankYou"];
			this.thankYouLabel.Bold = true;
			this.messageLabel = this.panel.CreateMultilineLabel();
			this.messageLabel.Text = language["SuccesfulInfoText"];
			this.closeButton = window.CreateButton();
			this.closeButton.Text = language["Close"];
			// Clicking closes the whole error window, and the window's Closed handler then
			// disposes this page.
			this.closeButton.Clicked += window.Close;
		}

		public void Layout()
		{
			this.panel.Left = 0;
			this.panel.Top = 0;
			this.panel.Width = this.window.ClientWidth;
			// The panel stops 12 px above the close button, and the button sits 12 px above the
			// window's bottom edge.
			this.panel.Height = this.window.ClientHeight - 12 - this.closeButton.Height - 12;
			this.titleLabel.Left = 24;
			this.titleLabel.Top = 16;
			this.thankYouLabel.Left = 24;
			this.thankYouLabel.Top = this.titleLabel.Bottom + 32;
			this.messageLabel.Left = 24;
			this.messageLabel.Top = this.thankYouLabel.Bottom + 8;
			// The message wraps inside the panel width minus a 24 px margin on each side.
			this.messageLabel.Width = this.panel.Width - 48;
			this.closeButton.Width = Sizes.CommandButtonWidth;
			this.closeButton.Right = this.window.ClientWidth - 16;
			this.closeButton.Bottom = this.window.ClientHeight - 12;
		}

		public void Dispose()
		{
			this.panel.Dispose();
			this.closeButton.Dispose();
		}
	}
}
