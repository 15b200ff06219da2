/*
 * Context menu built from text-and-action items, an overload with a default flag, separators and
 * named submenus, with Open and a Closed event.
 */
using System;


namespace Altatia.GUI
{
	public interface IContextMenu
	{

		event Action Closed;


		void AddItem(string text, Action action);

		void AddItem(string text, Action action, bool isDefault);


		void AddSeparator();

		IContextSubMenu CreateSubMenu(string text);

		void Open();

	}
}
