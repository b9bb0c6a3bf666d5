using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region CaretMovedReason Enumeration
	/// <summary>
	/// Unknown is zero and is the value of an unset field.
	/// </summary>
	public enum CaretMovedReason { Unknown, MouseClick, TextChange, KeyboardNavigation, FormattingImplicit, EditPaste, EditUndoRedo,
		/// <summary>The caret moved with the text typed (a text change).</summary>
		CaretByTyping = TextChange,
		/// <summary>The caret moved through the document by navigation keys.</summary>
		CaretByDocumentNavigation = KeyboardNavigation,
		Mouse = MouseClick,
		/// <summary>The caret moved with text put in (015's doc comment painter).</summary>
		Insert = TextChange,
		/// <summary>No reason given: the unset value (011's selections keep their history on such moves).</summary>
		None = Unknown }
	#endregion
	#region CaretMovedSource Enumeration
	/// <summary>
	/// Obsolete duplicate with the same members in the same order, so numeric values match
	/// CaretMovedReason.
	/// </summary>
	[Obsolete("Use DevExpress.CodeRush.Core.CaretMovedReason")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CaretMovedSource { Unknown, MouseClick, TextChange, KeyboardNavigation }
	#endregion
}
