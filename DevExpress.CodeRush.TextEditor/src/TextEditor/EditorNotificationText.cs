using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The text of a notification, in spans (plain, bold, or links).</summary>
	public class EditorNotificationText {
		public EditorNotificationText(IEnumerable<IEditorNotificationTextSpan> spans) {
			Spans = (spans ?? Enumerable.Empty<IEditorNotificationTextSpan>()).ToArray();
		}
		public IEditorNotificationTextSpan[] Spans { get; }
		public override string ToString() {
			return string.Concat(Spans.Select(s => s.Text));
		}
	}
}
