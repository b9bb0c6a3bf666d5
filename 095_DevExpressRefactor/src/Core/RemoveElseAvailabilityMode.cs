namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Lists where a remove-else refactoring is offered.
	/// </summary>
	public enum RemoveElseAvailabilityMode {
		OnIfStatement,
		OnElseStatement,
		OnBothStatements,
		// on the if or the else, its branches in braces or not (flatten conditional): no mode checks braces
		WithOrWithoutBraces
	}
}
