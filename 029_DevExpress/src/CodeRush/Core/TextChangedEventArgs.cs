/*
 * Describes one text edit as a deleted range and an inserted range and classifies it as a
 * replacement, insertion, deletion or none. The internal SetValues converts a zero-based
 * TextLineChange into one-based ranges that share a start point, while the public overload takes
 * ranges directly. Both recompute ChangeType after storing the ranges.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class TextChangedEventArgs : EventArgs
	{
		private TextChangeType _ChangeType;
		private SourceRange _Deletion;
		private SourceRange _Insertion;
		private TextDocument _TextDocument;
		private object _EditTag;

		internal TextChangedEventArgs()
		{ 
			ClearValues();
		}
		
		internal TextChangedEventArgs(TextDocument textDoc, TextLineChange change)
		{ 
			SetValues(textDoc, change);
		}

		/// <summary>
		/// A range is empty when its start equals its end, meaning it covers no text.
		/// </summary>
		private bool IsRangeCollapsed(SourceRange range)
		{
			return range.Start == range.End;
		}

		private void SetChangeType()
		{
			bool DeletionIsEmpty = IsRangeCollapsed(_Deletion);
			bool InsertionIsEmpty = IsRangeCollapsed(Insertion);
			// If both ranges are non-empty the change is a Replacement. Otherwise the non-empty
			// side decides, and two collapsed ranges give None.
			if (!DeletionIsEmpty && !InsertionIsEmpty)
				_ChangeType = TextChangeType.Replacement;
			else if (!InsertionIsEmpty)
				_ChangeType = TextChangeType.Insertion;
			else if (!DeletionIsEmpty)
				_ChangeType = TextChangeType.Deletion;
			else
				_ChangeType = TextChangeType.None;
		}

		internal void SetValues(TextDocument textDoc, TextLineChange change)
		{ 
			_TextDocument = textDoc;
			_Deletion = new SourceRange(change.iStartLine + 1, change.iStartIndex + 1, change.iOldEndLine + 1, change.iOldEndIndex + 1);
			_Insertion = new SourceRange(change.iStartLine + 1, change.iStartIndex + 1, change.iNewEndLine + 1, change.iNewEndIndex + 1);
			SetChangeType();
		}

		/// <summary>
		/// EditTag is not touched here and keeps whatever value it had.
		/// </summary>
		internal void ClearValues()
		{
			_ChangeType = TextChangeType.None;
			_TextDocument = null;
			_Deletion = SourceRange.Empty;
			_Insertion = SourceRange.Empty;
		}

		public override string ToString()
		{
			switch (_ChangeType)
			{
				case TextChangeType.Deletion:
					return string.Format("Deletion = {0}, in {1}", _Deletion, _TextDocument.Name);
				case TextChangeType.Insertion:
					return string.Format("Insertion = {0}, in {1}", Insertion, _TextDocument.Name);
				case TextChangeType.Replacement:
					return string.Format("Deletion = {0}, Insertion = {1}, in {2}", _Deletion, Insertion, _TextDocument.Name);
				default:
					return string.Format("No text change, in {0}", _TextDocument.Name);
			}
		}

		public void SetValues(TextDocument textDoc, SourceRange oldRange, SourceRange newRange)
		{ 
			_TextDocument = textDoc;
			_Deletion = oldRange;
			_Insertion = newRange;
			SetChangeType();
		}

		public TextChangeType ChangeType
		{ get { return _ChangeType; } }

		public SourceRange Deletion
		{ get { return _Deletion; } }

		public SourceRange Insertion
		{ get { return _Insertion; } }

		public TextDocument TextDocument
		{ get { return _TextDocument; } }

		public object EditTag
		{
			get { return _EditTag; }
			set { _EditTag = value; }
		}
	}
}
