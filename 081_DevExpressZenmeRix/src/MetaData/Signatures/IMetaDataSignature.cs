/*
 * Base for field, method, parameter, property and return-type signatures: renders display text.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IMetaDataSignature {
		string GetDisplayText();
		string GetDisplayText(DisplayTextOptions options);
	}
}
