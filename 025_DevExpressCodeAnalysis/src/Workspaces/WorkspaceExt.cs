using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	public static class WorkspaceExt {
		/// <summary>The document of the file in the workspace's current solution (the first, for a linked file); null when none.</summary>
		public static Document FindDocumentByFileName(this Workspace workspace, string filePath) {
			return workspace?.CurrentSolution.GetDocument(filePath);
		}
	}
}
