/*
 * Declares a handler whose only input is a GetStringEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetStringEventHandler(GetStringEventArgs ea);
}
#pragma warning restore 1591
