/*
 * The handler maps a simple type name to a full one through a ref string.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetFullTypeNameEventHandler(string simpleTypeName, ref string fullTypeName);
}
#pragma warning restore 1591
