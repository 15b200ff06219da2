/*
 * Toolkit that reports an available width and height, creates System.Drawing error, warning and
 * info bitmaps, and creates windows.
 */
using System.Drawing;


namespace Altatia.GUI
{

	public interface IToolkit
	{

		int AvailableWidth { get; }

		int AvailableHeight { get; }


		Bitmap CreateErrorIcon();

		Bitmap CreateWarningIcon();

		Bitmap CreateInfoIcon();


		IWindow CreateWindow();

	}

}
