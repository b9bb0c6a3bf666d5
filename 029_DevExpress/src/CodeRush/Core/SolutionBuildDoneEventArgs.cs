/*
 * Marks the end of a solution build and adds nothing to the inherited build arguments.
 */
namespace DevExpress.CodeRush.Core
{
	public class SolutionBuildDoneEventArgs : SolutionBuildEventArgs
	{
		public SolutionBuildDoneEventArgs()
			: base()
		{ }
	}
}
