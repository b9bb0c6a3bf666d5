using System;

namespace DevExpress.CodeRush.Core {
  /// <summary>
	/// OR-able bitset of Hints enumerated in LineChangedHints class.
	///
	/// vsTextChangedCaretMoved indicates that the caret moved.
	/// Combine this flag with vsTextChangedReplaceAll to disable
	/// caption updates during complex edits like comment stream.
	/// Combine vsTextChangedMultiLine for the same effect.
	///
	/// vsTextChangedReplaceAll indicates a full file replace, so
	/// line/column information will be invalid. Combine
	/// vsTextChangedNoUpdate to disable caption updates.
	/// </summary>
  [Flags]
	public enum LineChangedHints {
		/// <summary>
		/// Each hint uses its own bit, so hints can be combined; for example, 12 is CaretMoved
		/// together with ReplaceAll.
		/// </summary>
		vsTextChangedMultiLine = 1,
		vsTextChangedSave = 2,
		vsTextChangedCaretMoved = 4,
		vsTextChangedReplaceAll = 8,
    vsTextChangedNewLine = 16,
    vsTextChangedFindStarting = 32
	}
}
