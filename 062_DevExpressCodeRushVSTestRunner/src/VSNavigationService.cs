using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Navigation;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VSTestRunner {
	/// <summary>
	/// The engine's navigation in the IDE: the file is opened through the editor's document services (brought to the
	/// front first when asked to activate it), and its active view gets the selection and shows it.
	/// </summary>
	[Export(typeof(INavigationService))]
	public class VSNavigationService : INavigationService {
		[Import]
		public ITextDocumentServices DocumentServices { get; set; }

		[Import(AllowDefault = true)]
		public IVsServices VsServices { get; set; }

		ITextView OpenView(string filePath, bool activate) {
			if (string.IsNullOrEmpty(filePath))
				return null;
			if (activate)
				VsServices?.OpenCodeFile(filePath);
			return DocumentServices.Open(filePath)?.GetActiveTextView();
		}

		public void JumpToSourceLine(string filePath, int line, bool activate) {
			ITextView view = OpenView(filePath, activate);
			if (view == null)
				return;
			int lineIndex = System.Math.Max(0, System.Math.Min(line - 1, view.TextBuffer.LineCount - 1));
			JumpTo(view, new TextSpan(view.TextBuffer.GetLineStartPosition(lineIndex), 0));
		}

		public void JumpToSource(string filePath, TextSpan span, bool activate) {
			ITextView view = OpenView(filePath, activate);
			if (view != null)
				JumpTo(view, span);
		}

		static void JumpTo(ITextView view, TextSpan span) {
			if (span.IsEmpty)
				view.Selection.Clear();
			else
				view.Selection.Select(span.Start, span.End);
			view.Caret.MoveTo(span.Start);
			view.MakeVisiblePosition(span.Start);
		}
	}
}
