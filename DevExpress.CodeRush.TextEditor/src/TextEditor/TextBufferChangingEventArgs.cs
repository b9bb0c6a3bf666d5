using System;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>
	/// Raised before an edit is applied; Cancel stops the pending edit through the callback the
	/// buffer hands in.
	/// </summary>
	public class TextBufferChangingEventArgs : EventArgs {
		readonly Action cancel;
		bool canceled;
		public TextBufferChangingEventArgs(object editTag, bool canceled, Action cancel) {
			EditTag = editTag;
			this.canceled = canceled;
			this.cancel = cancel;
		}
		public object EditTag { get; }
		public bool Canceled { get { return canceled; } }
		public void Cancel() {
			if (canceled)
				return;
			canceled = true;
			cancel?.Invoke();
		}
	}
}
