namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Limits of source text that the languages share.
	/// </summary>
	public static class TextUtilities
	{
		/// <summary>
		/// The longest identifier the C# compiler takes (512 characters, less one); Visual Basic
		/// allows more, so a name this long is valid in both.
		/// </summary>
		public const int MaxIdentifierLength = 511;
	}
}
