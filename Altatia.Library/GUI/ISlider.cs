/*
 * Integer slider with a settable Minimum, Maximum and Value and three uint colors; ValueChanged
 * passes the value as an int.
 */
using System;


namespace Altatia.GUI
{
	public interface ISlider : IControl
	{

		event Action<int> ValueChanged;

		int Width { get; set; }

		int Height { get; }

		int Minimum { get; set; }

		int Maximum { get; set; }

		int Value { get; set; }

		uint ForegroundColor { get; set; }

		uint HighlightColor { get; set; }

		uint BackgroundColor { get; set; }

	}
}
