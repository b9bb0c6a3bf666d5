/*
 * The handler sets, by reference, the name of an OperatorType, given an integer count.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetOverloadableOperatorNameEventHandler(OperatorType op, int count, ref string operatorName);
}
#pragma warning restore 1591
