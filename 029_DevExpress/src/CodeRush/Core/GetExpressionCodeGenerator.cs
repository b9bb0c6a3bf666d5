/*
 * The handler may replace the expression code generator it receives by reference.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetExpressionCodeGeneratorEventHandler(ref ExpressionCodeGenBase generator);
}
#pragma warning restore 1591
