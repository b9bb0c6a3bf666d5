/*
 * Enumerations for the stage a statement is processed at and the reason an expression evaluation
 * is requested.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public enum ProcessingStage
	{
		PreviousStatement,
		CurrentStatement
	}

	public enum EvaluateExpressionReason
	{
		CurrentStatementEnter,
		CurrentStatementLeave,
		VariableValueChanged,
		ManualRefresh,
		RestoreOriginalValue
	}
}
