/*
 * Scrolling container control: ScrollPosition and ContentHeight are settable, ContentWidth and
 * ScrollBarWidth are read-only, and Scrolled is raised.
 */
using System;


namespace Altatia.GUI
{
	public interface IScrollPanel : IContainerControl
	{

		event Action Scrolled;


		int ScrollPosition { get; set; }


		int ContentHeight { get; set; }

		int ContentWidth { get; }


		int ScrollBarWidth { get; }

	}
}
