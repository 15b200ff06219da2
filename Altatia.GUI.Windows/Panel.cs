namespace Altatia.GUI
{
    internal sealed class Panel : AbstractPanel, IPanel, IContainerControl, IContainer, IControl
    {
        internal Panel(CustomDrawableCanvas parent) : base(parent)
        {
        }
    }
}
