/*
 * Marks the start of a solution build and adds nothing to the inherited build arguments.
 */
namespace DevExpress.CodeRush.Core
{
	public class SolutionBuildStartingEventArgs : SolutionBuildEventArgs
	{
		public SolutionBuildStartingEventArgs()
			: base()
		{ }
	}
}
