namespace DevExpress.CodeRush.TestRunner.Data {
	/// <summary>Where a test stands: found and not run yet, running, or its last outcome.</summary>
	public enum TestInfoState {
		NotRun,
		Running,
		Passed,
		Failed,
		Ignored
	}
}
