using System;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Reads C# text into tokens (identifiers and keywords, literals, operators and punctuation),
	/// skipping white space, comments and preprocessor lines; the last token is TokenType.EOF.
	/// The formatter compares the tokens of two texts to find where only their spacing differs.
	/// </summary>
	public class CSharpScanner : GeneratedScannerBase
	{
		public CSharpScanner(ISourceReader reader)
		{
			Init(reader);
		}

		void SkipBlanks()
		{
			while (true)
			{
				if (ch != char.MaxValue && char.IsWhiteSpace(ch))
					NextCh();
				else if (ch == '/' && CharAt(1) == '/' || ch == '#')
					while (ch != '\n' && ch != char.MaxValue)
						NextCh();
				else if (ch == '/' && CharAt(1) == '*')
				{
					NextCh(); NextCh();
					while (ch != char.MaxValue && !(ch == '*' && CharAt(1) == '/'))
						NextCh();
					NextCh(); NextCh();
				}
				else
					return;
			}
		}

		void ReadQuoted(char quote, bool verbatim)
		{
			AddCh();
			while (ch != char.MaxValue)
			{
				if (ch == quote)
				{
					AddCh();
					if (verbatim && ch == quote)
						AddCh();
					else
						return;
				}
				else if (ch == '\\' && !verbatim)
				{
					AddCh();
					AddCh();
				}
				else if (ch == '\n' && !verbatim)
					return;
				else
					AddCh();
			}
		}

		protected override Token NextToken()
		{
			SkipBlanks();
			int start = pos, line = lineValue, column = pos - lineStart + 1;
			tlen = 0;
			int type;
			if (ch == char.MaxValue)
				type = TokenType.EOF;
			else if (char.IsLetter(ch) || ch == '_' || ch == '@' && (char.IsLetter(CharAt(1)) || CharAt(1) == '_'))
			{
				do AddCh(); while (ch != char.MaxValue && (char.IsLetterOrDigit(ch) || ch == '_'));
				type = TokensHelper.GetTokenType(new string(tval, 0, tlen));
			}
			else if (char.IsDigit(ch) || ch == '.' && char.IsDigit(CharAt(1)))
			{
				type = TokenType.IntegerLiteral;
				while (ch != char.MaxValue && (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' && char.IsDigit(CharAt(1))))
				{
					if (ch == '.')
						type = TokenType.RealLiteral;
					AddCh();
				}
			}
			else if (ch == '"' || ch == '@' && CharAt(1) == '"' || ch == '$' && CharAt(1) == '"')
			{
				bool verbatim = ch == '@';
				if (ch != '"')
					AddCh();
				ReadQuoted('"', verbatim);
				type = TokenType.StringLiteral;
			}
			else if (ch == '\'')
			{
				ReadQuoted('\'', false);
				type = TokenType.CharLiteral;
			}
			else
			{
				// The longest operator that the text starts with (up to three characters).
				string text = new string(new[] { ch, CharAt(1), CharAt(2) });
				int length = 3;
				while (length > 1 && TokensHelper.GetTokenType(text.Substring(0, length)) == 0)
					length--;
				for (int i = 0; i < length; i++)
					AddCh();
				type = TokensHelper.GetTokenType(new string(tval, 0, tlen));
				if (type == 0)
					type = TokenType.Unknown;
			}
			return new Token(start, pos, line, column, lineValue, pos - lineStart + 1, type, new string(tval, 0, tlen));
		}
	}
}
