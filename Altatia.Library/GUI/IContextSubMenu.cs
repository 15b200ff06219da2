/*
 * Submenu from CreateSubMenu that takes only plain items and separators.
 */
using System;


namespace Altatia.GUI
{
	public interface IContextSubMenu
	{

		void AddItem(string text, Action action);

		void AddSeparator();

	}
}
