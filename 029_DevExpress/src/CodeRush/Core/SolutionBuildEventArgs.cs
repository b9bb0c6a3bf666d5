/*
 * Abstract base for solution build arguments; its protected constructor allows creation only
 * through subclasses.
 */
namespace DevExpress.CodeRush.Core
{
	public abstract class SolutionBuildEventArgs : BuildEventArgs
	{
		protected SolutionBuildEventArgs()
			: base()
		{ }
	}
}
