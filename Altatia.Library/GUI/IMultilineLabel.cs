/*
 * Like ILabel but without MaximumWidth: width is settable and height is read-only.
 */
namespace Altatia.GUI
{
	public interface IMultilineLabel : IControl
	{

		int Width { get; set; }

		int Height { get; }

		int FontSize { get; set; }

		bool Bold { get; set; }

		bool Italic { get; set; }

		uint Color { get; set; }

		string Text { get; set; }

	}
}
