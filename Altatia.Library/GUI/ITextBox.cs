/*
 * Text field sharing ITextArea's focus, text, writability and color members. Unlike ITextArea, its
 * Height is read-only, and it adds a KeyPressed event and a settable list of suggestion strings.
 */
using System;
using System.Collections.Generic;


namespace Altatia.GUI
{
	public interface ITextBox : IControl
	{

		event Action FocusGained;

		event Action FocusLost;


		event Action<Key> KeyPressed;


		event Action TextChanged;


		bool IsWritable { get; set; }

		int Width { get; set; }

		int Height { get; }

		int FontSize { get; set; }

		uint TextColor { get; set; }

		string Text { get; set; }


		IList<string> Suggestions { get; set; }


		void Focus(bool selectAll);

	}
}
