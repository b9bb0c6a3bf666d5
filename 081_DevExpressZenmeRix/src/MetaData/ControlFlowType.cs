/*
 * Lists eight control-flow kinds an instruction may have, such as call and throw.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData {
	public enum ControlFlowType {
		Branch,
		Break,
		Call,
		Cond_Branch,
		Meta,
		Next,
		Return,
		Throw
	}
}
