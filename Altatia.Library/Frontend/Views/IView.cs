/*
 * Contract for a view: visibility, placement within given bounds, keyboard focus and disposal.
 */
namespace Altatia.Frontend.Views
{
    internal interface IView
    {
        bool IsVisible { get; set; }

        void Resize(int x, int y, int width, int height);

        void Focus();

        void Dispose();
    }
}
