/*
 * Drawing surface with a read-only width and height that creates circles and paths, each given a
 * uint color.
 */
namespace Altatia.GUI.Graphics
{

	public interface IDrawing
	{

		int Width { get; }

		int Height { get; }


		ICircle CreateCircle(double centerX, double centerY, double radius, uint color);

		IPath CreatePath(uint color);

	}

}
