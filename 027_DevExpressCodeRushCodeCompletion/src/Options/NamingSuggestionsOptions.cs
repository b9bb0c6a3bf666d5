using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options {
	/// <summary>Whether names are suggested for declarations, and whether the names the solution uses come first.</summary>
	[OptionsContainer("Editor", "Naming Suggestions")]
	public class NamingSuggestionsOptions : OptionsContainer {
		[Option(Description = "Suggest names for declarations"), OptionDefaultValue(true)]
		public bool Enabled { get; set; }
		[Option(Description = "Suggest the names the solution uses for the same type"), OptionDefaultValue(true)]
		public bool UseSolutionUsagesStats { get; set; }
	}
}
