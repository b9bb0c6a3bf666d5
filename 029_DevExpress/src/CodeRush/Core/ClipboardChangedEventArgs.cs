/*
 * Reports a clipboard change as one entry, which internal code refills or resets through SetValues
 * and ClearValues.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public sealed class ClipboardChangedEventArgs : EventArgs {
		private ClipboardEntry _Details;
		internal ClipboardChangedEventArgs() {
			ClearValues();
		}
		internal ClipboardChangedEventArgs(ClipboardEntry details) {
			SetValues(details);
		}
		internal void ClearValues() {
			_Details = null;
		}
		internal void SetValues(ClipboardEntry details) {
			_Details = details;
		}
		public ClipboardEntry Details { get { return _Details; } }
		public override string ToString() {
			// string.Format writes a null Details as empty text, so a cleared instance prints
			// {Details = }.
			return "{" + string.Format("Details = {0}", Details) + "}";
		}
	}
}
