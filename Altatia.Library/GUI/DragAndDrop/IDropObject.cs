/*
 * Declares three drop effects and a drop record in which only Effect is settable; its ID, data and
 * integer mouse coordinates are read-only.
 */
namespace Altatia.GUI.DragAndDrop
{

	public enum DropEffect
	{
		None,
		Move,
		Copy
	}

	public interface IDropObject
	{

		long ID { get; }


		DropEffect Effect { get; set; }


		object Data { get; }


		int MouseX { get; }

		int MouseY { get; }

	}

}
