using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Foundation.Options {
	public partial class OptionsPage {
		/// <summary>The options the page shows (what LoadOptions read).</summary>
		public OptionsContainer OptionsContainer => DataContext as OptionsContainer;

		/// <summary>Whether the dialog offers a language choice for the page; a page for all languages turns it off.</summary>
		public bool HasMultipleLanguageSupport { get; set; } = true;

		/// <summary>The page's Restore Defaults: the shown options take their neutral default values.</summary>
		public virtual void OnRestoreDefaults() {
			OptionsContainer?.ApplyDefaults(CRCOptionLanguages.Neutral);
		}
	}
}
