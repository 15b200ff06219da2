/*
 * Shared base for the control interfaces, giving visibility, four edge positions and Dispose.
 */
namespace Altatia.GUI
{
	public interface IControl
	{

		bool IsVisible { get; set; }


		int Left { get; set; }

		int Top { get; set; }


		int Right { get; set; }

		int Bottom { get; set; }


		void Dispose();

	}
}
