using Altatia.GUI.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPF = System.Windows.Controls;

namespace Altatia.GUI {
    
    /// <summary>
    /// Represents a tab control.
    /// </summary>
    internal sealed class TabControl : Control<WPF.TabControl>, ITabControl {

        /// <summary>
        /// Represents a pannel of a tab.
        ///
        /// A tab panel is used to simplify the creation of controls inside this tab.
        /// </summary>
        private sealed class TabPanel : ITabPanel {

            private readonly WPF.TabControl tabControl;
            private readonly WPF.TabItem item;
            private readonly IList<TabPanel> panels;

            private readonly SizeChangedEventHandlerAdapter sizeChanged;
            private readonly TabOpenedEventHandlerAdapter tabOpened;
            private readonly TabHiddenEventHandlerAdapter tabHidden;

            internal TabPanel (System.Windows.Window window, WPF.TabControl tabControl, IList<TabPanel> panels, string title) {
                this.tabControl = tabControl;
                this.panels = panels;

                this.item = new WPF.TabItem();
                this.item.Header = title;
                this.item.Content = new CustomDrawableCanvas(window);
                // The item and the panel are appended together. CurrentTab relies on both lists
                // sharing indexes, so they must never be added or removed separately.
                tabControl.Items.Add(this.item);
                panels.Add(this);

                // The content canvas must already be set, since Canvas casts item.Content.
                this.sizeChanged = new SizeChangedEventHandlerAdapter(this.Canvas);
                this.tabOpened = new TabOpenedEventHandlerAdapter(tabControl, this.item);
                this.tabHidden = new TabHiddenEventHandlerAdapter(tabControl, this.item);
            }


            /// <summary>
            /// Triggered whenever the size of the panel changes.
            /// </summary>
            public event Action SizeChanged {
                add {
                    this.sizeChanged.Register(value);
                }
                remove {
                    this.sizeChanged.Unregister(value);
                }
            }

            /// <summary>
            /// Triggered whenever the tab is opened.
            /// </summary>
            public event Action Opened {
                add {
                    this.tabOpened.Register(value);
                }
                remove {
                    this.tabOpened.Unregister(value);
                }
            }

            /// <summary>
            /// Triggered whenever the tab is hidden.
            /// </summary>
            public event Action Hidden {
                add {
                    this.tabHidden.Register(value);
                }
                remove {
                    this.tabHidden.Unregister(value);
                }
            }


            private CustomDrawableCanvas Canvas {
                get {
                    return (CustomDrawableCanvas)this.item.Content;
                }
            }

            /// <summary>
            /// Gets or sets the title of the panel.
            /// </summary>
            public string Title {
                get {
                    // Returns null when the header has been set to something other than a string.
                    return this.item.Header as string;
                }
                set {
                    this.item.Header = value;
                }
            }


            /// <summary>
            /// Gets the width.
            ///
            /// Setting the width is not supported.
            /// </summary>
            public int Width {
                get {
                    // ActualWidth stays zero until the canvas has been laid out, so this reads 0
                    // before the tab has been shown.
                    return Toolkit.ToInt(this.Canvas.ActualWidth);
                }
            }

            /// <summary>
            /// Gets the height.
            ///
            /// Setting the height is not supported.
            /// </summary>
            public int Height {
                get {
                    return Toolkit.ToInt(this.Canvas.ActualHeight);
                }
            }


            /// <summary>
            /// Shows this tab panel.
            /// </summary>
            public void Show () {
                this.tabControl.SelectedItem = this.item;
            }

            /// <summary>
            /// Unregisters the tab panel from the window.
            /// </summary>
            public void Dispose () {
                // Removes the item and the panel together so the two lists keep matching indexes.
                this.tabControl.Items.Remove(this.item);
                this.panels.Remove(this);
            }

            //---------- CREATORS ----------
            public IButton CreateButton () {
                return new Button(this.Canvas);
            }

            public ICheckBox CreateCheckBox () {
                return new CheckBox(this.Canvas);
            }

            public IComboBox<T> CreateComboBox<T> () {
                return new ComboBox<T>(this.Canvas);
            }

            public IContextMenu CreateContextMenu () {
                return new ContextMenu(this.Canvas);
            }

            public IImage CreateImage () {
                return new Image(this.Canvas);
            }

            public ILabel CreateLabel () {
                return new SinglelineLabel(this.Canvas);
            }

            public ILoadingRing CreateLoadingRing () {
                return new LoadingRing(this.Canvas);
            }

            public IMultilineLabel CreateMultilineLabel () {
                return new MultilineLabel(this.Canvas);
            }

            public IPanel CreatePanel () {
                return new Panel(this.Canvas);
            }

            public IPopup CreatePopup () {
                return new Popup(this.Canvas);
            }

            public IProgressBar CreateProgressBar () {
                return new ProgressBar(this.Canvas);
            }

            public IScrollPanel CreateScrollPanel () {
                return new ScrollPanel(this.Canvas);
            }

            public ISearchBox CreateSearchBox () {
                return new SearchBox(this.Canvas);
            }

            public ISlider CreateSlider () {
                return new Slider(this.Canvas);
            }

            public ITabControl CreateTabControl () {
                // Nested tab controls are hosted on this tab's canvas.
                return new TabControl(this.Canvas);
            }

            public ITextArea CreateTextArea () {
                return new TextArea(this.Canvas);
            }

            public ITextBox CreateTextBox () {
                return new TextBox(this.Canvas);
            }
        }


        private readonly IList<TabPanel> panels;

        internal TabControl (CustomDrawableCanvas parent) : base(parent, new WPF.TabControl()) {
            this.panels = new List<TabPanel>();
        }


        /// <summary>
        /// Gets or sets the width.
        ///
        /// If set, the previously defined width is overwritten.
        /// </summary>
        public override int Width {
            get {
                // Element.Width is NaN until a width is set, and ToInt turns that into 0.
                return Toolkit.ToInt(Element.Width);
            }
            set {
                Element.Width = value;
                // Forces a synchronous layout pass, so size reads made right after the set see the
                // new size.
                Element.UpdateLayout();
            }
        }

        /// <summary>
        /// Gets or sets the height.
        ///
        /// If set, the previously defined height is overwritten.
        /// </summary>
        public override int Height {
            get {
                return Toolkit.ToInt(Element.Height);
            }
            set {
                Element.Height = value;
                Element.UpdateLayout();
            }
        }


        /// <summary>
        /// Gets the tabs.
        /// </summary>
        public IList<ITabPanel> Tabs {
            get {
                // Returns a copy; adding to it or removing from it does not change the tabs.
                return new List<ITabPanel>(this.panels);
            }
        }

        /// <summary>
        /// Gets or sets the current tab.
        /// </summary>
        public ITabPanel CurrentTab {
            get {
                // SelectedIndex is -1 when no tab is selected.
                int index = Element.SelectedIndex;
                if (index < 0 || index > this.panels.Count) {
                    return null;
                }
                else {
                    return this.panels[index];
                }
            }
            set {
                // A panel from another tab control, or another ITabPanel type, gives -1 and leaves
                // the selection unchanged.
                int index = this.panels.IndexOf(value as TabPanel);
                if (index != -1) {
                    Element.SelectedIndex = index;
                }
            }
        }


        /// <summary>
        /// Creates a new tab.
        /// </summary>
        /// <param name="title">The title of the tab.</param>
        public ITabPanel AddTab (string title) {
            // The panel adds itself to the WPF control and to the list in its constructor.
            return new TabPanel(this.Parent.Window, Element, this.panels, title);
        }
    }
}
