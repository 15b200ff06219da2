/*
 * Button control with a Clicked event, a default flag, settable width and text, and a read-only
 * height.
 */
using System;


namespace Altatia.GUI
{
	public interface IButton : IControl
	{

		event Action Clicked;

		bool IsDefault { get; set; }

		int Width { get; set; }

		int Height { get; }

		string Text { get; set; }

	}
}
