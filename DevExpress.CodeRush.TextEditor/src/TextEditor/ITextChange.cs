using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>One change of an edit: the old span is in the text before it, the new span in the text after it.</summary>
	public interface ITextChange {
		string OldText { get; }
		TextSpan OldSpan { get; }
		string NewText { get; }
		TextSpan NewSpan { get; }
	}
}
