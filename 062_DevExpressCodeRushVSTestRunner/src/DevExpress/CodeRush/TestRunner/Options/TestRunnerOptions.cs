using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.TestRunner.Options {
	/// <summary>Where the test runner reports: the output pane (ignored tests too, stack lines without source) and the status bar.</summary>
	[OptionsContainer("Unit Testing", "Test Runner")]
	public class TestRunnerOptions : OptionsContainer {
		[Option(Description = "Write test results to the output window"), OptionDefaultValue(true)]
		public bool UseOutputWindow { get; set; }
		[Option(Description = "Leave ignored tests out of the output"), OptionDefaultValue(false)]
		public bool OutputSuppressIgnored { get; set; }
		[Option(Description = "Show the test run's progress and result on the status bar"), OptionDefaultValue(true)]
		public bool ShowResultOnStatusBar { get; set; }
		[Option(Description = "Write the stack lines that have no source file"), OptionDefaultValue(false)]
		public bool ShowStackLinesWithoutSourceInOutput { get; set; }
	}
}
