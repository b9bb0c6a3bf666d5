using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// An evaluation with two values, the one before the statement runs and the one after (an assignment's target, a ref
	/// or out argument): the debug visualizer shows them as "current, arrow, future".
	/// </summary>
	public interface IHaveCurrentAndFutureValues {
		bool IsModifiedCurrentValue { get; }
		bool IsModifiedFutureValue { get; }
		bool HasSideEffects { get; }
		bool ThrewException { get; }
		/// <summary>The future value waits for an evaluation that allows side effects.</summary>
		bool WaitingForSecondPhase { get; }
		IRuntimeValue GetCurrentRuntimeValue();
		IRuntimeValue GetFutureRuntimeValue();
	}
}
