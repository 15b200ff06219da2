/*
 * Image control with an untyped object Source and a settable width and height.
 */
namespace Altatia.GUI
{
	public interface IImage : IControl
	{

		object Source { get; set; }


		int Width { get; set; }

		int Height { get; set; }

	}
}
