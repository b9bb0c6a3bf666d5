namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Walks a text character by character, keeping the line and column (both from 1), and cuts
	/// the text read since a mark into a token; the markup, CSS and JavaScript token helpers read
	/// their languages with it.
	/// </summary>
	class TextScanner
	{
		readonly string _Text;
		int _Position, _Line = 1, _Column = 1;
		int _MarkPosition, _MarkLine, _MarkColumn;

		public TextScanner(string text)
		{
			_Text = text ?? string.Empty;
			Tokens = new TokenCollection();
		}

		public TokenCollection Tokens { get; }
		public int Position => _Position;
		public bool AtEnd => _Position >= _Text.Length;
		public char Current => Peek(0);

		public char Peek(int offset)
		{
			int index = _Position + offset;
			return index >= 0 && index < _Text.Length ? _Text[index] : '\0';
		}
		public bool StartsWith(string value, bool ignoreCase = false)
		{
			return _Position + value.Length <= _Text.Length
				&& string.Compare(_Text, _Position, value, 0, value.Length, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal) == 0;
		}
		public int IndexOf(string value, bool ignoreCase = false)
		{
			return _Text.IndexOf(value, _Position, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal);
		}
		public void Advance()
		{
			if (AtEnd)
				return;
			if (_Text[_Position] == '\n')
			{
				_Line++;
				_Column = 1;
			}
			else
				_Column++;
			_Position++;
		}
		public void Advance(int count)
		{
			for (int i = 0; i < count; i++)
				Advance();
		}
		/// <summary>Advances to the given position (the text's end when it is past it or negative).</summary>
		public void AdvanceTo(int position)
		{
			if (position < 0 || position > _Text.Length)
				position = _Text.Length;
			while (_Position < position)
				Advance();
		}
		public void SkipWhiteSpace()
		{
			while (!AtEnd && char.IsWhiteSpace(Current))
				Advance();
		}
		public void Mark()
		{
			_MarkPosition = _Position;
			_MarkLine = _Line;
			_MarkColumn = _Column;
		}
		public string MarkedText => _Text.Substring(_MarkPosition, _Position - _MarkPosition);

		/// <summary>Adds the text read since the last mark as a token of the type (nothing when it is empty), and marks again.</summary>
		public Token AddToken(int type)
		{
			Token token = null;
			if (_Position > _MarkPosition)
			{
				token = new Token(_MarkPosition, _Position, _MarkLine, _MarkColumn, _Line, _Column, type, MarkedText);
				Tokens.Add(token);
			}
			Mark();
			return token;
		}

		/// <summary>
		/// Adds the tokens that another language's helper read from the text since the mark, moved
		/// to where that text stands, with their types raised by typeBase; then marks again.
		/// </summary>
		public void AddNestedTokens(ITokenCategoryHelper helper, int typeBase)
		{
			if (_Position > _MarkPosition)
				foreach (Token token in helper.GetTokens(MarkedText))
				{
					if (token.Line == 1)
						token.Column += _MarkColumn - 1;
					if (token.EndLine == 1)
						token.EndColumn += _MarkColumn - 1;
					token.Line += _MarkLine - 1;
					token.EndLine += _MarkLine - 1;
					token.StartPosition += _MarkPosition;
					token.EndPosition += _MarkPosition;
					token.Type += typeBase;
					Tokens.Add(token);
				}
			Mark();
		}
	}
}
