/*
 * For a MemberVisibility, the handler sets both the name and a supported flag by reference.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetVisibilityEventHandler(MemberVisibility visibility, ref string name, ref bool supported);
}
#pragma warning restore 1591
