/*
 * Preview button with a Clicked event, an enabled flag, text and an untyped image source.
 */
using System;


namespace Altatia.GUI
{
	public interface IPreviewButton
	{

		event Action Clicked;


		bool IsEnabled { get; set; }


		string Text { get; set; }

		object ImageSource { get; set; }

	}
}
