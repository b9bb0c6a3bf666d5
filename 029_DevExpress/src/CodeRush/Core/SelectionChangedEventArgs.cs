/*
 * Describes a selection change in a TextView: the range before and after, which end holds the
 * anchor, and the reason. Code in this assembly fills it through the constructor or SetValues.
 * ClearValues resets it to a null view, empty ranges, a false anchor flag and reason Unknown.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public sealed class SelectionChangedEventArgs : EventArgs
	{
		TextView _TextView;
		SourceRange _OldRange;
		SourceRange _NewRange;
		bool _AnchorIsAtStart;
		SelectionChangedReason _Reason;

		internal SelectionChangedEventArgs()
			: base()
		{ ClearValues(); }

		internal SelectionChangedEventArgs(TextView view, SourceRange oldRange, SourceRange newRange, bool anchorIsAtStart, SelectionChangedReason reason)
			: base()
		{ SetValues(view, oldRange, newRange, anchorIsAtStart, reason); }

		internal void ClearValues()
		{
			_TextView = null;
			_OldRange = SourceRange.Empty;
			_NewRange = SourceRange.Empty;
			_AnchorIsAtStart = false;
			_Reason = SelectionChangedReason.Unknown;
		}

		internal void SetValues(TextView view, SourceRange oldRange, SourceRange newRange, bool anchorIsAtStart, SelectionChangedReason reason)
		{
			_TextView = view;
			_OldRange = oldRange;
			_NewRange = newRange;
			_AnchorIsAtStart = anchorIsAtStart;
			_Reason = reason;
		}

		public TextView TextView
		{ get { return _TextView; } }

		public SourceRange OldRange
		{ get { return _OldRange; } }

		public SourceRange NewRange
		{ get { return _NewRange; } }

		public bool AnchorIsAtStart
		{ get { return _AnchorIsAtStart; } }

		/// <summary>
		/// This is only the negation of the stored flag, so a cleared instance reports the anchor
		/// at the end.
		/// </summary>
		public bool AnchorIsAtEnd
		{ get { return !_AnchorIsAtStart; } }

		public SelectionChangedReason Reason
		{ get { return _Reason; } }
	}
}
