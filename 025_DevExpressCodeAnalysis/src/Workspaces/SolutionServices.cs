using System;
using System.ComponentModel.Composition;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// The engine's <see cref="ISolutionServices"/> over its workspace services: the active solution is the current
	/// solution of the active workspace while it holds a solution file or projects; a solution added to the workspace
	/// (or the first project of an empty one) opens it, and one removed or cleared closes it.
	/// </summary>
	[Export(typeof(ISolutionServices))]
	public class SolutionServices : ISolutionServices {
		IWorkspaceServices workspaceServices;
		bool isOpen;

		[ImportingConstructor]
		public SolutionServices(IWorkspaceServices workspaceServices) {
			this.workspaceServices = workspaceServices;
			workspaceServices.WorkspaceChanged += OnWorkspaceChanged;
		}

		public event EventHandler<SolutionEventArgs> SolutionOpened;
		public event EventHandler<SolutionEventArgs> SolutionClosed;

		static bool HoldsSolution(Solution solution) {
			return solution != null && (solution.FilePath != null || solution.ProjectIds.Count > 0);
		}

		public Solution ActiveSolution {
			get {
				Solution solution = workspaceServices.GetActiveWorkspace()?.CurrentSolution;
				return HoldsSolution(solution) ? solution : null;
			}
		}

		void OnWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
			switch (e.Kind) {
				case WorkspaceChangeKind.SolutionRemoved:
				case WorkspaceChangeKind.SolutionCleared:
					if (isOpen) {
						isOpen = false;
						SolutionClosed?.Invoke(this, new SolutionEventArgs(e.OldSolution));
					}
					if (e.Kind == WorkspaceChangeKind.SolutionCleared || !HoldsSolution(e.NewSolution))
						return;
					break;
			}
			if (!isOpen && HoldsSolution(e.NewSolution)) {
				isOpen = true;
				SolutionOpened?.Invoke(this, new SolutionEventArgs(e.NewSolution));
			}
		}
	}
}
