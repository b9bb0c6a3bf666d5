/*
 * Declares a handler that returns a suffix string for an Expression and a type name.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate string GetTypeSuffixEventHandler(Expression expression, string type);
}
#pragma warning restore 1591
