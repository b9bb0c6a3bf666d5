using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>Formats a span of an editor document as the IDE's formatter for its language does.</summary>
	public interface IFormattingServices {
		void Format(DevExpress.CodeRush.TextEditor.ITextDocument document, TextSpan span);
	}
}
