/*
 * Exported through MEF as an IKeyHandler, it passes each OnKeyDown or OnKeyUp call, with sender
 * and arguments unchanged, to the subscribers of the matching event.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using DevExpress.CodeRush.Foundation.Intellisense;

namespace DevExpress.CodeRush.Intellisense {
	[Export(typeof(IKeyHandler))]
	public class KeyHandler : IKeyHandler {
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;

		public void OnKeyDown(object sender, KeyEventArgs e) {
			// The local copy keeps the null check and the call on one delegate.
			KeyEventHandler handler = KeyDown;
			if (handler != null)
				handler(sender, e);
		}

		public void OnKeyUp(object sender, KeyEventArgs e) {
			KeyEventHandler handler = KeyUp;
			if (handler != null)
				handler(sender, e);
		}
	}
}
