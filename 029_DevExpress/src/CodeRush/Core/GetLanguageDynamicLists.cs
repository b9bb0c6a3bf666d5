/*
 * Declares a handler whose only input is a GetLanguageDynamicListsEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetLanguageDynamicListsEventHandler(GetLanguageDynamicListsEventArgs ea);
}
#pragma warning restore 1591
