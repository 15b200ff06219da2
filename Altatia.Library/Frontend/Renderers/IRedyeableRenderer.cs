/*
 * A renderer that can hand out a copy drawn in another colour.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers
{
    internal interface IRedyeableRenderer : IRenderer
    {
        IRedyeableRenderer Redye(uint color);
    }
}
