/*
 * Property signature: modifiers and type as for a field, plus a parameter signature list.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IPropertySignature : IMetaDataSignature {
		ICustomModifier[] Modifiers {
			get;
		}
		ITypeInfo Type {
			get;
		}
		IParameterSignature[] Parameters {
			get;
		}
	}
}
