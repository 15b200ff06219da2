/*
 * Container with a read-only size, a background color and preview buttons, plus Update and
 * Dispose; IWindow.GetOrCreatePreview returns it.
 */
using System;


namespace Altatia.GUI
{
	public interface IPreview : IContainer
	{

		event Action SizeChanged;


		int Width { get; }

		int Height { get; }

		uint BackgroundColor { get; set; }


		IPreviewButton CreatePreviewButton();


		void Update();

		void Dispose();

	}
}
