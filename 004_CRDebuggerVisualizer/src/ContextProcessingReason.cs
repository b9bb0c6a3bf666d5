/*
 * Four reasons for processing a context, including the previous frame.
 */
namespace CR_DebuggerVisualizer
{
	public enum ContextProcessingReason
	{
		LeaveContext,
		EnterContext,
		ReprocessContext,
		ProcessPreviousFrame
	}
}
