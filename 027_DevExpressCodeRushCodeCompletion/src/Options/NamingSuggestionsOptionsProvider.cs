using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options {
	/// <summary>The naming suggestions' options of a language, read from the engine's options storage (defaults when it has none).</summary>
	[Export(typeof(INamingSuggestionsOptionsProvider))]
	public class NamingSuggestionsOptionsProvider : INamingSuggestionsOptionsProvider {
		[Import(AllowDefault = true)]
		public IOptionsStorageService Storage { get; set; }

		NamingSuggestionsOptions GetOptions(string language) {
			var options = Storage?.GetOptions<NamingSuggestionsOptions>(language);
			if (options == null) {
				options = new NamingSuggestionsOptions();
				options.ApplyDefaults(language);
			}
			return options;
		}

		public bool IsEnabled(string language) {
			return GetOptions(language).Enabled;
		}

		public bool IsEnabledSolutionUsagesStats(string language) {
			var options = GetOptions(language);
			return options.Enabled && options.UseSolutionUsagesStats;
		}
	}
}
