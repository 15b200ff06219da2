/*
 * Factory for child controls: each Create method returns one control interface, and
 * CreateComboBox's T becomes the key type of the combo box's Items. IWindow, IPreview, ITabPanel
 * and IContainerControl extend this interface, so each of them can create these controls.
 */
namespace Altatia.GUI
{
	public interface IContainer
	{

		IButton CreateButton();

		ICheckBox CreateCheckBox();

		IComboBox<T> CreateComboBox<T>();

		IContextMenu CreateContextMenu();

		IImage CreateImage();

		ILabel CreateLabel();

		ILoadingRing CreateLoadingRing();

		IMultilineLabel CreateMultilineLabel();

		IPanel CreatePanel();

		IPopup CreatePopup();

		IProgressBar CreateProgressBar();

		IScrollPanel CreateScrollPanel();

		ISearchBox CreateSearchBox();

		ISlider CreateSlider();

		ITabControl CreateTabControl();

		ITextArea CreateTextArea();

		ITextBox CreateTextBox();

	}
}
