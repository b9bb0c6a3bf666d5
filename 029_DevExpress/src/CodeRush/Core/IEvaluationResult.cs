namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Result of evaluating expression.
	/// </summary>
	public interface IEvaluationResult {
		/// <summary>
		/// Error flag.
		/// </summary>
		bool IsError { get; }
		/// <summary>
		/// True if exception was thrown during expression evaluation.
		/// </summary>
		bool EvaluationThrewException { get; }
		/// <summary>
		/// True if there are side-effects in the evaluated code.
		/// </summary>
		bool HasSideEffects { get; }
		/// <summary>
		/// True if code is out of scope.
		/// </summary>
		bool IsOutOfScope { get; }
		/// <summary>
		/// True if code has value.
		/// </summary>
		bool HasValue { get; }
		/// <summary>
		/// Evaluated value.
		/// </summary>
		IRuntimeValue Value { get; }
	}
}
