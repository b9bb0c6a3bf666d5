using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	public class TextChangeInfo : ITextChange {
		public TextChangeInfo(string oldText, TextSpan oldSpan, string newText, TextSpan newSpan) {
			OldText = oldText;
			OldSpan = oldSpan;
			NewText = newText;
			NewSpan = newSpan;
		}
		public string OldText { get; }
		public TextSpan OldSpan { get; }
		public string NewText { get; }
		public TextSpan NewSpan { get; }
		public override string ToString() {
			return string.Format("{0} \"{1}\" -> {2} \"{3}\"", OldSpan, OldText, NewSpan, NewText);
		}
	}
}
