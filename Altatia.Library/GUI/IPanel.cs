/*
 * Container control with drag events. DragStarted passes an IDragObject whose data, files and hint
 * can be set, while ValidateDrag, DragLeft and Dropped pass an IDropObject whose Effect can be
 * set. It also holds a background color, the current modifier and a tool tip setter.
 */
using System;
using Altatia.GUI.DragAndDrop;


namespace Altatia.GUI
{
	public interface IPanel : IContainerControl
	{

		event Action<IDragObject> DragStarted;

		event Action<IDropObject> ValidateDrag;

		event Action<IDropObject> DragLeft;

		event Action<IDropObject> Dropped;


		uint BackgroundColor { get; set; }

		Modifier ModifierKey { get; }


		void SetToolTip(string text, bool live);

	}
}
