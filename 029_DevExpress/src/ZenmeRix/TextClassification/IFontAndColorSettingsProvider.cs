/*
 * Supplies font and color settings for each classification type name, with an initialize step and
 * a cache reset.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.TextClassification {
	public interface IFontAndColorSettingsProvider {
		void Initialize(object applicationObject);
		IFontAndColorSetting GetTextProperties(string classificationTypeName);
		void ResetTextPropertiesCache();
	}
}
