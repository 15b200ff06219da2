/*
 * Describes a dragged item with a read-only ID and settable data, file list and hint.
 */
using System.Collections.Generic;


namespace Altatia.GUI.DragAndDrop
{
	public interface IDragObject
	{

		long ID { get; }


		object Data { get; set; }

		IList<string> Files { get; set; }


		string Hint { get; set; }

	}
}
