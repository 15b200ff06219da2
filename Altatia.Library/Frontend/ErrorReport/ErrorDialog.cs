/*
 * Shows the error window for an uncaught exception and steps it through a fixed sequence of pages.
 * The sequence is InfoPage, then FormPage, then SendingPage, which ends in either
 * SuccessfullySentPage or SendingFailedPage. Each page receives the next step as a callback. The
 * dialog keeps one current page in the page field and disposes it before building the next. Window
 * resizes lay out the current page again, and closing the window disposes it.
 */
using System;
using Altatia.Commons;
using Altatia.GUI;
using Altatia.Logging;

namespace Altatia.Frontend.ErrorReport
{
	/// <summary>
	/// This class is the window which is shown when an uncaught exception occurred
	/// and the program should exit. This window lets the user check what happened and
	/// submit an error report for the Altatia project.
	/// </summary>
	internal sealed class ErrorDialog
	{
		private readonly Language language;
		private readonly Exception exception;
		private readonly IWindow window;
		private IPage page;

		internal ErrorDialog(IToolkit toolkit, IWindow parent, Exception exception)
		{
			this.language = new Language("Error");
			if (Language.Locale == null)
			{
				Language.Update(null);
			}
			this.exception = exception;
			// With an open parent the dialog becomes a child of that window; a null or closed
			// parent gives a top-level window from the toolkit instead.
			if (parent != null && parent.IsOpen)
			{
				this.window = parent.CreateWindow();
			}
			else
			{
				this.window = toolkit.CreateWindow();
			}
			this.window.Title = this.language["Error"] + " - Altatia";
			this.window.Width = 640;
			this.window.Height = 480;
			this.window.AlwaysOnTop = true;
			this.window.IsResizable = false;
			this.page = new InfoPage(toolkit, this.window, this.language, exception, this.ShowFormPage);
			this.window.SizeChanged += this.TriggerLayout;
			this.window.Closed += this.Dispose;
			this.window.Open();
		}

		private void ShowFormPage()
		{
			this.page.Dispose();
			// The window is already open at this point, so each replacement page is laid out
			// explicitly.
			this.page = new FormPage(this.window, this.language, this.exception, this.ShowSendingPage);
			this.page.Layout();
		}

		private void ShowSendingPage(UserData data)
		{
			this.page.Dispose();
			this.page = new SendingPage(this.window, this.language, this.exception, data, this.ShowSuccessfullySentPage, this.ShowSendingFailedPage);
			this.page.Layout();
		}

		private void ShowSuccessfullySentPage(UserData data)
		{
			this.page.Dispose();
			this.page = new SuccessfullySentPage(this.window, this.language);
			this.page.Layout();
		}

		private void ShowSendingFailedPage(UserData data)
		{
			this.page.Dispose();
			this.page = new SendingFailedPage(this.window, this.language, data);
			this.page.Layout();
		}

		private void TriggerLayout()
		{
			// Layout is skipped while the client area has zero width or height, where the pages'
			// margin arithmetic would produce negative sizes.
			if (this.window.ClientWidth > 0 && this.window.ClientHeight > 0)
			{
				this.page.Layout();
			}
		}

		private void Dispose()
		{
			this.page.Dispose();
		}
	}
}
