using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class CodeWriter
	{
		/// <summary>
		/// True when what is written next starts a line: nothing is written yet, or a line break
		/// follows the last token (a snippet statement ends its own line, for one).
		/// </summary>
		public bool AtLineStart
		{
			get
			{
				FormattingElements trailing = _LastTextToken == null ? _Leading : _LastTextToken.NewFormattingElements;
				for (int i = trailing.Count - 1; i >= 0; i--)
				{
					FormattingElement element = trailing[i] as FormattingElement;
					if (element == null || element.Type == FormattingElementType.WS || element.Type == FormattingElementType.Tab)
						continue;
					return element.IsEol();
				}
				return _LastTextToken == null;
			}
		}
	}
}
