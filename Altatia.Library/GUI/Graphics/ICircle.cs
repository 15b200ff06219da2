/*
 * The circle that IDrawing.CreateCircle returns; its one member, Intersection, takes a radius.
 */
namespace Altatia.GUI.Graphics
{
	public interface ICircle
	{

		void Intersection(double radius);

	}
}
