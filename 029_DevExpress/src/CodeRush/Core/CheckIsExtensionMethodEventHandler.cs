/*
 * Declares a callback, given a sender and arguments, for checking extension methods.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckIsExtensionMethodEventHandler Event Arguments
	public delegate void CheckIsExtensionMethodEventHandler(object sender, CheckIsExtensionMethodEventArgs args);
	#endregion
}
