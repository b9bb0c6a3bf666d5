using System;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>The solution open in the engine's workspace, and its opening and closing.</summary>
	public interface ISolutionServices {
		/// <summary>The current solution of the active workspace, or null when none is open.</summary>
		Solution ActiveSolution { get; }
		event EventHandler<SolutionEventArgs> SolutionOpened;
		event EventHandler<SolutionEventArgs> SolutionClosed;
	}
}
