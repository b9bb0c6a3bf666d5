/*
 * Describes a text change in a document: the lines and characters added, the start and end line
 * and offset, and the modified source range. Internal code fills an instance through the
 * constructor or SetValues, and handlers only read it. ClearValues resets the instance by zeroing
 * every count and position, dropping the document and setting the range to SourceRange.Empty.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public sealed class DocumentSetTextEventArgs : EventArgs {
		private int _LinesAdded;
		private int _CharactersAdded;
		private int _StartLine;
		private int _StartOffset;
		private int _EndLine;
		private int _EndOffset;
		private DevExpress.CodeRush.StructuralParser.IDocument _Document;
		private SourceRange _ModifiedRange;

		internal DocumentSetTextEventArgs() {
			ClearValues();
		}
		internal DocumentSetTextEventArgs(DevExpress.CodeRush.StructuralParser.IDocument document, int linesAdded, int charactersAdded, int startLine, int startOffset, int endLine, int endOffset, SourceRange modifiedRange) {
			SetValues(document, linesAdded, charactersAdded, startLine, startOffset, endLine, endOffset, modifiedRange);
		}
		internal void ClearValues() {
			_Document = null;
			_StartLine = 0;
			_StartOffset = 0;
			_EndLine = 0;
			_EndOffset = 0;
			_CharactersAdded = 0;
			_LinesAdded = 0;
			_ModifiedRange = SourceRange.Empty;
		}
		internal void SetValues(DevExpress.CodeRush.StructuralParser.IDocument document, int linesAdded, int charactersAdded, int startLine, int startOffset, int endLine, int endOffset, SourceRange modifiedRange) {
			_Document = document;
			_StartLine = startLine;
			_StartOffset = startOffset;
			_EndLine = endLine;
			_EndOffset = endOffset;
			_CharactersAdded = charactersAdded;
			_LinesAdded = linesAdded;
			_ModifiedRange = modifiedRange;
		}
		/// <summary>
		/// Shows only the two added counts, for example {Lines Added = 2, Characters Added = 40}.
		/// The document and positions are left out.
		/// </summary>
		public override string ToString() {
			return "{" + string.Format("Lines Added = {0}, Characters Added = {1}", LinesAdded, CharactersAdded) + "}";
		}
		public int CharactersAdded { get { return _CharactersAdded; } }
		public int LinesAdded { get { return _LinesAdded; } }
		public DevExpress.CodeRush.StructuralParser.IDocument Document { get { return _Document; } }
		public int EndLine { get { return _EndLine; } }
		public int EndOffset { get { return _EndOffset; } }
		public SourceRange ModifiedRange { get { return _ModifiedRange; } }
		public int StartLine { get { return _StartLine; } }
		public int StartOffset { get { return _StartOffset; } }
	}
}
