/*
 * Wraps a WPF element as a container control that exposes toolkit-neutral events, size, modifier
 * state, child-control factories and tooltips, and also holds a context-menu wrapper. Each event
 * is backed by an adapter field that stays null until the first subscription, then is created once
 * and keeps the registered handlers. Click adapters are built on the Canvas that a derived class
 * supplies, the mouse, key and size adapters on Element, and the modifier adapter on the parent's
 * window. Subscribing to any click event also makes the element focusable, so a press moves
 * keyboard focus to it. The context menu is attached to its parent element only by Open and is
 * detached again when the WPF menu closes.
 */
namespace Altatia.GUI {

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Shell;

    using Altatia.Logging;

    using Events;
    using Graphics;

    using Keyboard = System.Windows.Input.Keyboard;
    using ToolTip = System.Windows.Controls.ToolTip;

    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;

    /// <summary>
    /// T is the concrete WPF element being wrapped, while Canvas is where children are placed and
    /// clicks are listened for; the two can differ, as in Popup, where Canvas is the canvas inside
    /// the popup.
    /// </summary>
    internal abstract class AbstractContainerControl<T> : Control<T>
        where T : FrameworkElement {

        /// <summary>
        /// Shared by LeftClicked and DoubleClicked, so whichever is subscribed first creates it and
        /// the other reuses it.
        /// </summary>
        private LeftClickedEventHandlerAdapter leftClicked;
        private RightClickedEventHandlerAdapter rightClicked;

        private MouseEnteredEventHandlerAdapter mouseEntered;
        private MouseMovedEventHandlerAdapter mouseMoved;
        private MouseLeftEventHandlerAdapter mouseLeft;

        private KeyPressedEventHandlerAdapter keyPressed;
        private ModifierChangedEventHandlerAdapter modifierChanged;

        private SizeChangedEventHandlerAdapter sizeChanged;

        internal AbstractContainerControl(CustomDrawableCanvas parent, T element)
            : base(parent, element) {
        }

        /// <summary>
        /// Read every time a click adapter or a child control is created, so a derived class must
        /// be able to return it before any click event is subscribed or any Create method is
        /// called.
        /// </summary>
        protected abstract CustomDrawableCanvas Canvas {
            get;
        }

        // EVENTS:

        public event Action LeftClicked {
            // The adapter is created on the first add; a remove before any add finds null and does
            // nothing.
            add {
                if (leftClicked == null) {
                    leftClicked = new LeftClickedEventHandlerAdapter(Canvas);
                }
                leftClicked.RegisterSingle(value);
                // Makes the element take focus when it is pressed, which the click adapters alone
                // do not do.
                EnsureFocusable();
            }
            remove {
                if (leftClicked != null) {
                    leftClicked.UnregisterSingle(value);
                }
            }
        }

        public event Action DoubleClicked {
            add {
                // Uses the same adapter as LeftClicked but registers the handler in its
                // double-click list.
                if (leftClicked == null) {
                    leftClicked = new LeftClickedEventHandlerAdapter(Canvas);
                }
                leftClicked.RegisterDouble(value);
                EnsureFocusable();
            }
            remove {
                if (leftClicked != null) {
                    leftClicked.UnregisterDouble(value);
                }
            }
        }

        public event Action RightClicked {
            add {
                if (rightClicked == null) {
                    rightClicked = new RightClickedEventHandlerAdapter(Canvas);
                }
                rightClicked.Register(value);
                EnsureFocusable();
            }
            remove {
                if (rightClicked != null) {
                    rightClicked.Unregister(value);
                }
            }
        }

        public event Action MouseEntered {
            add {
                if (mouseEntered == null) {
                    // The mouse adapters are built on Element rather than Canvas, so they follow
                    // the wrapped element itself.
                    mouseEntered = new MouseEnteredEventHandlerAdapter(Element);
                }
                mouseEntered.Register(value);
            }
            remove {
                if (mouseEntered != null) {
                    mouseEntered.Unregister(value);
                }
            }
        }

        public event Action<int, int> MouseMoved {
            add {
                if (mouseMoved == null) {
                    mouseMoved = new MouseMovedEventHandlerAdapter(Element);
                }
                mouseMoved.Register(value);
            }
            remove {
                if (mouseMoved != null) {
                    mouseMoved.Unregister(value);
                }
            }
        }

        public event Action MouseLeft {
            add {
                if (mouseLeft == null) {
                    mouseLeft = new MouseLeftEventHandlerAdapter(Element);
                }
                mouseLeft.Register(value);
            }
            remove {
                if (mouseLeft != null) {
                    mouseLeft.Unregister(value);
                }
            }
        }

        public event Action<Modifier> ModifierChanged {
            add {
                if (modifierChanged == null) {
                    // Built on the parent's window instead of this element, so it is not limited
                    // to this element's own input events.
                    modifierChanged = new ModifierChangedEventHandlerAdapter(Parent.Window);
                }
                modifierChanged.Register(value);
            }
            remove {
                if (modifierChanged != null) {
                    modifierChanged.Unregister(value);
                }
            }
        }

        public event Action<Key> KeyPressed {
            add {
                if (keyPressed == null) {
                    keyPressed = new KeyPressedEventHandlerAdapter(Element);
                }
                keyPressed.Register(value);
            }
            remove {
                if (keyPressed != null) {
                    keyPressed.Unregister(value);
                }
            }
        }

        public event Action SizeChanged {
            add {
                if (sizeChanged == null) {
                    sizeChanged = new SizeChangedEventHandlerAdapter(Element);
                }
                sizeChanged.Register(value);
            }
            remove {
                if (sizeChanged != null) {
                    sizeChanged.Unregister(value);
                }
            }
        }

        // PROPERTIES:

        public override int Width {
            get {
                return Element.Width.ToInt();
            }
            set {
                Element.Width = value;
            }
        }

        public override int Height {
            get {
                return Element.Height.ToInt();
            }
            set {
                Element.Height = value;
            }
        }

        /// <summary>
        /// Shift is checked first, so Shift+Control reports Shift; Alt, Windows or no modifier all
        /// give None.
        /// </summary>
        public Modifier ModifierKey {
            get {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) {
                    return Modifier.Shift;
                }
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) {
                    return Modifier.Control;
                }
                return Modifier.None;
            }
        }

        // GENERAL METHODS:

        public IButton CreateButton() {
            // Every factory creates its child on Canvas, so children appear inside this
            // container's drawing surface and not on the parent's.
            return new Button(Canvas);
        }

        public ICheckBox CreateCheckBox() {
            return new CheckBox(Canvas);
        }

        public IComboBox<TElement> CreateComboBox<TElement>() {
            return new ComboBox<TElement>(Canvas);
        }

        public IContextMenu CreateContextMenu() {
            return new ContextMenu(Canvas);
        }

        public IImage CreateImage() {
            return new Image(Canvas);
        }

        public ILabel CreateLabel() {
            return new SinglelineLabel(Canvas);
        }

        public IMultilineLabel CreateMultilineLabel() {
            return new MultilineLabel(Canvas);
        }

        public ILoadingRing CreateLoadingRing() {
            return new LoadingRing(Canvas);
        }

        public IPanel CreatePanel() {
            return new Panel(Canvas);
        }

        public IPopup CreatePopup() {
            return new Popup(Canvas);
        }

        public IProgressBar CreateProgressBar() {
            return new ProgressBar(Canvas);
        }

        public IScrollPanel CreateScrollPanel() {
            return new ScrollPanel(Canvas);
        }

        public ISearchBox CreateSearchBox() {
            return new SearchBox(Canvas);
        }

        public ISlider CreateSlider() {
            return new Slider(Canvas);
        }

        public ITabControl CreateTabControl() {
            return new TabControl(Canvas);
        }

        public ITextArea CreateTextArea() {
            return new TextArea(Canvas);
        }

        public ITextBox CreateTextBox() {
            return new TextBox(Canvas);
        }

        /// <summary>
        /// With live set and non-null text, it reuses or creates a ToolTip object and opens it at
        /// once when the pointer is over the element. Otherwise it closes any live tooltip and
        /// assigns the text itself as a plain WPF tooltip, or removes the tooltip when the text is
        /// null.
        /// </summary>
        public void SetToolTip(string text, bool live) {
            var tooltip = Element.ToolTip as ToolTip;
            if (live && text != null) {
                if (tooltip == null) {
                    tooltip = new ToolTip();
                    // Relative placement makes the offsets below count from the element's top-left
                    // corner.
                    tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                    tooltip.PlacementTarget = Element;
                    Element.ToolTip = tooltip;
                    // The handler is added once, when the ToolTip object is created;
                    // DestroyToolTip then clears Element.ToolTip, so the next live call creates a
                    // new object and adds it again.
                    MouseLeft += DestroyToolTip; // forced event listener
                }
                tooltip.Content = text;
                if (Element.IsMouseOver) {
                    var point = Mouse.GetPosition(Element);
                    // A pointer at (10, 20) inside the element puts the tooltip at (14, 36), just
                    // below and right of the cursor.
                    tooltip.HorizontalOffset = point.X + 4;
                    tooltip.VerticalOffset = point.Y + 16;
                    tooltip.IsOpen = true;
                }
            } else {
                if (tooltip != null) {
                    tooltip.IsOpen = false;
                    // Must come before Element.ToolTip is replaced, while the ToolTip object that
                    // this handler serves is still known to be present.
                    MouseLeft -= DestroyToolTip;
                }
                Element.ToolTip = text;
            }
        }

        public void Focus() {
            // WPF does not give focus to an element whose Focusable is false, so that is switched
            // on first.
            EnsureFocusable();
            Element.Focus();
        }

        /// <summary>
        /// The body runs only while Focusable is false and sets it to true, so the preview handlers
        /// are not added again on later calls; an element that was already focusable gets no
        /// handlers and keeps its focus visual.
        /// </summary>
        private void EnsureFocusable() {
            if (!Element.Focusable) {
                // Null hides the dashed focus rectangle that WPF would otherwise draw once the
                // element can take focus.
                Element.FocusVisualStyle = null;
                Element.Focusable = true;

                // Preview events tunnel down before the normal bubbling events, so focus moves
                // even when a child handles the press itself.
                Element.PreviewMouseLeftButtonDown += (sender, e) => {
                    Element.Focus();
                };

                Element.PreviewMouseRightButtonDown += (sender, e) => {
                    Element.Focus();
                };
            }
        }

        /// <summary>
        /// Closes the open tooltip and removes it completely, so the element shows no tooltip until
        /// SetToolTip is called again.
        /// </summary>
        private void DestroyToolTip() {
            var tooltip = Element.ToolTip as ToolTip;
            if (tooltip != null) {
                tooltip.IsOpen = false;
            }
            Element.ToolTip = null;
        }
    }

    /// <summary>
    /// Wraps a WPF context menu; the menu is built up front but stays detached from the parent
    /// element until Open, and it detaches itself again whenever it closes.
    /// </summary>
    internal sealed class ContextMenu : IContextMenu {

        private readonly FrameworkElement parent;
        private readonly System.Windows.Controls.ContextMenu menu;

        private readonly ContextMenuClosedEventHandlerAdapter closed;

        internal ContextMenu(FrameworkElement parent) {
            this.parent = parent;

            menu = new System.Windows.Controls.ContextMenu();
            // Clearing the parent's ContextMenu after each close means the menu is shown again
            // only after another Open.
            menu.Closed += (sender, e) => {
                this.parent.ContextMenu = null;
            };

            closed = new ContextMenuClosedEventHandlerAdapter(menu);
        }

        public event Action Closed {
            add {
                closed.Register(value);
            }
            remove {
                closed.Unregister(value);
            }
        }

        public void AddItem(string text, Action action) {
            AddItem(text, action, false);
        }

        public void AddItem(string text, Action action, bool isDefault) {
            var item = new MenuItem();
            // When Toolkit.IsAtLeastWindows8 is false, a leading space is added to the header;
            // sub-menu items get the same treatment.
            item.Header = Toolkit.IsAtLeastWindows8 ? text : " " + text;
            item.Click += (sender, e) => {
                action();
            };
            // Default only makes the item bold; clicking it still runs just its own action.
            if (isDefault) {
                item.FontWeight = System.Windows.FontWeights.Bold;
            }
            menu.Items.Add(item);
        }

        public void AddSeparator() {
            menu.Items.Add(new Separator());
        }

        /// <summary>
        /// The sub-menu's header item has no click action of its own; the adapter adds its items to
        /// that item's Items collection.
        /// </summary>
        public IContextSubMenu CreateSubMenu(string text) {
            var item = new MenuItem();
            item.Header = Toolkit.IsAtLeastWindows8 ? text : " " + text;
            menu.Items.Add(item);
            return new ContextSubMenuAdapter(item.Items);
        }

        public void Open() {
            // Only sets the parent's ContextMenu property; IsOpen is not set here.
            parent.ContextMenu = menu;
        }

        /// <summary>
        /// Offers plain items and separators only, with no bold default item and no further
        /// nesting.
        /// </summary>
        private sealed class ContextSubMenuAdapter : IContextSubMenu {
            private readonly ItemCollection items;

            internal ContextSubMenuAdapter(ItemCollection items) {
                this.items = items;
            }

            public void AddItem(string text, Action action) {
                var item = new MenuItem();
                item.Header = Toolkit.IsAtLeastWindows8 ? text : " " + text;
                item.Click += (sender, e) => {
                    action();
                };
                items.Add(item);
            }

            public void AddSeparator() {
                items.Add(new Separator());
            }
        }
    }
}
