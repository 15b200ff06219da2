/*
 * Presents a WPF window through IWindow and IContainer. All controls it creates attach to one
 * custom canvas that fills the client area. Sizes, colors and progress are translated between the
 * window's doubles and brushes and this interface's ints and packed rgba values. Closing, Closed
 * and SizeChanged subscriptions go through handler adapters, so removing an action detaches the
 * matching handler. Media key actions are kept per key; a shell hook is installed only while the
 * window is loaded and at least one action exists, and WndProc runs the actions for incoming app
 * commands. Drag and drop is turned on only while a file or URL subscriber exists. A window
 * without a parent opens modally, and a child window opens modelessly on top of its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using WPFWindow = System.Windows.Window;

using Altatia.Commons.Collections;
using Altatia.GUI.Events;
using Altatia.Logging;

namespace Altatia.GUI
{
    internal sealed class Window : IWindow, IContainer
    {
        /// <summary>
        /// WndProc compares the app command messages' lParam against these four values.
        /// </summary>
        private const long AppCommandMediaNextTrack = 0xB0000;
        private const long AppCommandMediaPreviousTrack = 0xC0000;
        private const long AppCommandMediaStop = 0xD0000;
        private const long AppCommandMediaPlayPause = 0xE0000;
        /// <summary>
        /// The wParam value that marks a shell hook message as an app command. WndProc ignores
        /// every other wParam.
        /// </summary>
        private const long HShellAppCommand = 12;

        private readonly WPFWindow window;
        private readonly CustomDrawableCanvas client;
        /// <summary>
        /// One key can hold several actions. The total Count decides when the shell hook is
        /// installed or removed.
        /// </summary>
        private readonly IMultiValueDictionary<MediaKey, Action> mediaActions;

        /// <summary>
        /// Each adapter remembers the handler it built for an action, so the matching event remove
        /// accessor detaches exactly that handler.
        /// </summary>
        private readonly SizeChangedEventHandlerAdapter sizeChanged;
        private readonly WindowClosedEventHandlerAdapter closed;
        private readonly WindowClosingEventHandlerAdapter closing;

        /// <summary>
        /// Holds the preview while it exists. Preview is given a callback that clears this field,
        /// so the next GetOrCreatePreview builds a new one.
        /// </summary>
        private Preview preview;

        /// <summary>
        /// Null when nobody is subscribed. Their nullness decides AllowDrop and whether drag events
        /// react at all.
        /// </summary>
        private Action<string[]> droppedFiles;
        private Action<Uri> droppedUrl;

        internal Window(Window parent)
        {
            window = new WPFWindow();
            window.Background = SystemColors.ControlBrush;
            // Created up front so the Progress setter has a TaskbarItemInfo to write to.
            window.TaskbarItemInfo = new TaskbarItemInfo();

            // A null parent makes this the main window, which has no owner and is therefore opened
            // modally by Open. A child gets an owner and stays on top.
            if (parent == null)
            {
                window.SizeChanged += (sender, e) => Logger.Info("Main window resized from {}x{} to {}x{}", e.PreviousSize.Width, e.PreviousSize.Height, e.NewSize.Width, e.NewSize.Height);
                window.StateChanged += (sender, e) => Logger.Info("Main window is " + window.WindowState.ToString().ToLowerInvariant());
                window.Closing += (sender, e) => Logger.Info("Close main window");
            }
            else
            {
                window.Owner = parent.window;
                window.Topmost = true;
                window.SizeChanged += (sender, e) => Logger.Info("Child window resized from {}x{} to {}x{}", e.PreviousSize.Width, e.PreviousSize.Height, e.NewSize.Width, e.NewSize.Height);
                window.StateChanged += (sender, e) => Logger.Info("Child window is " + window.WindowState.ToString().ToLowerInvariant());
                window.Closing += (sender, e) => Logger.Info("Close child window");
            }

            // Installs the media key hook for actions that were registered before the window
            // finished loading.
            window.Loaded += Loaded;

            window.DragEnter += DragEnter;
            window.DragOver += DragOver;
            window.DragLeave += DragLeave;
            window.Drop += Drop;

            client = new CustomDrawableCanvas(window);
            // The canvas fills the window and would hide the window's background, so it copies the
            // same brush.
            client.Background = window.Background;
            window.Content = client;

            mediaActions = new HashMultiValueDictionary<MediaKey, Action>();
            // Bound to the client canvas, not the window, so SizeChanged reports client area
            // changes.
            sizeChanged = new SizeChangedEventHandlerAdapter(client);
            closed = new WindowClosedEventHandlerAdapter(window);
            closing = new WindowClosingEventHandlerAdapter(window);
        }

        public event Action SizeChanged
        {
            add
            {
                sizeChanged.Register(value);
            }
            remove
            {
                sizeChanged.Unregister(value);
            }
        }

        /// <summary>
        /// These fire only for drags that carry a format some subscriber can accept.
        /// </summary>
        public event Action DragEntered;
        public event Action DragLeft;
        public event Action<string[]> DroppedFiles
        {
            add
            {
                droppedFiles += value;
                // Any subscriber turns dropping on, but removing one turns it off only once both
                // the file and URL subscriptions are empty.
                window.AllowDrop = true;
            }
            remove
            {
                droppedFiles -= value;
                if (droppedFiles == null && droppedUrl == null)
                {
                    window.AllowDrop = false;
                }
            }
        }

        public event Action<Uri> DroppedUrl
        {
            add
            {
                droppedUrl += value;
                window.AllowDrop = true;
            }
            remove
            {
                droppedUrl -= value;
                if (droppedFiles == null && droppedUrl == null)
                {
                    window.AllowDrop = false;
                }
            }
        }

        public event Action Closing
        {
            add
            {
                closing.Register(value);
            }
            remove
            {
                closing.Unregister(value);
            }
        }

        public event Action Closed
        {
            add
            {
                closed.Register(value);
            }
            remove
            {
                closed.Unregister(value);
            }
        }

        public string Title
        {
            get
            {
                return window.Title;
            }
            set
            {
                window.Title = value;
            }
        }

        public int MinimumWidth
        {
            get
            {
                return Toolkit.ToInt(window.MinWidth);
            }
            set
            {
                window.MinWidth = value;
            }
        }

        public int MinimumHeight
        {
            get
            {
                return Toolkit.ToInt(window.MinHeight);
            }
            set
            {
                window.MinHeight = value;
            }
        }

        public int Width
        {
            get
            {
                return Toolkit.ToInt(window.Width);
            }
            set
            {
                window.Width = value;
            }
        }

        public int Height
        {
            get
            {
                return Toolkit.ToInt(window.Height);
            }
            set
            {
                window.Height = value;
            }
        }

        /// <summary>
        /// ActualWidth stays zero until WPF has laid out the canvas, so this reads 0 before the
        /// window is shown.
        /// </summary>
        public int ClientWidth
        {
            get
            {
                return Toolkit.ToInt(client.ActualWidth);
            }
        }

        public int ClientHeight
        {
            get
            {
                return Toolkit.ToInt(client.ActualHeight);
            }
        }

        public int FontSize
        {
            get
            {
                return Toolkit.ToInt(window.FontSize);
            }
            set
            {
                window.FontSize = value;
            }
        }

        public uint ForegroundColor
        {
            get
            {
                // A brush that is not a SolidColorBrush reaches ToRGBA as null.
                return Toolkit.ToRGBA(window.Foreground as SolidColorBrush);
            }
            set
            {
                window.Foreground = ResourceManager.GetBrush(value);
            }
        }

        public uint BackgroundColor
        {
            get
            {
                return Toolkit.ToRGBA(window.Background as SolidColorBrush);
            }
            set
            {
                window.Background = ResourceManager.GetBrush(value);
                // Kept in step with the window so the canvas shows the same color.
                client.Background = window.Background;
            }
        }

        public double Progress
        {
            get
            {
                if (window.TaskbarItemInfo == null)
                {
                    return 0;
                }
                else
                {
                    return window.TaskbarItemInfo.ProgressValue;
                }
            }
            set
            {
                // Zero hides the taskbar indicator, and any other value shows normal progress. For
                // example, 0.5 shows half, since WPF expects a value from 0 to 1.
                window.TaskbarItemInfo.ProgressState = value == 0 ? TaskbarItemProgressState.None : TaskbarItemProgressState.Normal;
                window.TaskbarItemInfo.ProgressValue = value;
            }
        }

        public bool AlwaysOnTop
        {
            get
            {
                return window.Topmost;
            }
            set
            {
                window.Topmost = value;
            }
        }

        public bool IsResizable
        {
            get
            {
                // A window whose mode is CanMinimize reads as not resizable. The setter only ever
                // writes CanResize or NoResize.
                return window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip;
            }
            set
            {
                window.ResizeMode = value ? ResizeMode.CanResize : ResizeMode.NoResize;
            }
        }

        public bool IsOpen
        {
            get
            {
                return window.IsVisible;
            }
        }

        internal WPFWindow WPF
        {
            get { return window; }
        }

        public void RegisterMediaAction(MediaKey key, Action action)
        {
            // The hook is installed only on the transition from no actions to some. Before the
            // window has loaded, the Loaded handler installs it instead.
            var wasEmpty = mediaActions.Count == 0;
            mediaActions.Insert(key, action);
            if (wasEmpty && mediaActions.Count > 0)
            {
                if (window.IsLoaded)
                {
                    Toolkit.RegisterMediaKeys(window, WndProc);
                }
            }
        }

        public void UnregisterMediaAction(Action action)
        {
            var hadActions = mediaActions.Count > 0;
            // Removal goes by the action rather than by a key. The hook is removed only when the
            // last action is gone.
            mediaActions.Remove(action);
            if (hadActions && mediaActions.Count == 0)
            {
                if (window.IsLoaded)
                {
                    Toolkit.UnregisterMediaKeys(window, WndProc);
                }
            }
        }

        public void ShowError(string title, string message)
        {
            MessageBox.Show(window, message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowWarning(string title, string message)
        {
            MessageBox.Show(window, message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowInformation(string title, string message)
        {
            MessageBox.Show(window, message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public bool ShowConfirmation(string title, string message)
        {
            return MessageBox.Show(window, message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public string SelectFolder(string message)
        {
            // This uses the Windows Forms folder dialog with the new folder button hidden.
            // Cancelling returns null.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            if (message != null)
            {
                dialog.Description = message;
            }
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }
            return dialog.SelectedPath;
        }

        public string SelectFile(string message, string directory, int filterIndex, params Filter[] filters)
        {
            var dialog = new OpenFileDialog();
            dialog.CheckFileExists = true;
            if (message != null)
            {
                dialog.Title = message;
            }
            if (directory != null)
            {
                dialog.InitialDirectory = directory;
            }
            if (filters != null && filters.Length > 0)
            {
                // Builds the dialog's name|patterns filter string. A filter named Images with
                // patterns *.png and *.jpg becomes "Images (*.png;*.jpg)|*.png;*.jpg", and several
                // filters are joined with '|'.
                StringBuilder builder = new StringBuilder();
                foreach (var filter in filters)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append('|');
                    }
                    var patterns = new StringBuilder();
                    foreach (var pattern in filter.Patterns)
                    {
                        if (patterns.Length > 0)
                        {
                            patterns.Append(';');
                        }
                        patterns.Append(pattern);
                    }
                    builder.Append(filter.Name).Append(" (").Append(patterns).Append(")|").Append(patterns);
                }
                dialog.Filter = builder.ToString();
                // filterIndex is zero-based, while the dialog counts filters from 1. It is applied
                // only when filters are given.
                dialog.FilterIndex = filterIndex + 1;
            }
            // ShowDialog returns a nullable bool, so both cancel (false) and null give null here.
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            return dialog.FileName;
        }

        public IButton CreateButton()
        {
            // Every control factory passes the client canvas, so created controls live in this
            // window's client area.
            return new Button(client);
        }

        public ICheckBox CreateCheckBox()
        {
            return new CheckBox(client);
        }

        public IComboBox<T> CreateComboBox<T>()
        {
            return new ComboBox<T>(client);
        }

        public IContextMenu CreateContextMenu()
        {
            return new ContextMenu(client);
        }

        public IImage CreateImage()
        {
            return new Image(client);
        }

        public ILabel CreateLabel()
        {
            return new SinglelineLabel(client);
        }

        public ILoadingRing CreateLoadingRing()
        {
            return new LoadingRing(client);
        }

        public IMultilineLabel CreateMultilineLabel()
        {
            return new MultilineLabel(client);
        }

        public IPanel CreatePanel()
        {
            // A TitlePanel is used only for the canvas's first child, and only on Windows 8 or
            // later with composition enabled. Every other panel is a plain Panel.
            if (client.Children.Count == 0 && Toolkit.IsAtLeastWindows8 && Toolkit.IsCompositionEnabled)
            {
                return new TitlePanel(client);
            }
            else
            {
                return new Panel(client);
            }
        }

        public IPopup CreatePopup()
        {
            return new Popup(client);
        }

        public IProgressBar CreateProgressBar()
        {
            return new ProgressBar(client);
        }

        public IScrollPanel CreateScrollPanel()
        {
            return new ScrollPanel(client);
        }

        public ISearchBox CreateSearchBox()
        {
            return new SearchBox(client);
        }

        public ISlider CreateSlider()
        {
            return new Slider(client);
        }

        public ITabControl CreateTabControl()
        {
            return new TabControl(client);
        }

        public ITextArea CreateTextArea()
        {
            return new TextArea(client);
        }

        public ITextBox CreateTextBox()
        {
            return new TextBox(client);
        }

        public IWindow CreateWindow()
        {
            // The new window is owned by this one, so it opens modeless and topmost.
            return new Window(this);
        }

        public IPreview GetOrCreatePreview()
        {
            if (preview == null)
            {
                preview = new Preview(window, () => preview = null);
            }
            return preview;
        }

        public void Invoke(Action action)
        {
            // Queues the action on the window's dispatcher at Background priority and returns
            // without waiting for it to run.
            window.Dispatcher.InvokeAsync(action, DispatcherPriority.Background);
        }

        public void Open()
        {
            if (window.Owner == null)
            {
                // Blocks until the window is closed. Child windows, which always have an owner,
                // use the non-blocking Show instead.
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }

        public void Close()
        {
            window.Close();
        }

        private void Loaded(object sender, RoutedEventArgs e)
        {
            // Covers actions registered before load, when RegisterMediaAction skipped the hook
            // because the window was not yet loaded.
            if (mediaActions.Count > 0)
            {
                Toolkit.RegisterMediaKeys(window, WndProc);
            }
        }

        private void DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // HTML counts only if a URL subscriber exists, and file lists count only if a file
            // subscriber exists.
            if ((droppedUrl != null && e.Data.GetDataPresent(DataFormats.Html)) || (droppedFiles != null && e.Data.GetDataPresent(DataFormats.FileDrop)))
            {
                Toolkit.FireEvent(DragEntered);
            }
        }

        private void DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Any drag without an accepted format shows the no-drop cursor. The event is marked
            // handled either way.
            if (!(droppedUrl != null && e.Data.GetDataPresent(DataFormats.Html)) && !(droppedFiles != null && e.Data.GetDataPresent(DataFormats.FileDrop)))
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            if ((droppedUrl != null && e.Data.GetDataPresent(DataFormats.Html)) || (droppedFiles != null && e.Data.GetDataPresent(DataFormats.FileDrop)))
            {
                Toolkit.FireEvent(DragLeft);
            }
        }

        private void Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (droppedUrl != null && e.Data.GetDataPresent(DataFormats.Html))
            {
                var html = (string)e.Data.GetData(DataFormats.Html);
                if (html != null)
                {
                    // Captures the double-quoted src of the first img tag. Only values that parse
                    // as absolute URIs are raised.
                    var img = new Regex(@"<img[^>]+src=""([^""""]*)""").Match(html);
                    if (img.Success && Uri.TryCreate(img.Groups[1].Value, UriKind.Absolute, out var imageUrl))
                    {
                        Toolkit.FireEvent(droppedUrl, imageUrl);
                    }
                    // This is checked independently of the image, so HTML holding both an image
                    // and a link raises droppedUrl twice, image first.
                    var tag = new Regex(@"<a[^>]+href=""([^""""]*)""").Match(html);
                    if (tag.Success && Uri.TryCreate(tag.Groups[1].Value, UriKind.Absolute, out var linkUrl))
                    {
                        Toolkit.FireEvent(droppedUrl, linkUrl);
                    }
                }
                // DragLeft is raised after a drop so listeners end their drag state, even when no
                // URL was found.
                Toolkit.FireEvent(DragLeft);
            }
            else if (droppedFiles != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null)
                {
                    Toolkit.FireEvent(droppedFiles, files);
                }
                Toolkit.FireEvent(DragLeft);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every message that is not a shell hook app command returns zero and leaves handled
            // untouched.
            if (msg != Toolkit.WM_SHELLHOOK || (long)wParam != HShellAppCommand)
            {
                return IntPtr.Zero;
            }

            switch ((long)lParam)
            {
                case AppCommandMediaStop:
                    foreach (var action in mediaActions[MediaKey.Stop])
                    {
                        action();
                    }
                    // handled is true only if at least one action exists for the key, so an unused
                    // key lets the message pass on. Commands not listed below leave handled
                    // unchanged.
                    handled = mediaActions.CountValues(MediaKey.Stop) > 0;
                    break;

                case AppCommandMediaPlayPause:
                    foreach (var action in mediaActions[MediaKey.PlayPause])
                    {
                        action();
                    }
                    handled = mediaActions.CountValues(MediaKey.PlayPause) > 0;
                    break;

                case AppCommandMediaNextTrack:
                    foreach (var action in mediaActions[MediaKey.Next])
                    {
                        action();
                    }
                    handled = mediaActions.CountValues(MediaKey.Next) > 0;
                    break;

                case AppCommandMediaPreviousTrack:
                    foreach (var action in mediaActions[MediaKey.Previous])
                    {
                        action();
                    }
                    handled = mediaActions.CountValues(MediaKey.Previous) > 0;
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
