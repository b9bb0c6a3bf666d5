/*
 * Flags; HtmlFormatting and ShowWhitespace can be combined with a bitwise OR.
 */
namespace DevExpress.CodeRush.Core {

	[System.Flags]
	public enum ResultFormatOptions {
		HtmlFormatting = 0x1,
		ShowWhitespace = 0x2,
	}
}
