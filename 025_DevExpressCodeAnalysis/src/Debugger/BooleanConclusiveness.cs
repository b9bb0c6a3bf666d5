namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// How a logical and/or expression's evaluated value was decided: not a logical expression (or not evaluated to a
	/// boolean), decided by one operand, by several, or by none alone (every operand was needed).
	/// </summary>
	public enum BooleanConclusiveness {
		None,
		SingleConclusive,
		MultipleConclusive,
		NotConclusive
	}
}
