/*
 * Single-method contract that takes an IDrawing to render and returns nothing.
 */
namespace Altatia.GUI.Graphics
{
	public interface IRenderer
	{

		void Render(IDrawing drawing);

	}
}
