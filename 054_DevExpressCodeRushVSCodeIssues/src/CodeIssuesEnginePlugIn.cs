/*
 * Starts the imported code issues engine and then its window engine when the plug-in initializes,
 * and stops them in the reverse order when it finalizes.
 */
using DevExpress.CodeRush.CodeIssues.Core;
using DevExpress.CodeRush.Engine;
using System.ComponentModel.Composition;
namespace DevExpress.CodeRush.VSCodeIssues {
	public class CodeIssuesEnginePlugIn : StandardPlugIn {
		[Import]
		public ICodeIssuesEngine CodeIssuesEngine { get; set; }
		[Import]
		public ICodeIssuesWindowEngine CodeIssuesWindowEngine { get; set; }
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CodeIssuesEngine.Start();
			CodeIssuesWindowEngine.Start();
		}
		public override void FinalizePlugIn() {
			CodeIssuesWindowEngine.Stop();
			CodeIssuesEngine.Stop();
			base.FinalizePlugIn();
		}
	}
}
