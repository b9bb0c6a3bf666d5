/*
 * Carries one selection-change notification to a TextSelectionWatcher handler. It holds the view,
 * the proposed ("possible") and current start and stop ranges, and a map that tags each range as
 * Text or Separator. NewStart and NewStop are the only settable values, so a handler overrides the
 * resulting selection by assigning them.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_AdvancedSelections
{
	#region TextSelectionWatcher Delegate
	internal delegate void TextSelectionWatcher(TextSelectionWatcherEventArgs ea);
	#endregion

	#region TextSelectionWatcherEventArgs
	internal class TextSelectionWatcherEventArgs : EventArgs
	{
		private TextView _View;
		private SourceRange _PossibleStart;
		private SourceRange _PossibleStop;
		private SourceRange _CurrentStart;
		private SourceRange _CurrentStop;
		private SourceRange _NewStart;
		private SourceRange _NewStop;
		private Dictionary<SourceRange, TokenType> _Ranges;

		public TextSelectionWatcherEventArgs(TextView view, SourceRange possibleStart, SourceRange possibleStop, SourceRange currentStart, SourceRange currentStop, Dictionary<SourceRange, TokenType> ranges) : base()
		{
			_Ranges = ranges;
			_CurrentStop = currentStop;
			_CurrentStart = currentStart;
			_PossibleStop = possibleStop;
			_PossibleStart = possibleStart;
			// The new values start out equal to the proposed ones, so a handler that leaves them
			// alone accepts the proposal.
			_NewStop = possibleStop;
			_NewStart = possibleStart;
			_View = view;
		}
		/// <summary>
		/// Returns true only when range is a non-empty key tagged Text and no other Text key comes
		/// before it in the dictionary's enumeration order; Separator keys before it are skipped.
		/// Example: keys enumerated as [A Separator, B Text, C Text] give true for B and false for
		/// A and C. A range that is not a key also gives false.
		/// </summary>
		public bool IsFirstTextRange(SourceRange range)
		{
			if(range.IsEmpty)
				return false;
			bool isLast = false;
			bool result;

			if(!_Ranges.ContainsKey(range))
				return false;

			result = (_Ranges[range] != TokenType.Separator);
			if(result)
			{
				foreach(SourceRange test in _Ranges.Keys)
				{
					if(test == range)
					{
						isLast = true;
						break;
					}
					if(_Ranges[test] == TokenType.Text)
						return false;
				}
			}
			return isLast;
		}

		public TextView View
		{
			get { return _View; }
		}
		public SourceRange PossibleStart
		{
			get { return _PossibleStart; }
		}
		public SourceRange PossibleStop
		{
			get { return _PossibleStop; }
		}
		public SourceRange CurrentStart
		{
			get { return _CurrentStart; }
		}
		public SourceRange CurrentStop
		{
			get { return _CurrentStop; }
		}
		public SourceRange NewStart
		{
			get { return _NewStart; }
			set { _NewStart = value; }
		}
		public SourceRange NewStop
		{
			get { return _NewStop; }
			set { _NewStop = value; }
		}
	}
	#endregion
}

namespace CR_AdvancedSelections
{
	internal enum TokenType { Text, Separator };
}
