using System;
using DevExpress.CodeRush.Platform.Options;
using EnvDTE;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IStream = Microsoft.VisualStudio.OLE.Interop.IStream;
using Solution = Microsoft.CodeAnalysis.Solution;

namespace DevExpress.CodeRush.Package {
	/// <summary>
	/// Keeps the open solution's options in step with the IDE: the options saved for a solution are
	/// loaded when it opens or changes, saved before the IDE closes, and dropped when it closes.
	/// A solution that the workspace knows without its file is named by the IDE's own solution.
	/// </summary>
	public class SolutionOptionsStorage {
		readonly DTE dte;
		readonly ISolutionPersistEngine persistEngine;
		string loadedSolutionPath;

		public SolutionOptionsStorage(DTE dte, ISolutionPersistEngine persistEngine) {
			this.dte = dte;
			this.persistEngine = persistEngine;
		}

		string GetSolutionPath(Solution solution) {
			if (solution != null && !string.IsNullOrEmpty(solution.FilePath))
				return solution.FilePath;
			return GetDteSolutionPath();
		}
		string GetDteSolutionPath() {
			try {
				string path = dte?.Solution?.FullName;
				return string.IsNullOrEmpty(path) ? null : path;
			}
			catch (Exception) {
				return null;
			}
		}

		void Load(string path) {
			if (persistEngine == null)
				return;
			if (path == null) {
				CloseSolution();
				return;
			}
			if (string.Equals(path, loadedSolutionPath, StringComparison.OrdinalIgnoreCase))
				return;
			persistEngine.LoadSolution(path);
			loadedSolutionPath = path;
		}
		void CloseSolution() {
			if (loadedSolutionPath == null)
				return;
			persistEngine.CloseSolution();
			loadedSolutionPath = null;
		}

		public void LoadSolutionSettings(Solution solution) {
			Load(GetSolutionPath(solution));
		}

		public void SaveSolutionSettings(Solution solution) {
			string path = GetSolutionPath(solution);
			if (persistEngine == null || path == null)
				return;
			persistEngine.SaveSolution(path);
		}

		/// <summary>A solution that opens, changes or reloads brings its options; one that closes takes them away.</summary>
		public void HandleWorkspaceChanged(WorkspaceChangeEventArgs e) {
			switch (e.Kind) {
				case WorkspaceChangeKind.SolutionAdded:
				case WorkspaceChangeKind.SolutionChanged:
				case WorkspaceChangeKind.SolutionReloaded:
					LoadSolutionSettings(e.NewSolution);
					break;
				case WorkspaceChangeKind.SolutionRemoved:
				case WorkspaceChangeKind.SolutionCleared:
					if (persistEngine != null)
						CloseSolution();
					break;
			}
		}

		/// <summary>The IDE opens a solution and asks for the package's options of it: the options saved for that solution load.</summary>
		public int LoadUserOptions(IVsPersistSolutionOpts package, IVsSolutionPersistence persistence) {
			Load(GetDteSolutionPath());
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The package writes no streams into the solution's user options (its options are kept beside
		/// the solution), so there is none of its own to read.
		/// </summary>
		public int ReadUserOptions(IStream stream, string key) {
			return VSConstants.S_OK;
		}
	}
}
