/*
 * Handler for events carrying SolutionBuildStartingEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void SolutionBuildStartingEventHandler(SolutionBuildStartingEventArgs ea);
}
