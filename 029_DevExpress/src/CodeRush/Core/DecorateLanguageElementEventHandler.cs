/*
 * Declares a callback, given a sender and arguments, that decorates a language element.
 */
namespace DevExpress.CodeRush.Core {
	#region DecorateLanguageElementEventHandler Event Arguments
	public delegate void DecorateLanguageElementEventHandler(object sender, DecorateLanguageElementEventArgs args);
	#endregion
}
