/*
 * Takes a piece of text and returns the text to use instead.
 */
namespace DevExpress.CodeRush.Core {
	public delegate string ReplaceTextDelegate(string text);
}
