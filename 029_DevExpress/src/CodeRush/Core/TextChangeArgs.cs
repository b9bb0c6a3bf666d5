/*
 * A mutable description of a text edit: the target document, the range to replace, the new text
 * and whether the change was applied. Each constructor starts TextWasChanged false and uses an
 * empty range and empty text unless those are given. IsValid checks only that a document is set.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class TextChangeArgs
	{
		private TextDocument _Document;
		private SourceRange _Range;
		private string _NewText;
		private bool _TextWasChanged;

		public TextChangeArgs()
		{
			_Document = null;
			_Range = SourceRange.Empty;
			_NewText = string.Empty;
			_TextWasChanged = false;
		}

		public TextChangeArgs(TextDocument document)
		{
			_Document = document;
			_Range = SourceRange.Empty;
			_NewText = string.Empty;
			_TextWasChanged = false;
		}


		public TextChangeArgs(TextDocument document, SourceRange range, string newText)
		{
			_Document = document;
			_Range = range;
			// newText is stored as given, so a null argument leaves NewText null instead of the
			// empty string used by the other constructors.
			_NewText = newText;
			_TextWasChanged = false;
		}

		public bool IsValid
		{ get { return _Document != null; } }

		public TextDocument Document
		{
			get { return _Document; }
			set { _Document = value; }
		}

		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}

		public string NewText
		{
			get { return _NewText; }
			set { _NewText = value; }
		}

		public bool TextWasChanged
		{
			get { return _TextWasChanged; }
			set { _TextWasChanged = value; }
		}

	}
}
