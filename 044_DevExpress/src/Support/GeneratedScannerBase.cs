using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The base of the generated scanners (C++, and the formatter's C# scanner): it walks the
	/// reader's text character by character (ch at pos, char.MaxValue at the end), keeps the line
	/// and where it starts, collects the text of the token being read (tval, tlen), and keeps the
	/// tokens read so far in a list (tokens is the last one Scan returned, pt the last one Peek
	/// returned), so that a parser can look ahead and scan again what it looked at.
	/// </summary>
	public abstract class GeneratedScannerBase {
		const int MinBufferLength = 128;
		string _Text = string.Empty;

		/// <summary>The current character, char.MaxValue past the end.</summary>
		protected char ch;
		/// <summary>The position of ch in the text.</summary>
		protected int pos;
		/// <summary>The position of the current line's start; a column is pos - lineStart + 1.</summary>
		protected int lineStart;
		/// <summary>The number of the current line.</summary>
		protected int lineValue;
		/// <summary>The text of the token being read, tlen characters long.</summary>
		protected char[] tval = new char[MinBufferLength];
		protected int tlen;
		/// <summary>The last token Scan returned; the tokens after it were read by Peek.</summary>
		protected Token tokens;
		/// <summary>The last token Peek returned.</summary>
		protected Token pt;

		protected GeneratedScannerBase() {
		}

		/// <summary>
		/// Reads the whole text. A reader that starts inside a document (SourceStringReader's
		/// StartLine and StartOffset) numbers its lines and first-line columns from there.
		/// </summary>
		protected void Init(ISourceReader reader) {
			TextReader textReader = reader as TextReader;
			_Text = textReader == null ? string.Empty : textReader.ReadToEnd();
			int startLine = 1, startOffset = 1;
			SourceStringReader stringReader = reader as SourceStringReader;
			if (stringReader != null) {
				startLine = stringReader.StartLine;
				startOffset = stringReader.StartOffset;
			}
			lineValue = startLine;
			lineStart = 1 - startOffset;
			pos = -1;
			ch = '\0';
			NextCh();
			pt = tokens = CreateToken();
		}

		protected virtual Token CreateToken() {
			return new Token();
		}

		/// <summary>The character offset characters after ch, char.MaxValue past the end.</summary>
		protected char CharAt(int offset) {
			int index = pos + offset;
			return index >= 0 && index < _Text.Length ? _Text[index] : char.MaxValue;
		}

		/// <summary>Moves to the next character; passing a line feed starts a new line.</summary>
		protected void NextCh() {
			if (ch == '\n') {
				lineValue++;
				lineStart = pos + 1;
			}
			if (pos < _Text.Length)
				pos++;
			ch = pos < _Text.Length ? _Text[pos] : char.MaxValue;
		}

		/// <summary>Adds ch to the token's text and moves on.</summary>
		protected void AddCh() {
			if (ch == char.MaxValue)
				return;
			if (tlen >= tval.Length) {
				char[] newBuffer = new char[tval.Length * 2];
				System.Array.Copy(tval, newBuffer, tlen);
				tval = newBuffer;
			}
			tval[tlen++] = ch;
			NextCh();
		}

		/// <summary>The element's range widened to the token's.</summary>
		protected static SourceRange GetRange(LanguageElement element, Token token) {
			return SourceRange.Union(element == null ? SourceRange.Empty : element.Range, token == null ? SourceRange.Empty : token.Range);
		}

		/// <summary>Reads the next token from the text.</summary>
		protected abstract Token NextToken();

		/// <summary>The next token: one already read by Peek, or else a new one.</summary>
		public virtual Token Scan() {
			if (tokens.Next == null)
				tokens.Next = NextToken();
			pt = tokens = tokens.Next;
			return tokens;
		}

		/// <summary>The token after the last peeked one, without moving the scan position.</summary>
		public Token Peek() {
			if (pt.Next == null)
				pt.Next = NextToken();
			pt = pt.Next;
			return pt;
		}

		/// <summary>Peeking starts again right after the last scanned token.</summary>
		public void ResetPeek() {
			pt = tokens;
		}
	}
}
