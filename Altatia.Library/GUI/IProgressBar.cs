/*
 * Progress bar control with a settable size, a uint color and a double Progress.
 */
using System;


namespace Altatia.GUI
{
	public interface IProgressBar : IControl
	{

		int Width { get; set; }

		int Height { get; set; }

		uint Color { get; set; }

		double Progress { get; set; }

	}
}
