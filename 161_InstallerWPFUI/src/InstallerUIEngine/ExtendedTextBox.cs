/*
 * Read-only, word-wrapping text box whose navigation keys scroll the view instead of moving the
 * caret.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace InstallerUIEngine {
	public class ExtendedTextBox : TextBox {
		public ExtendedTextBox() : base() {
			IsReadOnly = true;
			this.TextWrapping = System.Windows.TextWrapping.Wrap;
			// PreviewKeyDown runs before the TextBox's own key handling; e.Handled is never set,
			// so each key still reaches the TextBox after it scrolls.
			this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(textBox_PreviewKeyDown);
			this.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
			this.SnapsToDevicePixels = true;
		}
		void textBox_PreviewKeyDown(object sender, KeyEventArgs e) {
			var textBox = (System.Windows.Controls.TextBox) sender;
			switch(e.Key) {
				case Key.PageUp:
					textBox.PageUp();
					break;
				case Key.PageDown:
					textBox.PageDown();
					break;
				case Key.Home:
					textBox.ScrollToHome();
					break;
				case Key.End:
					textBox.ScrollToEnd();
					break;
				case Key.Down:
					textBox.LineDown();
					break;
				case Key.Up:
					textBox.LineUp();
					break;
			}
		}
	}
}
