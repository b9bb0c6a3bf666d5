/*
 * Pairs a piece of text with its source range, compares words by both, and classifies the text
 * with the language service's identifier, keyword and number checks.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public struct Word {
		private string m_Text;
		private DevExpress.CodeRush.StructuralParser.SourceRange m_Range;

		internal Word(string text, DevExpress.CodeRush.StructuralParser.SourceRange range) {
			m_Text = text;
			m_Range = range;
		}
		public override bool Equals(object obj) {
			return obj is Word && Equals((Word) obj);
		}
		/// <summary>
		/// A null text equals only another null text, so null and empty differ here, even though
		/// Text reports both as empty and their hashes match.
		/// </summary>
		private bool Equals(Word otherWord) {
			if (m_Text == null && otherWord.m_Text != null)
				return false;
			if (!string.Equals(m_Text, otherWord.m_Text))
				return false;
			if (!m_Range.Equals(otherWord.m_Range))
				return false;
			return true;
		}
		public override int GetHashCode() {
			// Uses Text rather than the field, so a null text hashes like an empty string instead
			// of throwing.
			return Text.GetHashCode() ^ m_Range.GetHashCode();
		}
		public string Text {
			get {
				if (m_Text == null)
					return string.Empty;
				return m_Text;
			}
		}
		public DevExpress.CodeRush.StructuralParser.SourceRange Range {
			get {
				return m_Range;
			}
		}
		public bool IsIdentifier {
			get {
				// Text that passes the simple-identifier check but is a keyword does not count as
				// an identifier.
				return (CodeRush.Language.IsSimpleIdentifier(m_Text) && !IsKeyword);
			}
		}
		public bool IsKeyword {
			get {
				return CodeRush.Language.IsKeyword(m_Text);
			}
		}
		public bool IsNumber {
			get {
				return CodeRush.Language.IsNumber(m_Text);
			}
		}
		public static readonly Word Empty = new Word(string.Empty, DevExpress.CodeRush.StructuralParser.SourceRange.Empty);
	}
}
