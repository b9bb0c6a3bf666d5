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
		UserMarker = Standard
	}
}
