/*
 * Extends the navigation button base with right-click and drop events. The drag-validation and
 * drag-leave handlers stay on the panel only while at least one Dropped subscriber exists, and
 * droppedCount tracks how many there are. While a drag hovers over the button, ValidateDrag marks
 * it as dragged and accepts the drop as a move. DraggedLeft clears that mark again.
 */
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Frontend.Renderers;

namespace Altatia.Frontend.Composites
{
    internal sealed class NavigationButton : AbstractNavigationButton
    {
        private int droppedCount;

        internal NavigationButton(IContainerControl parent, IRedyeableRenderer icon, string text) : base(parent, icon, text)
        {
            droppedCount = 0;
        }

        internal event System.Action RightClicked
        {
            add => Panel.RightClicked += value;
            remove => Panel.RightClicked -= value;
        }

        internal event System.Action<IDropObject> Dropped
        {
            add
            {
                Panel.Dropped += value;

                // Post-increment: the helpers are attached only when the count goes from zero to
                // one, so further subscribers don't attach them a second time.
                if (droppedCount++ == 0)
                {
                    Panel.ValidateDrag += ValidateDrag;
                    Panel.DragLeft += DraggedLeft;
                }
            }
            remove
            {
                Panel.Dropped -= value;

                // Pre-decrement: the helpers are detached only when the last subscriber is
                // removed.
                if (--droppedCount == 0)
                {
                    Panel.ValidateDrag -= ValidateDrag;
                    Panel.DragLeft -= DraggedLeft;

                    // always invoke DraggedLeft when removing the last attached method in order to restore the original
                    // state after a dragging operation has ended:
                    DraggedLeft(null);
                }
            }
        }

        internal override void Layout(int y, int width, int margin)
        {
            base.Layout(y, width, margin);
            // Centers the label on the icon and lifts it one pixel. For example, icon height 16
            // and label height 18 give Image.Top minus 2.
            Label.Top = Image.Top + (Image.Height - Label.Height) / 2 - 1;
            Label.Left = Image.Right + Sizes.InnerGap;
            Label.MaximumWidth = Panel.Width - 2 * Sizes.InnerGap - Sizes.InnerGap;
        }

        private void ValidateDrag(IDropObject obj)
        {
            IsDragged = true;
            obj.Effect = DropEffect.Move;
        }

        private void DraggedLeft(IDropObject obj)
        {
            IsDragged = false;
        }
    }
}
