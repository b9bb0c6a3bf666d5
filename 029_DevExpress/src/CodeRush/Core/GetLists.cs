/*
 * Declares a handler whose only input is a GetDynamicListsEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetListsEventHandler(GetDynamicListsEventArgs ea);
}
#pragma warning restore 1591
