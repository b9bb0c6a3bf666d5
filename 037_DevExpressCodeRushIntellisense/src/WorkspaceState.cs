using System.ComponentModel.Composition;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense {
	/// <summary>
	/// The completion list's view of the workspace: the active document's semantic model, the caret's position in it
	/// (the start of the active selection), its file, project and workspace, read from the engine's active context.
	/// </summary>
	[Export(typeof(IWorkspaceState))]
	public class WorkspaceState : IWorkspaceState {
		[Import]
		internal IActiveContextServices ActiveContext { get; set; }

		Document Document { get { return ActiveContext?.GetActiveDocument(); } }
		public int Position { get { return ActiveContext == null ? 0 : ActiveContext.GetSelectionSpan().Start; } }
		public SemanticModel SemanticModel { get { return GetSemanticModel(CancellationToken.None); } }
		public string DocumentFilePath { get { return Document?.FilePath; } }
		public string ProjectName { get { return Document?.Project.Name; } }
		public Workspace Workspace { get { return Document?.Project.Solution.Workspace; } }
		public SemanticModel GetSemanticModel(CancellationToken token) {
			Document document = Document;
			return document == null ? null : document.GetSemanticModelAsync(token).Result;
		}
	}
}
