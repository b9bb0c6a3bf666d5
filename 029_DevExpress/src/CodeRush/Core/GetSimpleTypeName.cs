/*
 * The handler maps a full type name to a simple one through a ref string.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetSimpleTypeNameEventHandler(string fullTypeName, ref string simpleTypeName);
}
#pragma warning restore 1591
