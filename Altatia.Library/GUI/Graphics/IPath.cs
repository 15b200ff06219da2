/*
 * Path builder whose Add overloads take a point with zero, one or two control points; each Add
 * returns an IPath, so calls can be chained.
 */
namespace Altatia.GUI.Graphics
{
	public interface IPath
	{

		IPath Intersection();


		IPath Add(double x, double y);

		IPath Add(double controlX, double controlY, double x, double y);

		IPath Add(double startControlX, double startControlY, double endControlX, double endControlY,
			double x, double y);

	}
}
