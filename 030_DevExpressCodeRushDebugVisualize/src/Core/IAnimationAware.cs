/*
 * Contract for items tied to an editor line that can be flagged as waiting for that line's
 * transformation.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	interface IAnimationAware
	{
		int Line { get; }
		bool WaitingForLineTransformation { get; set; }
	}
}
