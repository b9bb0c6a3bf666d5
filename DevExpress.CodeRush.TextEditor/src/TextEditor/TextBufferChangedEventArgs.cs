using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The changes of one edit of a buffer, and the tag the edit was made with.</summary>
	public class TextBufferChangedEventArgs : EventArgs {
		public TextBufferChangedEventArgs(object editTag, IEnumerable<ITextChange> changes) {
			EditTag = editTag;
			Changes = (changes ?? Enumerable.Empty<ITextChange>()).ToList().AsReadOnly();
		}
		public object EditTag { get; }
		public IReadOnlyList<ITextChange> Changes { get; }
	}
}
