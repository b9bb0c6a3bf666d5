using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppParser;

namespace TelraTro.CppScanner
{
	/// <summary>
	/// The C++ scanner: turns the text into the token kinds of the grammar (the numbers are the
	/// ones CppParserErrors names). Line ends are tokens of kind 1, so that the preprocessor knows
	/// where a directive ends; a backslash before a line end joins the lines. A '#' that starts a
	/// line, with a directive's name after it, is one directive token ("#define", kinds 149 to
	/// 162); elsewhere '#', '##' and '#@' are operators. Comments are no tokens: each goes to
	/// Comments (unless ShouldSkipCommentAdding is set). C++/CLI's spaced keywords ("ref class",
	/// "for each") and context keywords are made by the parser from identifiers.
	/// </summary>
	public class Scanner : CppScannerBase
	{
		const int LineTerminatorKind = 1;
		const int IntegerLiteralKind = 2;
		const int FloatLiteralKind = 3;
		const int CharLiteralKind = 4;
		const int StringLiteralKind = 5;
		const int IdentifierKind = 6;
		const int SingleLineCommentKind = 167;
		const int MultiLineCommentKind = 168;
		const int SharpKind = 146;
		const int DoubleSharpKind = 147;
		const int SharpAtKind = 148;
		const int OtherTokenKind = 214;

		static readonly Dictionary<string, int> _Keywords = new Dictionary<string, int> {
			{ "enum", 55 }, { "mutable", 56 }, { "struct", 57 }, { "__alignof", 58 }, { "__except", 59 },
			{ "explicit", 62 }, { "namespace", 63 }, { "__asm", 64 }, { "extern", 65 }, { "new", 66 },
			{ "switch", 67 }, { "__assume", 68 }, { "false", 69 }, { "template", 71 }, { "auto", 72 },
			{ "__fastcall", 73 }, { "__noop", 74 }, { "this", 75 }, { "__based", 76 }, { "__finally", 77 },
			{ "bool", 80 }, { "float", 81 }, { "throw", 82 }, { "break", 83 }, { "for", 84 }, { "true", 86 },
			{ "case", 87 }, { "__forceinline", 88 }, { "operator", 89 }, { "__try", 90 }, { "catch", 91 },
			{ "private", 93 }, { "try", 94 }, { "__cdecl", 95 }, { "goto", 96 }, { "property", 97 },
			{ "typedef", 98 }, { "char", 99 }, { "if", 100 }, { "protected", 101 }, { "typeid", 102 },
			{ "class", 103 }, { "__inline", 104 }, { "__ptr64", 105 }, { "typename", 106 }, { "const", 107 },
			{ "inline", 108 }, { "public", 109 }, { "union", 110 }, { "const_cast", 111 }, { "register", 112 },
			{ "unsigned", 113 }, { "continue", 114 }, { "reinterpret_cast", 115 }, { "using", 116 },
			{ "__declspec", 117 }, { "return", 118 }, { "default", 119 }, { "delete", 121 }, { "int", 122 },
			{ "short", 123 }, { "virtual", 124 }, { "__interface", 126 }, { "signed", 127 },
			{ "__virtual_inheritance", 128 }, { "__single_inheritance", 130 }, { "void", 131 }, { "do", 132 },
			{ "__leave", 133 }, { "sizeof", 134 }, { "volatile", 135 }, { "double", 136 }, { "long", 137 },
			{ "static_cast", 138 }, { "while", 139 }, { "dynamic_cast", 140 }, { "__multiple_inheritance", 141 },
			{ "static", 142 }, { "else", 143 }, { "__stdcall", 144 }, { "nullptr", 145 },
			{ "__if_exists", 163 }, { "__if_not_exists", 164 }, { "wchar_t", 169 }, { "abstract", 171 },
			{ "sealed", 172 }, { "gcnew", 175 }, { "friend", 176 }, { "asm", 177 }, { "override", 180 },
			{ "internal", 182 }, { "delegate", 183 }, { "export", 185 }, { "__export", 186 }, { "__gc", 187 },
			{ "__nogc", 188 }, { "__abstract", 189 }, { "__pin", 190 }, { "__typeof", 191 }, { "__box", 192 },
			{ "__identifier", 193 }, { "__property", 194 }, { "__value", 195 }, { "__delegate", 196 },
			{ "__sealed", 197 }, { "__event", 198 }, { "__try_cast", 199 }, { "_asm", 200 }, { "safe_cast", 201 },
			{ "_fastcall", 202 }, { "__clrcall", 203 }, { "__thiscall", 204 }, { "__pascal", 205 },
			{ "__fortran", 206 }, { "__syscall", 207 }, { "__far", 208 }, { "_far", 209 }, { "__raise", 210 },
			{ "_declspec", 211 }, { "_int64", 212 }, { "__int64", 213 } };

		static readonly Dictionary<string, int> _Directives = new Dictionary<string, int> {
			{ "if", 149 }, { "ifdef", 150 }, { "ifndef", 151 }, { "elif", 152 }, { "else", 153 }, { "endif", 154 },
			{ "include", 155 }, { "define", 156 }, { "undef", 157 }, { "line", 158 }, { "error", 159 },
			{ "pragma", 160 }, { "using", 161 }, { "import", 162 } };

		/// <summary>The operators and punctuators, longest first within each first character.</summary>
		static readonly string[] _Operators = {
			"...", "::", "->*", "->", ".*", ".", "++", "+=", "+", "--", "-=", "-", "*=", "*", "/=", "/", "%=", "%",
			"&&", "&=", "&", "||", "|=", "|", "!=", "!", "~", "^=", "^", "==", "=", "?", ">>=", ">>", ">=", ">",
			"<<=", "<<", "<=", "<", ",", "[", "]", "{", "}", "(", ")", ";", ":" };
		static readonly int[] _OperatorKinds = {
			173, 170, 50, 53, 49, 14, 51, 31, 17, 52, 32, 18, 33, 19, 34, 20, 35, 21,
			47, 37, 22, 48, 38, 23, 44, 24, 25, 36, 26, 43, 27, 28, 41, 40, 46, 29,
			42, 39, 45, 30, 7, 8, 9, 10, 11, 12, 13, 15, 16 };

		public Scanner(ISourceReader reader)
		{
			Init(reader);
		}

		/// <summary>The last token Scan returned (the parser's current one).</summary>
		public Token GetScanToken()
		{
			return tokens;
		}
		/// <summary>True when tokens after the current one were already read by Peek.</summary>
		public bool HasPeekedTokens { get { return tokens.Next != null; } }

		/// <summary>The kinds the scanner gives its keywords.</summary>
		public static int[] GetKeywordKinds()
		{
			List<int> kinds = new List<int>();
			foreach (int kind in _Keywords.Values)
				if (!kinds.Contains(kind))
					kinds.Add(kind);
			return kinds.ToArray();
		}

		/// <summary>
		/// The rest of a directive line comes as one token when the preprocessor asks for it: from
		/// the tokens already peeked at when there are some, else from the text.
		/// </summary>
		public override Token Scan()
		{
			if (!ShouldReturnPpToken || tokens.Next == null)
				return base.Scan();
			ShouldReturnPpToken = false;
			Token first = tokens.Next;
			if (first.Type == LineTerminatorKind)
			{
				// Nothing follows the directive's name: an empty rest, the line end left to scan.
				Token empty = CreateToken();
				empty.Type = 183;
				empty.Value = string.Empty;
				empty.StartPosition = empty.EndPosition = first.StartPosition;
				empty.Line = empty.EndLine = first.Line;
				empty.Column = empty.EndColumn = first.Column;
				return empty;
			}
			pt = tokens = first;
			ShouldReturnPpToken = true;
			Token result = ReadPpTokenFromPeekList();
			ShouldReturnPpToken = false;
			return result;
		}

		protected override Token NextToken()
		{
			if (ShouldReturnPpToken)
				return GetPpToken();
			SkipBlanksAndComments();
			Token token = CreateToken();
			token.StartPosition = pos;
			token.Line = lineValue;
			token.Column = pos - lineStart + 1;
			tlen = 0;
			int kind;
			if (ch == char.MaxValue)
				kind = Tokens.EOF;
			else if (ch == '\n')
			{
				AddCh();
				token.Value = "\n";
				token.Type = LineTerminatorKind;
				token.EndPosition = token.StartPosition + 1;
				token.EndLine = token.Line;
				token.EndColumn = token.Column + 1;
				return token;
			}
			else if (IsIdentifierStart(ch))
				kind = ReadWord();
			else if (char.IsDigit(ch) || ch == '.' && char.IsDigit(CharAt(1)))
				kind = ReadNumber();
			else if (ch == '"' || ch == '\'')
				kind = ReadQuoted();
			else if (ch == '#')
				kind = ReadSharp(token.StartPosition);
			else
				kind = ReadOperator();
			token.Type = kind;
			token.Value = GlobalStringStorage.Intern(new string(tval, 0, tlen));
			token.EndPosition = pos;
			token.EndLine = lineValue;
			token.EndColumn = pos - lineStart + 1;
			_PreviousTokenWasComment = false;
			return token;
		}

		/// <summary>
		/// Skips spaces, joined lines and comments; each comment is added to Comments as the
		/// scanner passes it.
		/// </summary>
		void SkipBlanksAndComments()
		{
			for (;;)
			{
				if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\f' || ch == '\v')
					NextCh();
				else if (ch == '\\' && (CharAt(1) == '\n' || CharAt(1) == '\r' && CharAt(2) == '\n'))
				{
					NextCh();
					if (ch == '\r')
						NextCh();
					NextCh();
				}
				else if (ch == '/' && (CharAt(1) == '/' || CharAt(1) == '*'))
					ReadComment();
				else
					return;
			}
		}

		void ReadComment()
		{
			Token comment = CreateToken();
			comment.StartPosition = pos;
			comment.Line = lineValue;
			comment.Column = pos - lineStart + 1;
			tlen = 0;
			AddCh();
			if (ch == '/')
			{
				comment.Type = SingleLineCommentKind;
				while (ch != '\n' && ch != char.MaxValue)
				{
					if (ch == '\r' && CharAt(1) == '\n')
						NextCh();
					else
						AddCh();
				}
			}
			else
			{
				comment.Type = MultiLineCommentKind;
				AddCh();
				while (ch != char.MaxValue && !(ch == '*' && CharAt(1) == '/'))
					AddCh();
				AddCh();
				AddCh();
			}
			comment.Value = new string(tval, 0, tlen);
			comment.EndPosition = pos;
			comment.EndLine = lineValue;
			comment.EndColumn = pos - lineStart + 1;
			if (!ShouldSkipCommentAdding && !IsPreprocessorDeclaration)
				AddCommentNode(comment);
			_PreviousTokenWasComment = true;
		}

		static bool IsIdentifierStart(char c)
		{
			return c == '_' || c == '$' || c < char.MaxValue && char.IsLetter(c);
		}
		static bool IsIdentifierPart(char c)
		{
			return IsIdentifierStart(c) || char.IsDigit(c);
		}

		/// <summary>An identifier or keyword, or a literal with an encoding prefix (L"", u8"", L'').</summary>
		int ReadWord()
		{
			while (IsIdentifierPart(ch))
				AddCh();
			string word = new string(tval, 0, tlen);
			if ((ch == '"' || ch == '\'') && (word == "L" || word == "u" || word == "U" || word == "u8"))
				return ReadQuoted();
			int kind;
			return _Keywords.TryGetValue(word, out kind) ? kind : IdentifierKind;
		}

		/// <summary>
		/// A decimal, octal or hexadecimal number with its suffixes (u, l, ll, i64, f); one with a
		/// point or an exponent, or a decimal one with an f suffix, is a floating-point literal.
		/// </summary>
		int ReadNumber()
		{
			bool isFloat = false;
			if (ch == '0' && (CharAt(1) == 'x' || CharAt(1) == 'X'))
			{
				AddCh();
				AddCh();
				while (Uri.IsHexDigit(ch))
					AddCh();
			}
			else
			{
				while (char.IsDigit(ch))
					AddCh();
				if (ch == '.' && CharAt(1) != '.')
				{
					isFloat = true;
					AddCh();
					while (char.IsDigit(ch))
						AddCh();
				}
				if ((ch == 'e' || ch == 'E') && (char.IsDigit(CharAt(1)) || (CharAt(1) == '+' || CharAt(1) == '-') && char.IsDigit(CharAt(2))))
				{
					isFloat = true;
					AddCh();
					AddCh();
					while (char.IsDigit(ch))
						AddCh();
				}
				if (ch == 'f' || ch == 'F')
					isFloat = true;
			}
			while (IsIdentifierPart(ch))
				AddCh();
			return isFloat ? FloatLiteralKind : IntegerLiteralKind;
		}

		/// <summary>
		/// A string or character literal with its quotes; a backslash escapes the next character
		/// (a line end too, which joins the lines). An unclosed literal ends with its line.
		/// </summary>
		int ReadQuoted()
		{
			char quote = ch;
			AddCh();
			while (ch != quote && ch != '\n' && ch != char.MaxValue)
			{
				if (ch == '\\')
					AddCh();
				if (ch != char.MaxValue)
					AddCh();
			}
			if (ch == quote)
				AddCh();
			return quote == '"' ? StringLiteralKind : CharLiteralKind;
		}

		/// <summary>
		/// '##' and '#@' are operators. A '#' that starts a line (not in a macro's definition)
		/// followed by a directive's name is that directive; any other '#' is the operator.
		/// </summary>
		int ReadSharp(int start)
		{
			AddCh();
			if (ch == '#')
			{
				AddCh();
				return DoubleSharpKind;
			}
			if (ch == '@')
			{
				AddCh();
				return SharpAtKind;
			}
			if (IsPreprocessorDeclaration || !StartsLine(start))
				return SharpKind;
			int offset = 0;
			while (CharAt(offset) == ' ' || CharAt(offset) == '\t')
				offset++;
			int nameStart = offset;
			while (IsIdentifierPart(CharAt(offset)))
				offset++;
			int directiveKind;
			string name = new string(GetChars(nameStart, offset));
			if (!_Directives.TryGetValue(name, out directiveKind))
				return SharpKind;
			while (offset-- > 0)
				AddCh();
			return directiveKind;
		}

		char[] GetChars(int from, int to)
		{
			char[] result = new char[to - from];
			for (int i = from; i < to; i++)
				result[i - from] = CharAt(i);
			return result;
		}

		/// <summary>True when only blanks stand before the position on its line.</summary>
		bool StartsLine(int position)
		{
			for (int offset = position - pos - 1; ; offset--)
			{
				char c = CharAt(offset);
				if (c == '\n' || c == char.MaxValue)
					return true;
				if (c != ' ' && c != '\t' && c != '\r')
					return false;
			}
		}

		int ReadOperator()
		{
			for (int i = 0; i < _Operators.Length; i++)
			{
				string op = _Operators[i];
				bool matches = true;
				for (int j = 0; j < op.Length && matches; j++)
					matches = CharAt(j) == op[j];
				if (!matches)
					continue;
				for (int j = 0; j < op.Length; j++)
					AddCh();
				return _OperatorKinds[i];
			}
			AddCh();
			return OtherTokenKind;
		}
	}
}
