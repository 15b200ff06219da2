using System.Windows;
using System.Windows.Controls;

namespace Altatia.GUI {
    /// <summary>
    /// Represents a multiline text input control.
    /// </summary>
    internal sealed class TextArea : AbstractText, ITextArea {

        internal TextArea (CustomDrawableCanvas parent) : base(parent) {
            // A word longer than the line overflows instead of being broken.
            Element.TextWrapping = TextWrapping.WrapWithOverflow;
            Element.AcceptsReturn = true;
        }
    }
}
