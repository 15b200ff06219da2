/*
 * Declares the keys and modifiers that input events report, and a control that can both host child
 * controls and raise size, click, mouse, modifier and key events. Here Width and Height are both
 * settable, and MouseMoved passes two ints.
 */
using System;


namespace Altatia.GUI
{

	public enum Key
	{
		Enter,
		Space,
		Escape,
		Up,
		Down,
		Left,
		Right
	}

	public enum Modifier
	{
		/// <summary>
		/// None is zero, so a default Modifier value reads as None.
		/// </summary>
		None = 0,
		Control = 1,
		Shift = 2
	}

	public interface IContainerControl : IContainer, IControl
	{

		event Action SizeChanged;

		event Action LeftClicked;

		event Action DoubleClicked;

		event Action RightClicked;


		event Action MouseEntered;

		event Action<int, int> MouseMoved;

		event Action MouseLeft;


		event Action<Modifier> ModifierChanged;

		event Action<Key> KeyPressed;


		int Width { get; set; }

		int Height { get; set; }


		void Focus();

	}
}
