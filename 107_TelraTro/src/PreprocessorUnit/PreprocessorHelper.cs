/*
 * Carries a single token name, which starts as an empty string rather than null.
 */
namespace TelraTro.PreprocessorUnit {
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.VSCore;

	public class PreprocessorHelper {
		public string TokenName;
		public PreprocessorHelper()
		{
			TokenName = string.Empty;
		}
	}
}
