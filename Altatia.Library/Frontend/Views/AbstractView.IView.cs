/*
 * Forwards visibility and bounds to the view's panel; Dispose deactivates the view, unhooks it
 * from the window's Closed event and disposes the panel.
 */
namespace Altatia.Frontend.Views
{
	internal abstract partial class AbstractView<T> : IView
	{
		public bool IsVisible
		{
			get => panel.IsVisible;
			set => panel.IsVisible = value;
		}

		public void Resize(int x, int y, int width, int height)
		{
			panel.Left = x;
			panel.Top = y;
			panel.Width = width;
			panel.Height = height;
		}

		public virtual void Dispose()
		{
			Deactivate();
			application.Window.Closed -= Deactivate;
			panel.Dispose();
		}
	}
}
