/*
 * Text area with focus and text-change events, an IsWritable flag, a settable size, font size and
 * text color; Focus takes a selectAll flag.
 */
using System;


namespace Altatia.GUI
{
	public interface ITextArea : IControl
	{

		event Action FocusGained;

		event Action FocusLost;

		event Action TextChanged;


		bool IsWritable { get; set; }

		int Width { get; set; }

		int Height { get; set; }

		int FontSize { get; set; }

		uint TextColor { get; set; }

		string Text { get; set; }


		void Focus(bool selectAll);

	}
}
