/*
 * Search field that raises text-change, icon-click and key events, with a settable width, font
 * size, text and untyped icon source and a read-only height.
 */
using System;


namespace Altatia.GUI
{
	public interface ISearchBox : IControl
	{

		event Action TextChanged;

		event Action IconClicked;


		event Action<Key> KeyPressed;


		int Width { get; set; }

		int Height { get; }

		int FontSize { get; set; }


		string Text { get; set; }

		object IconSource { get; set; }


		void Focus();

	}
}
