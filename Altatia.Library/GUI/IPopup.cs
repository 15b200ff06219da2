/*
 * Popup container control with a background color and a Closed event.
 */
using System;


namespace Altatia.GUI
{
	public interface IPopup : IContainerControl
	{

		event Action Closed;


		uint BackgroundColor { get; set; }

	}
}
