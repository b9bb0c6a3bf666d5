namespace DevExpress.CodeRush.Core{
	/// <summary>
	/// Standard is 0, which is the default value of this enum.
	/// </summary>
	public enum MarkerStyle{
		Standard,
		Transient,
		System,
		SystemHidden,
		Bookmark,
		// the marker engine's styles: a marker left at a member, one whose collect centres its line,
		// and one kept with the document that draws nothing
		Member,
		Sticky,
		Document,
		// a marker that stays until collected (the consolidation's return point)
		Persistent = Standard,
		/// <summary>The same as Standard: a marker the user drops.</summary>
		UserMarker = Standard,
		/// <summary>The small marker a refactoring leaves where it began: a standard marker.</summary>
		TinyCheck = Standard,
		/// <summary>A marker that draws nothing: as SystemHidden.</summary>
		Hidden = SystemHidden,
		/// <summary>A marker drawn in full where it is dropped: as Standard.</summary>
		Expanded = Standard,
		/// <summary>The marker a click on an identifier leaves where the jump began: as Standard.</summary>
		Beacon = Standard,
		/// <summary>The marker a refactoring leaves on the line where it took code away: as Standard.</summary>
		Line = Standard,
		/// <summary>The marker a refactoring leaves where the selection was before it moved code: as Standard.</summary>
		Selection = Standard,
		/// <summary>The marker a refactoring leaves at the element it changed, to come back to: as Standard.</summary>
		Reference = Standard,
		/// <summary>The style a marker gets when none is chosen: Standard.</summary>
		Default = Standard,
		/// <summary>The widen scope and promote to field markers: a bookmark, and a transient marker.</summary>
		Bookmark1 = Bookmark,
		T1 = Transient,
		/// <summary>The marker a refactoring leaves where the selection ended, to come back to: as Standard.</summary>
		SelectionEnd = Standard,
		/// <summary>The marker declare event handler leaves in the page it started from (with TrackLine): as Standard.</summary>
		Shared = Standard,
		TrackLine = Standard,
		/// <summary>The marker name anonymous type leaves where it started: a transient one.</summary>
		Soft = Transient,
		/// <summary>The marker create setter method leaves at the field it started from: as Standard.</summary>
		Error = Standard
	}
}
