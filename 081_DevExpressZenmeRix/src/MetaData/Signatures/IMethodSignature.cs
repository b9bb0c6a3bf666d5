/*
 * Describes a method by calling convention, return-type signature and parameter signatures, each
 * with its own modifiers and type, plus generic flags.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IMethodSignature : IMetaDataSignature {
		CallingConvention CallingConvention {
			get;
		}
		IReturnTypeSignature ReturnType {
			get;
		}
		IParameterSignature[] Parameters {
			get;
		}
		bool IsGeneric {
			get;
		}
		bool HasGenericParameters {
			get;
		}
	}
}
