/*
 * Loading ring control with a settable size, uint color, thickness and TimeSpan duration.
 */
using System;


namespace Altatia.GUI
{
	public interface ILoadingRing : IControl
	{

		int Size { get; set; }

		uint Color { get; set; }

		int Thickness { get; set; }

		TimeSpan Duration { get; set; }

	}
}
