/*
 * Declares a callback that returns an escaped value by ref, given the raw text and a verbatim
 * flag.
 */
namespace DevExpress.CodeRush.Core {
	#region EscapedStringEventHandler Event Arguments
	public delegate void EscapedStringEventHandler(string value, bool isVerbatim, ref string escapedValue);
	#endregion
}
