/*
 * Enumerates parameter operations: take, put, change, inner change, or None at zero.
 */
using System.CodeDom;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement {
	public enum ReturnParamOperation {
		None,
		TakeParameter,
		PutParameter,
		ChangeParameters,
		InnerChanging
	}
}
