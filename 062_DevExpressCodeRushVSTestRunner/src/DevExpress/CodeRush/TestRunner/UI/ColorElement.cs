namespace DevExpress.CodeRush.TestRunner.UI {
	/// <summary>The colours of the test list: a test by its state.</summary>
	public enum ColorElement {
		NotRun,
		Running,
		Passed,
		Failed,
		Ignored
	}
}
