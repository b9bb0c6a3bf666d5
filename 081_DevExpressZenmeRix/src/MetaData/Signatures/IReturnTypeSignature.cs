/*
 * A method's return: the custom modifiers applied to it and the returned type.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IReturnTypeSignature : IMetaDataSignature {
		ICustomModifier[] Modifiers {
			get;
		}
		ITypeInfo Type {
			get;
		}
	}
}
