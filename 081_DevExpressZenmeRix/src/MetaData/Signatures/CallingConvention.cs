/*
 * Invalid comes first, so it is value 0 and the enum's default.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable( EditorBrowsableState.Advanced )]
	public enum CallingConvention {
		Invalid,
		Default,
		VarArg,
		C,
		StdCall,
		ThisCall,
		FastCall
	}
}
