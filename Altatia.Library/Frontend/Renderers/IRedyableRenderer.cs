using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers
{
    internal interface IRedyableRenderer : IRenderer
    {
        IRedyableRenderer Redye(uint color);
    }
}
