namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Lists where a remove-else refactoring is offered.
	/// </summary>
	public enum RemoveElseAvailabilityMode {
		OnIfStatement,
		OnElseStatement,
		OnBothStatements
	}
}
