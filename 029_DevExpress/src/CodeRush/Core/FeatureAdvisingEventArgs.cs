/*
 * Holds the details of one piece of feature advice as plain settable properties. None is checked,
 * and the three binding arrays are kept as given, with no matching length enforced between them.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class FeatureAdvisingEventArgs {
		public string Name { get; set; }
		public string FeatureName { get; set; }
		public string FeatureCategory { get; set; }
		public string UserElementCode { get; set; }
		public string LanguageID { get; set; }
		public string AdviceText { get; set; }
		public string FileName { get; set; }
		public SourceRange[] BindingRanges { get; set; }
		public long[] BindingHash { get; set; }
		public string[] BindingStrings { get; set; }
		public bool IsCombinable { get; set; }
		public LanguageElementType ElementType { get; set; }
	}
}
