/*
 * Concrete panel whose drawing and layout all come from AbstractPanel.
 */
namespace Altatia.GUI
{
    internal sealed class Panel : AbstractPanel, IPanel
    {
        internal Panel(CustomDrawableCanvas parent) : base(parent)
        {
        }
    }
}
