/*
 * Exported through MEF as ISolutionExplorerContext, passing each query through to the imported
 * Solution Explorer services. Without that import, every member answers as if nothing were
 * selected or visible.
 */
using DevExpress.CodeRush.CodeIssues.Core;
using DevExpress.CodeRush.Foundation.SolutionExplorer;
using DevExpress.CodeRush.VSCodeIssues;
using System.Collections.Generic;
using System.ComponentModel.Composition;
namespace DevExpress.CodeRush.VSCodeIssues {
	[Export(typeof(ISolutionExplorerContext))]
	public class SolutionExplorerContext : ISolutionExplorerContext {
		[Import]
		public ISolutionExplorerServices SolutionExplorer { get; set; }
		public bool IsSolutionItemSelected{
			get {
				if(SolutionExplorer == null)
					return false;
				return SolutionExplorer.IsSolutionItemSelected;
			}
		}
		public bool IsVisible{
			get {
				if(SolutionExplorer == null)
					return false;
				return SolutionExplorer.IsVisible;
			}
		}
		public string GetFirstSelectedProjectFullName() {
			// An empty string, not null, stands for no selected project when the service is
			// missing.
			if(SolutionExplorer == null)
				return string.Empty;
			return SolutionExplorer.GetFirstSelectedProjectFullName();
		}
		public IEnumerable<string> GetSelectedFileNames() {
			// A new empty array lets callers enumerate the result without a null check.
			if(SolutionExplorer == null)
				return new string[] {};
			return SolutionExplorer.GetSelectedFileNames();
		}
		public IEnumerable<string> GetSelectedProjectFullNames() {
			if(SolutionExplorer == null)
				return new string[] {};
			return SolutionExplorer.GetSelectedProjectFullNames();
		}
	}
}
