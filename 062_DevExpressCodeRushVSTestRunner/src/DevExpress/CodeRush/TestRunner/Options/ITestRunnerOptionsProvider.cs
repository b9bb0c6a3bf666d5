namespace DevExpress.CodeRush.TestRunner.Options {
	public interface ITestRunnerOptionsProvider {
		TestRunnerOptions Options { get; }
	}
}
