using System;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// The Roslyn workspace the engine works on (the IDE's, handed in by the package when it starts) and its changes.
	/// </summary>
	public interface IWorkspaceServices {
		void Start(Workspace workspace);
		void Stop();
		Workspace GetActiveWorkspace();
		/// <summary>Raised for each change of the active workspace, while it is started.</summary>
		event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;
	}
}
