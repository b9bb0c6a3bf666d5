using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.CodeIssues.Core {
	/// <summary>An issue found in a document: its diagnostic's id, severity and message, and where it is (file, span, line).</summary>
	public class CodeIssue {
		public CodeIssue(string projectName, string filePath, Diagnostic diagnostic) {
			ProjectName = projectName;
			FilePath = filePath;
			Id = diagnostic.Id;
			Severity = diagnostic.Severity;
			Message = diagnostic.GetMessage();
			Span = diagnostic.Location.SourceSpan;
			LineSpan = diagnostic.Location.GetLineSpan().Span;
		}

		public string ProjectName { get; }
		public string FilePath { get; }
		public string Id { get; }
		public DiagnosticSeverity Severity { get; }
		public string Message { get; }
		public TextSpan Span { get; }
		public LinePositionSpan LineSpan { get; }

		public override string ToString() {
			return string.Format("{0} {1}: {2} ({3}, line {4})", Severity, Id, Message, System.IO.Path.GetFileName(FilePath), LineSpan.Start.Line + 1);
		}
	}
}
