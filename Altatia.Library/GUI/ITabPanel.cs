/*
 * Tab page that can create controls, with a title, read-only size, size, open and hide events,
 * Show and Dispose.
 */
using System;


namespace Altatia.GUI
{
	public interface ITabPanel : IContainer
	{

		event Action SizeChanged;

		event Action Opened;

		event Action Hidden;


		string Title { get; set; }

		int Width { get; }

		int Height { get; }

		void Show();

		void Dispose();

	}
}
