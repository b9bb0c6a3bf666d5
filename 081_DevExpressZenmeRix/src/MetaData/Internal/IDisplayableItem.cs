/*
 * Declares how an item appends its display text to a caller's StringBuilder, shaped by options.
 */
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal {
	interface IDisplayableItem {
		void BuildDisplayText(StringBuilder builder, DisplayTextOptions options);
	}
}
