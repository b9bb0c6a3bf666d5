namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// How an adornment's span follows edits at its edges: EdgeExclusive doesn't grow at either edge,
	/// EdgeInclusive grows at both, ExtendAfter grows at its end only, Grow at its start only, and
	/// Exact keeps the characters it had.
	/// </summary>
	public enum TextSpanTrackingMode {
		EdgeExclusive,
		EdgeInclusive,
		ExtendAfter,
		Grow,
		Exact
	}
}
