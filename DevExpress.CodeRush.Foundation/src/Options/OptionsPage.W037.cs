using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Foundation.Options {
	public partial class OptionsPage {
		/// <summary>The options container the page shows: the one Load read (its data context).</summary>
		protected OptionsContainer OptionsContainer { get { return DataContext as OptionsContainer; } }
	}
}
