/*
 * Enumerations for why a debugger context is processed and how the debug scope changed between
 * stops.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public enum ContextProcessingReason
	{
		LeaveContext,
		EnterContext,
		ReprocessContext,
	}

	public enum DebugScopeChange
	{
		NoScope,
		SteppedIntoScope,
		SteppedOutScope,
		SameScope,
	}
}
