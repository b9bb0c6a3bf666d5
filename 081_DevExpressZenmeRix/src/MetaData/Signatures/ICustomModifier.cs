/*
 * Describes one custom modifier: whether it is optional or required, and its type.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface ICustomModifier {
		CustomModifierKind Kind {
			get;
		}
		ITypeInfo Type {
			get;
		}
	}
}
