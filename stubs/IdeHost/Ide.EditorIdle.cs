// Part of the IDE stand-in (see Ide.cs): the user waits for the editor's idle check. With the core's code issues on and
// their solution-wide analysis off, the engine checks the active document of the open solution when the editor is idle
// (029's EditorIdle, raised on a 063 timer's tick: Keyboard.Timers.cs); a command waits, as the user does, until that
// check has cached the document's issues.
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>True once the active document's issues are checked, where the engine checks it on idle (else at once).</summary>
		static bool ActiveDocumentIssuesChecked()
		{
			if (CodeRush.Source.ActiveSolution == null || !CodeRush.Issues.IsEnabled || CodeRush.Issues.IsSolutionWide)
				return true;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			SourceFile file = document == null ? null : document.FileNode as SourceFile;
			return file == null || !CodeRush.Issues.CanCheckCodeIssues(file) || CodeRush.Issues.HasCachedCodeIssues(file);
		}
	}
}
