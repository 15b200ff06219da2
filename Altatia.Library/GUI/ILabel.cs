/*
 * Text control with a read-only size, a settable MaximumWidth, size, bold and italic font
 * settings, a uint color and text.
 */
namespace Altatia.GUI
{
	public interface ILabel : IControl
	{

		int Width { get; }

		int Height { get; }

		int MaximumWidth { get; set; }

		int FontSize { get; set; }

		bool Bold { get; set; }

		bool Italic { get; set; }

		uint Color { get; set; }

		string Text { get; set; }

	}
}
