/*
 * Combo box typed by T that raises Changed, with settable width, font size, item map and Value.
 */
using System;
using System.Collections.Generic;


namespace Altatia.GUI
{
	public interface IComboBox<T> : IControl
	{

		event Action Changed;

		int Width { get; set; }

		int Height { get; }

		int FontSize { get; set; }


		/// <summary>
		/// Because Items is a dictionary keyed by T, each value can appear only once, with one
		/// string each.
		/// </summary>
		IDictionary<T, string> Items { get; set; }

		T Value { get; set; }

		void Focus();

	}
}
