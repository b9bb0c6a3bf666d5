using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.ContinuousTesting.Options {
	/// <summary>Continuous testing's settings: whether the coverage window shows its hint on how to get coverage.</summary>
	[OptionsContainer("Unit Testing", "Code Coverage")]
	public class ContinuousTestingOptions : OptionsContainer {
		[Option(Description = "Show the hint on how to run tests with coverage in the coverage window"), OptionDefaultValue(true)]
		public bool ShowWindowHint { get; set; }
	}
}
