/*
 * Declares a handler whose only input is a GetNamedDynamicListsEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetNamedListsEventHandler(GetNamedDynamicListsEventArgs ea);
}
#pragma warning restore 1591
