/*
 * Check box control that raises Changed, has a read-only size and settable font size, text and
 * checked state.
 */
using System;


namespace Altatia.GUI
{
	public interface ICheckBox : IControl
	{

		event Action Changed;

		int Width { get; }

		int Height { get; }

		int FontSize { get; set; }

		string Text { get; set; }

		bool IsChecked { get; set; }

		void Focus();

	}
}
