/*
 * Declares a handler whose only input is a HookWindowEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void HookWindowEventHandler(HookWindowEventArgs ea);
}
#pragma warning restore 1591
