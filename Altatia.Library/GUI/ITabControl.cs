/*
 * Tab control whose Tabs list is exposed through a read-only property; AddTab takes a title and
 * returns an ITabPanel, and CurrentTab is settable.
 */
using System.Collections.Generic;


namespace Altatia.GUI
{
	public interface ITabControl : IControl
	{

		int Width { get; set; }

		int Height { get; set; }


		IList<ITabPanel> Tabs { get; }

		ITabPanel CurrentTab { get; set; }


		ITabPanel AddTab(string title);

	}
}
