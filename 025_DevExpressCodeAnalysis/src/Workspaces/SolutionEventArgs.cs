using System;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	public class SolutionEventArgs : EventArgs {
		public SolutionEventArgs(Solution solution) {
			Solution = solution;
		}
		public Solution Solution { get; }
	}
}
