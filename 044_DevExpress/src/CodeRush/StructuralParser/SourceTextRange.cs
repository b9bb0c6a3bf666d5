namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A range of source with the text that stands in it (an assignment's operator token, read as a range).</summary>
	public class SourceTextRange
	{
		public SourceTextRange(SourceRange range, string text)
		{
			Range = range;
			Text = text ?? string.Empty;
		}

		public SourceRange Range { get; private set; }
		public string Text { get; private set; }

		/// <summary>The token's range and text; an absent token gives an empty range with no text.</summary>
		public static implicit operator SourceTextRange(Token token)
		{
			return token == null ? new SourceTextRange(SourceRange.Empty, string.Empty) : new SourceTextRange(token.Range, token.Value);
		}
	}
}
