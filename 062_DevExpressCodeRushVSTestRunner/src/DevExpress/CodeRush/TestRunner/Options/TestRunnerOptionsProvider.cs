using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.TestRunner.Options {
	/// <summary>The test runner's options as the engine's options storage holds them now (the defaults when it has none).</summary>
	[Export(typeof(ITestRunnerOptionsProvider))]
	public class TestRunnerOptionsProvider : ITestRunnerOptionsProvider {
		const string Language = CRCOptionLanguages.Neutral;

		[Import(AllowDefault = true)]
		public IOptionsStorageService Storage { get; set; }

		public TestRunnerOptions Options {
			get {
				var options = Storage?.GetOptions<TestRunnerOptions>(Language);
				if (options == null) {
					options = new TestRunnerOptions();
					options.ApplyDefaults(Language);
				}
				return options;
			}
		}
	}
}
