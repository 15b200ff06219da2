/*
 * Turns a navigation button into an inline text editor: the label is hidden and a focused text
 * box, prefilled with the text, takes its place. Enter and losing focus raise ApplyText with the
 * trimmed text, while Escape, blank text or closing the window raise RevertText. Dispose has to
 * run to detach the window's Closing handler.
 */
using Altatia.Frontend.Renderers;
using Altatia.GUI;
using System;

namespace Altatia.Frontend.Composites {
	internal sealed class NavigationInlineEditor : AbstractNavigationButton {

		/// <summary>
		/// Milliseconds during which key presses and focus loss are ignored after an edit action.
		/// </summary>
		private const int KEY_PRESSED_MIN_DELAY = 300;
		
		private readonly IWindow window;
		private readonly ITextBox textBox;
		private readonly Func<string, bool> validate;
		private readonly Action closing;
		
		private DateTime? timeout = null;
		
		internal NavigationInlineEditor(IWindow window, IContainerControl parent, IRedyeableRenderer icon, string text, Func<string, bool> validate) : base(parent, icon, text) {
			Label.IsVisible = false;
			textBox = Panel.CreateTextBox();
			textBox.Text = text;
			textBox.Focus(true);
			textBox.KeyPressed += KeyPressed;
			textBox.FocusLost += FocusLost;
			closing = delegate {
				var handler = RevertText;
				if (handler != null) {
					handler();
				}
			};
			window.Closing += closing;
			this.window = window;
			this.validate = validate;
		}
		
		internal event Action<string> ApplyText;
		internal event Action RevertText;
		
		internal override void Dispose() {
			window.Closing -= closing;
			base.Dispose();
		}
		
		internal override void Layout(int y, int width, int margin) {
			base.Layout(y, width, margin);
			textBox.Top = Image.Top + (Image.Height - textBox.Height) / 2;
			textBox.Left = Image.Right + 8;
			textBox.Width = Panel.Width - 16 - 8;
		}
		
		private void KeyPressed(Key key) {
			// After Enter or Escape, further keys and focus loss are ignored for 300 ms, so a
			// focus loss caused while handling one of them does not apply the text a second time.
			if (timeout == null || timeout <= DateTime.Now) {
				if (key == Key.Enter) {
					FireApplyText();
					timeout = DateTime.Now.AddMilliseconds(KEY_PRESSED_MIN_DELAY);
				} else if (key == Key.Escape) {
					var handler = RevertText;
					if (handler != null) {
						handler();
					}
					timeout = DateTime.Now.AddMilliseconds(KEY_PRESSED_MIN_DELAY);
				}
			}
		}
		
		private void FocusLost() {
			if (timeout == null || timeout <= DateTime.Now) {
				FireApplyText();
			}
		}
		
		private void FireApplyText() {
			// Blank text reverts. Text that validate rejects keeps the editor open: focus is
			// requested again through window.Invoke and the timeout is renewed, so that focus
			// change does not trigger another apply.
			var t = textBox.Text.Trim();
			if (t.Length == 0) {
				var revert = RevertText;
				if (revert != null) {
					revert();
				}
			} else if (validate(t)) {
				var handler = ApplyText;
				if (handler != null) {
					handler(t);
				}
			} else {
				window.Invoke(delegate {
					textBox.Focus(true);
					timeout = DateTime.Now.AddMilliseconds(KEY_PRESSED_MIN_DELAY);
				});
			}
		}
	
	}
}
