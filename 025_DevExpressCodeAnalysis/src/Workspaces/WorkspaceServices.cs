using System;
using System.ComponentModel.Composition;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// The engine's <see cref="IWorkspaceServices"/> over a Roslyn <see cref="Workspace"/>: started with one, it hands
	/// it out as the active workspace and passes its changes on until it is stopped (or started with another).
	/// </summary>
	[Export(typeof(IWorkspaceServices))]
	public class WorkspaceServices : IWorkspaceServices {
		Workspace workspace;

		public event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;

		public void Start(Workspace workspace) {
			Stop();
			this.workspace = workspace;
			if(workspace != null)
				workspace.WorkspaceChanged += OnWorkspaceChanged;
		}

		public void Stop() {
			if(workspace != null)
				workspace.WorkspaceChanged -= OnWorkspaceChanged;
			workspace = null;
		}

		public Workspace GetActiveWorkspace() => workspace;

		void OnWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
			WorkspaceChanged?.Invoke(this, e);
		}
	}
}
