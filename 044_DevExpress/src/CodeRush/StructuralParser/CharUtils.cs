namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>What kind of layout character a character of source text is.</summary>
	public static class CharUtils
	{
		/// <summary>A space or a tab (a line break is no white space here: see IsNewLine).</summary>
		public static bool IsWhiteSpace(char c) { return c == ' ' || c == '\t'; }
		/// <summary>A character that ends a line: carriage return or line feed.</summary>
		public static bool IsNewLine(char c) { return c == '\r' || c == '\n'; }
	}
}
