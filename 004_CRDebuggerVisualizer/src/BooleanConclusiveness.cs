/*
 * Three-valued enum: single conclusive, multiple conclusive, or not conclusive.
 */
namespace CR_DebuggerVisualizer
{
	public enum BooleanConclusiveness
	{
		SingleConclusive,
		MultipleConclusive,
		NotConclusive
	}
}
