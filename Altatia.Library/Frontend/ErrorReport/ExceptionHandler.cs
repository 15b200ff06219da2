/*
 * Implements a graphical error-report flow with user data, three pages and an entry point.
 * InfoPage shows the exception message and runs a supplied action when Report is clicked; it also
 * starts a version check and shows a notice if a newer version exists. FormPage gathers an
 * optional mail address, name and description, rejects a malformed address, and passes the trimmed
 * values as UserData to its action. SendingPage posts that data together with the log file text to
 * a configured URL on a background thread, then runs a success or failure callback on the window's
 * thread. ExceptionHandler logs an exception and opens an ErrorDialog. The pages with asynchronous
 * callbacks use an alive flag, which Dispose clears so that late callbacks do nothing.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;
using Altatia.Backend;
using Altatia.Backend.Util;
using Altatia.Commons;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.ErrorReport
{
    /// <summary>
    /// Immutable holder for the form input. A null field means the user left that box blank,
    /// because FormPage turns blank text into null.
    /// </summary>
    internal struct UserData
    {
        private readonly string mailAddress;
        private readonly string name;
        private readonly string description;

        internal UserData(string mailAddress, string name, string description)
        {
            this.mailAddress = mailAddress;
            this.name = name;
            this.description = description;
        }

        internal string MailAddress
        {
            get
            {
                return mailAddress;
            }
        }

        internal string Name
        {
            get
            {
                return name;
            }
        }

        internal string Description
        {
            get
            {
                return description;
            }
        }
    }

    internal sealed class SendingPage : IPage
    {
        /// <summary>
        /// Read once from the ErrorReportUrl app setting; the built-in address is used only when
        /// that setting is absent.
        /// </summary>
        private static readonly string URL = System.Configuration.ConfigurationManager.AppSettings["ErrorReportUrl"] ?? "https://errorreports.example/services/report-error.php";
        /// <summary>
        /// Form field names used in the posted request; the mail, name and message fields are sent
        /// only when the user supplied them.
        /// </summary>
        private const string PARAMETER_MAIL = "mail";
        private const string PARAMETER_NAME = "name";
        private const string PARAMETER_MESSAGE = "message";
        private const string PARAMETER_FILENAME = "filename";
        private const string PARAMETER_LOG = "log";

        private readonly Language language;
        private readonly Exception exception;
        private readonly UserData data;
        private readonly Action<UserData> successfulAction;
        private readonly Action<UserData> failedAction;

        private readonly IWindow window;
        private readonly IPanel panel;
        private readonly ILabel titleLabel;
        private readonly ILabel messageLabel;
        private readonly ILoadingRing loadingRing;
        private readonly IButton cancelButton;

        private readonly Thread sendingThread;
        /// <summary>
        /// Set to false by Dispose; SafeInvoke checks it so that callbacks arriving after the page
        /// is gone are ignored.
        /// </summary>
        private bool alive;

        internal SendingPage(IWindow window, Language language, Exception exception, UserData data, Action<UserData> successfulAction, Action<UserData> failedAction)
        {
            this.language = language;
            this.exception = exception;
            this.data = data;
            this.successfulAction = successfulAction;
            this.failedAction = failedAction;

            this.window = window;
            panel = window.CreatePanel();
            panel.BackgroundColor = Colors.Background;
            titleLabel = panel.CreateLabel();
            titleLabel.Text = language["ReportError"];
            titleLabel.Bold = true;
            titleLabel.FontSize = Sizes.TitleSize;
            messageLabel = panel.CreateLabel();
            messageLabel.Text = language["SendingReport"];
            loadingRing = panel.CreateLoadingRing();
            loadingRing.Color = Colors.GrayDark;
            loadingRing.Thickness = Sizes.LoadingRingThickness;
            loadingRing.Duration = Durations.LoadingRingRotation;
            cancelButton = window.CreateButton();
            cancelButton.Text = language["Cancel"];
            // Cancel only closes the window; the running upload is stopped when Dispose aborts the
            // thread.
            cancelButton.Clicked += window.Close;

            // The flag is set before the thread starts, so that a fast send still reaches its
            // callbacks.
            alive = true;
            sendingThread = new Thread(SendReport);
            sendingThread.Name = "Send Report";
            sendingThread.Start();
        }

        public void Layout()
        {
            panel.Left = 0;
            panel.Top = 0;
            panel.Width = window.ClientWidth;
            // Leaves a 12-pixel margin above and below the cancel button. Example: client height
            // 400 and button height 30 give a panel height of 358.
            panel.Height = window.ClientHeight - 12 - cancelButton.Height - 12;

            titleLabel.Left = 24;
            titleLabel.Top = 16;

            messageLabel.Left = 24;
            messageLabel.Top = titleLabel.Bottom + 32;

            loadingRing.Size = Sizes.LoadingRingSize;
            loadingRing.Left = (panel.Width - Sizes.LoadingRingSize) / 2;
            // Centres the ring in the space between the message top and the panel bottom. Example:
            // panel 358, message top 80, ring 40 gives 80 + (358-80-40)/2 = 199.
            loadingRing.Top = messageLabel.Top + (panel.Height - messageLabel.Top - Sizes.LoadingRingSize) / 2;

            cancelButton.Width = Sizes.CommandButtonWidth;
            cancelButton.Right = window.ClientWidth - 16;
            cancelButton.Bottom = window.ClientHeight - 12;
        }

        public void Dispose()
        {
            // The flag is cleared before the abort, so that a callback already queued on the
            // window thread fails its second alive check in SafeInvoke.
            alive = false;
            sendingThread.Abort();

            panel.Dispose();
            cancelButton.Dispose();
        }

        private void SendReport()
        {
            NameValueCollection values = new NameValueCollection();
            if (data.MailAddress != null)
            {
                values[PARAMETER_MAIL] = data.MailAddress;
            }
            if (data.Name != null)
            {
                values[PARAMETER_NAME] = data.Name;
            }
            if (data.Description != null)
            {
                values[PARAMETER_MESSAGE] = data.Description;
            }
            // The full log is preferred; if reading it failed with an IOException, the exception's
            // ToString text is sent instead.
            values[PARAMETER_LOG] = LoadLogFile() ?? exception.ToString();
            values[PARAMETER_FILENAME] = Path.GetFileName(Logger.File);

            using (WebClient client = new WebClient())
            {
                try
                {
                    // UploadValues sends the values as a form-encoded POST; only a WebException
                    // leads to the failure callback.
                    client.UploadValues(URL, values);
                }
                catch (WebException exception)
                {
                    Logger.Error("Failed sending error report");
                    Logger.Error(exception);
                    SafeInvoke(failedAction);
                    return;
                }
            }

            Logger.Info("Error report successfully sent");
            SafeInvoke(successfulAction);
        }

        private string LoadLogFile()
        {
            try
            {
                // FileShare.ReadWrite allows the log to be opened while the logger may still hold
                // it open for writing.
                using (FileStream fileStream = new FileStream(
                    Logger.File,
                    FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite
                ))
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (IOException exception)
            {
                Logger.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Marshals the callback onto the window thread. alive is tested before marshalling and
        /// again inside, because the page can be disposed in between; any exception from the
        /// callback is logged rather than thrown.
        /// </summary>
        private void SafeInvoke(Action<UserData> action)
        {
            if (!alive)
            {
                return;
            }
            window.Invoke(() =>
            {
                if (!alive)
                {
                    return;
                }
                try
                {
                    action(data);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            });
        }
    }

    internal sealed class InfoPage : IPage
    {
        private readonly Language language;
        private readonly Exception exception;
        private readonly Action action;

        private readonly IWindow window;
        private readonly IPanel panel;
        private readonly ILabel titleLabel;
        private readonly IImage errorImage;
        private readonly IMultilineLabel messageLabel;
        private readonly ILabel detailsLabel;
        private readonly IMultilineLabel exceptionLabel;
        private readonly IMultilineLabel versionLabel;
        private readonly IButton reportButton;
        private readonly IButton closeButton;

        /// <summary>
        /// Written on the window thread and read wherever UpdateReceived is called from, hence
        /// volatile.
        /// </summary>
        private volatile bool alive;

        internal InfoPage(IToolkit toolkit, IWindow window, Language language, Exception exception, Action action)
        {
            this.language = language;
            this.exception = exception;
            this.action = action;

            this.window = window;
            alive = true;
            panel = window.CreatePanel();
            panel.BackgroundColor = Colors.Background;
            titleLabel = panel.CreateLabel();
            titleLabel.Text = language["UnexpectedError"];
            titleLabel.Bold = true;
            titleLabel.FontSize = Sizes.TitleSize;
            System.Drawing.Bitmap errorIcon = toolkit.CreateErrorIcon();
            errorImage = panel.CreateImage();
            errorImage.Source = errorIcon;
            errorImage.Width = errorIcon.Width;
            errorImage.Height = errorIcon.Height;
            messageLabel = panel.CreateMultilineLabel();
            messageLabel.Text = language["ErrorInfoText"];
            detailsLabel = panel.CreateLabel();
            detailsLabel.Text = language["ErrorMessage"];
            detailsLabel.Bold = true;
            versionLabel = panel.CreateMultilineLabel();
            // Stays blank unless the version check reports a newer version.
            versionLabel.Text = string.Empty;
            exceptionLabel = panel.CreateMultilineLabel();
            exceptionLabel.Text = exception.Message;
            reportButton = window.CreateButton();
            reportButton.Text = language["Report"];
            reportButton.IsDefault = true;
            reportButton.Clicked += action;
            closeButton = window.CreateButton();
            closeButton.Text = language["Close"];
            closeButton.Clicked += window.Close;

            // The result arrives later through UpdateReceived, possibly after this page has been
            // disposed, which is why that method tests alive.
            Updates.CheckNewestVersion(UpdateReceived);
        }

        public void Layout()
        {
            panel.Left = 0;
            panel.Top = 0;
            panel.Width = window.ClientWidth;
            panel.Height = window.ClientHeight - 12 - reportButton.Height - 12;

            titleLabel.Left = 24;
            titleLabel.Top = 16;

            errorImage.Left = 24;
            errorImage.Top = titleLabel.Bottom + 32;
            // The message sits 16 pixels to the right of the icon and is as wide as the remaining
            // panel minus a 24-pixel margin.
            messageLabel.Left = errorImage.Right + 16;
            messageLabel.Top = titleLabel.Bottom + 32;
            messageLabel.Width = panel.Width - messageLabel.Left - 24;

            detailsLabel.Left = messageLabel.Left;
            detailsLabel.Top = messageLabel.Bottom + 32;
            exceptionLabel.Left = messageLabel.Left;
            exceptionLabel.Top = detailsLabel.Bottom + 8;
            exceptionLabel.Width = panel.Width - exceptionLabel.Left - 24;

            versionLabel.Left = exceptionLabel.Left;
            versionLabel.Top = exceptionLabel.Bottom + 32;
            versionLabel.Width = panel.Width - versionLabel.Left - 24;

            closeButton.Width = Sizes.CommandButtonWidth;
            closeButton.Right = window.ClientWidth - 16;
            closeButton.Bottom = window.ClientHeight - 12;
            reportButton.Width = Sizes.CommandButtonWidth;
            // The report button sits 8 pixels to the left of the close button, on the same
            // baseline.
            reportButton.Right = closeButton.Left - 8;
            reportButton.Bottom = closeButton.Bottom;
        }

        private void UpdateReceived(UpdateUrl update)
        {
            if (!alive)
            {
                return;
            }
            window.Invoke(() =>
            {
                if (!alive)
                {
                    return;
                }
                // The notice is shown only when the running version is older; an equal or newer
                // version leaves the label empty.
                if (new Altatia.Commons.Version(Updates.CurrentVersion) < new Altatia.Commons.Version(update.Version))
                {
                    versionLabel.Text = language.Format("Version", Updates.CurrentVersion, update.Version);
                }
            });
        }

        public void Dispose()
        {
            // Cleared before the controls are disposed, so that a late UpdateReceived does not
            // touch disposed labels.
            alive = false;
            panel.Dispose();
            closeButton.Dispose();
            reportButton.Dispose();
        }
    }

    internal sealed class FormPage : IPage
    {
        private readonly Language language;
        private readonly Exception exception;
        private readonly Action<UserData> action;

        private readonly IWindow window;
        private readonly IPanel panel;
        private readonly ILabel titleLabel;
        private readonly IMultilineLabel messageLabel;
        private readonly ILabel logInfoLabel;
        private readonly ILabel logPathLabel;
        private readonly IButton openLogButton;
        private readonly ILabel mailLabel;
        private readonly ITextBox mailTextBox;
        private readonly ILabel nameLabel;
        private readonly ITextBox nameTextBox;
        private readonly ILabel descriptionLabel;
        private readonly ITextArea descriptionTextArea;
        private readonly IButton submitButton;
        private readonly IButton cancelButton;

        internal FormPage(IWindow window, Language language, Exception exception, Action<UserData> action)
        {
            this.language = language;
            this.exception = exception;
            this.action = action;

            this.window = window;
            panel = window.CreatePanel();
            panel.BackgroundColor = Colors.Background;
            titleLabel = panel.CreateLabel();
            titleLabel.Text = language["ReportError"];
            titleLabel.Bold = true;
            titleLabel.FontSize = Sizes.TitleSize;
            messageLabel = panel.CreateMultilineLabel();
            messageLabel.Text = language["FormInfoText"];
            logInfoLabel = panel.CreateLabel();
            logInfoLabel.Text = language["LogFile"];
            logInfoLabel.Bold = true;
            logPathLabel = panel.CreateLabel();
            logPathLabel.Text = Logger.File;
            openLogButton = panel.CreateButton();
            openLogButton.Text = language["Open"];
            openLogButton.Clicked += OpenLogFile;
            mailLabel = panel.CreateLabel();
            mailLabel.Text = language["UserMailAddress"];
            mailLabel.Bold = true;
            mailTextBox = panel.CreateTextBox();
            nameLabel = panel.CreateLabel();
            nameLabel.Text = language["UserName"];
            nameLabel.Bold = true;
            nameTextBox = panel.CreateTextBox();
            descriptionLabel = panel.CreateLabel();
            descriptionLabel.Text = language["UserDescription"];
            descriptionLabel.Bold = true;
            descriptionTextArea = panel.CreateTextArea();
            submitButton = window.CreateButton();
            submitButton.Text = language["Submit"];
            submitButton.IsDefault = true;
            submitButton.Clicked += PerformSendAction;
            cancelButton = window.CreateButton();
            cancelButton.Text = language["Cancel"];
            cancelButton.Clicked += window.Close;
        }

        public void Layout()
        {
            panel.Left = 0;
            panel.Top = 0;
            panel.Width = window.ClientWidth;
            panel.Height = window.ClientHeight - 12 - submitButton.Height - 12;

            titleLabel.Left = 24;
            titleLabel.Top = 16;

            messageLabel.Left = 24;
            messageLabel.Top = titleLabel.Bottom + 32;
            messageLabel.Width = panel.Width - 48;

            logInfoLabel.Left = messageLabel.Left;
            logInfoLabel.Top = messageLabel.Bottom + 32;
            logPathLabel.Left = messageLabel.Left;
            logPathLabel.Top = logInfoLabel.Bottom + 8;
            // Leaves room on the same row for the open button: a 24-pixel left margin, an 8-pixel
            // gap, the button, and a 24-pixel right margin.
            logPathLabel.MaximumWidth = panel.Width - 24 - 8 - openLogButton.Width - 24;
            openLogButton.Right = panel.Width - 24;
            // Centres the button vertically on the path label, shifted down by one pixel. Example:
            // button 28 and label 20 give label top - 4 + 1.
            openLogButton.Top = logPathLabel.Top - (openLogButton.Height - logPathLabel.Height) / 2 + 1;

            mailLabel.Left = 24;
            mailLabel.Top = logPathLabel.Bottom + 32;
            mailTextBox.Left = 24;
            mailTextBox.Top = mailLabel.Bottom + 8;
            // Two boxes share the row with an 8-pixel gap. Example: panel width 600 gives
            // (600-48-8)/2 = 272 each, and the name column starts at 600-272-24 = 304.
            mailTextBox.Width = (panel.Width - 48 - 8) / 2;
            nameLabel.Left = panel.Width - mailTextBox.Width - 24;
            nameLabel.Top = logPathLabel.Bottom + 32;
            nameTextBox.Left = nameLabel.Left;
            nameTextBox.Top = nameLabel.Bottom + 8;
            nameTextBox.Width = mailTextBox.Width;

            descriptionLabel.Left = 24;
            descriptionLabel.Top = mailTextBox.Bottom + 32;
            descriptionTextArea.Left = 24;
            descriptionTextArea.Top = descriptionLabel.Bottom + 8;
            descriptionTextArea.Width = panel.Width - 48;
            // The text area takes the remaining panel height, down to 16 pixels above the panel's
            // bottom edge.
            descriptionTextArea.Height = panel.Height - descriptionTextArea.Top - 16;

            cancelButton.Width = Sizes.CommandButtonWidth;
            cancelButton.Right = window.ClientWidth - 16;
            cancelButton.Bottom = window.ClientHeight - 12;
            submitButton.Width = Sizes.CommandButtonWidth;
            submitButton.Right = cancelButton.Left - 8;
            submitButton.Bottom = cancelButton.Bottom;
        }

        public void Dispose()
        {
            panel.Dispose();
            cancelButton.Dispose();
            submitButton.Dispose();
        }

        private static bool IsValidMailAddress(string address)
        {
            try
            {
                return new MailAddress(address).Address == address;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Trims the text and maps empty or whitespace-only text to null, so blank fields are left
        /// out of the report.
        /// </summary>
        private static string Reduce(string value)
        {
            value = value.Trim();
            return value.Length == 0 ? null : value;
        }

        private void OpenLogFile()
        {
            // Opens the log with the program associated with its file type; the returned process
            // handle, if there is one, is disposed at once.
            Process.Start(Logger.File)?.Dispose();
        }

        /// <summary>
        /// An empty mail box is allowed; only a non-empty, malformed address stops the send, shows
        /// an error and returns focus to the box.
        /// </summary>
        private void PerformSendAction()
        {
            string mailAddress = Reduce(mailTextBox.Text);
            if (mailAddress != null && !IsValidMailAddress(mailAddress))
            {
                window.ShowError(language["Error"], language.Format("InvalidMailAddress", mailAddress));
                mailTextBox.Focus(true);
                return;
            }
            action(CollectData());
        }

        private UserData CollectData()
        {
            // Reads all three boxes again, applying the same trimming as the validation above.
            return new UserData(Reduce(mailTextBox.Text), Reduce(nameTextBox.Text), Reduce(descriptionTextArea.Text));
        }
    }

    public sealed class ExceptionHandler : IExceptionHandler
    {
        private readonly IToolkit toolkit;
        private readonly IWindow mainWindow;

        public ExceptionHandler(IToolkit toolkit, IWindow window)
        {
            this.toolkit = toolkit;
            this.mainWindow = window;
        }

        public void Report(Exception exception)
        {
            // Logged first, so the exception is recorded even if building the dialog fails.
            Logger.Error(exception);
            if (mainWindow != null)
            {
                // When a main window exists, the dialog is created on that window's thread and is
                // given the window; otherwise it is created on the calling thread with null.
                mainWindow.Invoke(() =>
                {
                    new ErrorDialog(this.toolkit, this.mainWindow, exception);
                });
            }
            else
            {
                new ErrorDialog(this.toolkit, null, exception);
            }
        }
    }
}
