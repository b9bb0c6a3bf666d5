/*
 * A document change that replaces one range with new text, either in an open document through edit
 * points or as a FileChange for a file on disk. The range is kept both as a SourceRange and as two
 * edit points in the parent's document, and the Range getter refreshes the stored range from the
 * points when the two disagree. Execute sets the text directly or through a text expansion;
 * AddFileChanges emits a FileChange whose Order is the weight. The push flags decide whether each
 * edit point is pushable, and the Change overrides save and restore them.
 */
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class SetTextChange : Change {
		private EditPoint _StartPos;
		private EditPoint _EndPos;
		/// <summary>
		/// Last known range; the Range getter refreshes it from the edit points.
		/// </summary>
		private SourceRange _Range;
		private string _NewText;
		/// <summary>
		/// Distinct linked-identifier lists found in the original range, gathered once at
		/// construction.
		/// </summary>
		private System.Collections.ArrayList _ChangedLinkLists;
		/// <summary>
		/// Becomes both Data and Order of the emitted FileChange. It is 1 by default;
		/// IndentionSetTextChange uses 0 and 2 for its line breaks.
		/// </summary>
		private int _Weight;
		private bool _UseTextExpansion;

		/// <summary>
		/// Wanted pushability of the start and end edit points; the saved copies are the values
		/// RestoreDefaultPushOptions returns to.
		/// </summary>
		protected bool _PushStartBorder;
		protected bool _PushEndBorder;
		protected bool _SavedPushStartBorder;
		protected bool _SavedPushEndBorder;

		/// <summary>
		/// This constructor creates no edit points and leaves ChangedLinkLists null, so the change
		/// cannot execute until Range is assigned.
		/// </summary>
		public SetTextChange(DocChangeElement parent)
			: base(parent) {
			_StartPos = null;
			_EndPos = null;
			_NewText = string.Empty;
			_Weight = 1;
			SetDefaultPushOptions();
		}
		public SetTextChange(DocChangeElement parent, SourceRange range, string newText)
			: base(parent) {
			_NewText = newText;
			_Range = new SourceRange(range.Start, range.End);
			_Weight = 1;
			SetDefaultPushOptions();
			// Edit points are created before link lists are gathered. Both steps need
			// Parent.Document and do nothing useful without it.
			RestoreEditPoints(range);
			DefineChangedLinkLists(range);
		}

		private void SetDefaultPushOptions(){
			_PushStartBorder = true;
			_PushEndBorder = true;
			_SavedPushStartBorder = true;
			_SavedPushEndBorder = true;
		}

		/// <summary>
		/// An empty or single-point range has no linked identifiers to collect. Each list is kept
		/// once, even when several identifiers in the range belong to it.
		/// </summary>
		private void DefineChangedLinkLists(SourceRange range) {
			_ChangedLinkLists = new System.Collections.ArrayList();
			if (range == SourceRange.Empty || range.Start == range.End || Parent.Document == null) {
				return;
			}
			ILinkedIdentifier[] ids = CodeRush.LinkedIdentifiers.Find(Parent.Document, range);
			for (int i = 0; i < ids.Length; i++) {
				if (!_ChangedLinkLists.Contains(ids[i].List)) {
					_ChangedLinkLists.Add(ids[i].List);
				}
			}
		}
		/// <summary>
		/// Rebuilds the range from the edit points' line and offset. It is left unchanged while
		/// either point is missing or has no document.
		/// </summary>
		private void UpdateRange() {
			if (_StartPos == null || _StartPos.TextDocument == null || _EndPos == null || _EndPos.TextDocument == null) {
				return;
			}
			_Range = new SourceRange(_StartPos.Line, _StartPos.Offset, _EndPos.Line, _EndPos.Offset);
		}
		/// <summary>
		/// For an empty range, or without a document, both edit points are cleared and Range falls
		/// back on the stored value.
		/// </summary>
		private void RestoreEditPoints(SourceRange range) {
			if (range != SourceRange.Empty && Parent.Document != null) {
				_StartPos = CodeRush.EditPoints.New(Parent.Document, range.Start);
				_EndPos = CodeRush.EditPoints.New(Parent.Document, range.End);
				UpdatePushOptions();
				return;
			}
			_StartPos = null;
			_EndPos = null;
		}
		/// <summary>
		/// Does nothing until both edit points exist, so push flags set earlier take effect when
		/// the points are created.
		/// </summary>
		private void UpdatePushOptions() {
			if (_StartPos == null || _EndPos == null) {
				return;
			}
			if (PushStartBorder) {
				_StartPos.SetOption(EditPointOptions.Pushable, true);
			}
			else {
				_StartPos.SetOption(EditPointOptions.Pushable, false);
			}
			if (PushEndBorder) {
				_EndPos.SetOption(EditPointOptions.Pushable, true);
			}
			else {
				_EndPos.SetOption(EditPointOptions.Pushable, false);
			}
		}
		/// <summary>
		/// Moves existing edit points to the new range, creates them if they are missing, and
		/// clears them for an empty range.
		/// </summary>
		private void UpdatePoints(SourceRange range) {
			if (range != SourceRange.Empty) {
				if (_StartPos == null || _EndPos == null) {
					RestoreEditPoints(range);
					return;
				}
				_StartPos.Move(range.Start);
				_EndPos.Move(range.End);
				UpdatePushOptions();
				return;
			}
			_StartPos = null;
			_EndPos = null;
		}

		/// <summary>
		/// A disk change needs only a non-empty stored range. A document change needs both edit
		/// points to sit exactly on the stored range; otherwise Range refreshes from them.
		/// </summary>
		private bool RangeIsValid {
			get {
				if (Parent.IsDiscChange){
					return !_Range.IsEmpty;
				} else {
					return _StartPos != null && _EndPos != null && _StartPos.ToSourcePoint() == _Range.Start && _EndPos.ToSourcePoint() == _Range.End;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override SourceRange GetChangeRange() {
			return Range;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string GetChangeText() {
			return NewText;
		}

		/// <summary>
		/// Empty text over an empty range would change nothing, so it is refused, as are a missing
		/// document, an empty range and null text.
		/// </summary>
		protected virtual bool CanBeExecuted() {
			if (Parent.Document == null || Range == SourceRange.Empty || NewText == null) {
				return false;
			}
			if (Range.Start == Range.End && NewText == string.Empty) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Unlike CanBeExecuted, this needs no open document, so a FileChange can be formed for a
		/// file that is not loaded.
		/// </summary>
		protected virtual bool CanFormFileChange() {
			return Parent != null && !Range.IsEmpty && NewText != null;
		}

		public override void BindToCode() {
			RestoreEditPoints(_Range);
		}
		public override void ClearLinks() {
      SourceRange range = Range;
			if (Parent.Document == null || Range.Start.IsEmpty || Range.End.IsEmpty){
				return;
			}
			// LogicalRange is applied here just as Execute applies it before writing.
			range = range.LogicalRange;
			CodeRush.LinkedIdentifiers.BreakAllLinksInRange(Parent.Document, range);
		}
		public override System.Collections.ArrayList GetEditPoints() {
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			if (_StartPos != null) {
				result.Add(_StartPos);
			}
			if (_EndPos != null) {
				result.Add(_EndPos);
			}
			return result;
		}
		/// <summary>
		/// RestoreDefaultPushOptions returns to these saved flags, so saving after
		/// MakeTotallyPushable stores the all-pushable state.
		/// </summary>
		public override void SavePushOptions() {
			_SavedPushStartBorder = _PushStartBorder;
			_SavedPushEndBorder = _PushEndBorder;
		}
		public override void MakeTotallyPushable() {
			PushStartBorder = true;
			PushEndBorder = true;
		}
		public override void RestoreDefaultPushOptions() {
			PushStartBorder = _SavedPushStartBorder;
			PushEndBorder = _SavedPushEndBorder;
		}

		public override void Execute() {
			Execute(null);
		}
		public override void Execute(DocChangeContext context) {
			if (!CanBeExecuted()) {
				return;
			}
			// During the edit the start point is not pushable and the end point is, and the range
			// is read from the edit points rather than from _Range.
			_StartPos.SetOption(EditPointOptions.Pushable, false);
			_EndPos.SetOption(EditPointOptions.Pushable, true);
			SourceRange range = new SourceRange(_StartPos.ToSourcePoint(), _EndPos.ToSourcePoint());
			range = range.LogicalRange;
			try {
				// With text expansion, the old text is deleted and the new text goes in at the
				// range start through CodeRush.TextExpansions instead of SetText.
				if (!UseTextExpansion) {
					Parent.Document.SetText(range, NewText);
					return;
				}
				Parent.Document.DeleteText(range);
				CodeRush.TextExpansions.Insert(Parent.Document, range.Start, NewText);
			}
			finally {
				// The configured push flags are put back on the edit points even if the edit
				// throws.
				UpdatePushOptions();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void AddFileChanges(FileChangeCollection fileChanges, DocChangeContext context) {
			if (!CanFormFileChange()) {
				return;
			}
      // Range is read through the getter, so a document change reports the edit points' current
      // range.
      FileChange fileChange = new FileChange(Parent.DocumentFullName, Range, NewText);
			fileChange.Data = _Weight;
			fileChange.Order = _Weight;
			fileChanges.Add(fileChange);
		}

		internal int Weight {
			get { return _Weight; }
			set { _Weight = value; }
		}
		public SourceRange Range {
			get {
				if (RangeIsValid){
					return _Range;
				}
				UpdateRange();
				return _Range;
			}
			// Assigning an equal range does nothing; otherwise the edit points are moved or
			// rebuilt to match.
			set {
				if (_Range.Start == value.Start && _Range.End == value.End) {
					return;
				}
				_Range = value;
				UpdatePoints(_Range);
			}
		}
		public string NewText {
			get { return _NewText; }
			set {
				if (_NewText == value) {
					return;
				}
				_NewText = value;
			}
		}
		public System.Collections.ArrayList ChangedLinkLists {
			get { return _ChangedLinkLists; }
		}
		public bool UseTextExpansion {
			get { return _UseTextExpansion; }
			set { _UseTextExpansion = value; }
		}
		/// <summary>
		/// Each setter reapplies pushability to the live edit points at once.
		/// </summary>
		public bool PushStartBorder {
			get { return _PushStartBorder; }
			set {
				_PushStartBorder = value;
				UpdatePushOptions();
			}
		}
		public bool PushEndBorder {
			get { return _PushEndBorder; }
			set {
				_PushEndBorder = value;
				UpdatePushOptions();
			}
		}
	}
}
