/*
 * Top-level window that can also create controls. It raises size, drag-enter, drag-leave, closing
 * and closed events, and its drop events pass file paths as a string array or a single Uri. It
 * holds a title, minimum, total and client sizes, font size, colors, progress, and always-on-top
 * and resize flags. It also creates child windows and a preview, binds actions to media keys,
 * shows messages, asks for confirmation, selects folders and files, and runs actions through
 * Invoke. Open and Close work with IsOpen.
 */
using System;


namespace Altatia.GUI
{

	public enum MediaKey
	{
		PlayPause,
		Stop,
		Previous,
		Next
	}

	public interface IWindow : IContainer
	{

		event Action SizeChanged;


		event Action DragEntered;

		event Action DragLeft;

		event Action<string[]> DroppedFiles;

		event Action<Uri> DroppedUrl;


		event Action Closing;

		event Action Closed;


		string Title { get; set; }


		int MinimumWidth { get; set; }

		int MinimumHeight { get; set; }


		int Width { get; set; }

		int Height { get; set; }


		int ClientWidth { get; }

		int ClientHeight { get; }


		int FontSize { get; set; }


		uint BackgroundColor { get; set; }

		uint ForegroundColor { get; set; }


		double Progress { get; set; }


		bool AlwaysOnTop { get; set; }

		bool IsResizable { get; set; }


		bool IsOpen { get; }


		IPreview GetOrCreatePreview();


		IWindow CreateWindow();


		void RegisterMediaAction(MediaKey key, Action action);

		/// <summary>
		/// Unregistering takes only the action, not the media key it was bound to.
		/// </summary>
		void UnregisterMediaAction(Action action);


		void ShowError(string title, string message);

		void ShowWarning(string title, string message);

		void ShowInformation(string title, string message);

		bool ShowConfirmation(string title, string message);


		string SelectFolder(string message);

		/// <summary>
		/// Because filters is a params array, it is empty when a caller passes none.
		/// </summary>
		string SelectFile(string message, string directory, int filterIndex, params Filter[] filters);


		void Invoke(Action action);


		void Open();

		void Close();

	}
}
