using System.Collections.Generic;

namespace DevExpress.CodeRush.CodeIssues.Core {
	/// <summary>What the IDE's solution explorer has selected, for the analysis of "the active project".</summary>
	public interface ISolutionExplorerContext {
		bool IsSolutionItemSelected { get; }
		bool IsVisible { get; }
		string GetFirstSelectedProjectFullName();
		IEnumerable<string> GetSelectedFileNames();
		IEnumerable<string> GetSelectedProjectFullNames();
	}
}
