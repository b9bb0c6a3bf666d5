/*
 * Reports a committed text change with its document, gesture flags and affected range. SetValues
 * casts ChangeCommitGestureFlags straight to TextCommitFlags and turns the zero-based TextSpan
 * into one-based SourceRange coordinates.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Interop.OLE;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class TextChangeCommitEventArgs
	{
		private TextDocument _TextDocument;
		private TextCommitFlags _Flags;
		private SourceRange _Range;

		internal TextChangeCommitEventArgs()
		{ 
			ClearValues();
		}
		
		internal TextChangeCommitEventArgs(TextDocument textDoc, ChangeCommitGestureFlags flags, TextSpan span)
		{ 
			SetValues(textDoc, flags, span);
		}

		internal void ClearValues()
		{
			_TextDocument = null;
			_Flags = 0;
			_Range = SourceRange.Empty;
		}
		
		internal void SetValues(TextDocument textDoc, ChangeCommitGestureFlags flags, TextSpan span)
		{ 
			_TextDocument = textDoc;
			_Flags = (TextCommitFlags)flags;
			_Range = new SourceRange(span.iStartLine + 1, span.iStartIndex + 1, span.iEndLine + 1, span.iEndIndex + 1);
		}

		public override string ToString()
		{
			// Only the file name of the document's full path is shown, and the document is read
			// here, so SetValues must have run first.
			return string.Format("TextDocument={0}, Flags={1}, Range={2}", System.IO.Path.GetFileName(TextDocument.FullName), Flags, Range);
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}

		public TextCommitFlags Flags
		{
			get { return _Flags; }
		}

		public SourceRange Range
		{
			get { return _Range; }
		}
	}
}
