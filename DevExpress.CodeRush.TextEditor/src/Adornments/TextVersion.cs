namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The text after the last edit (Current) or just before it (Previous).</summary>
	public enum TextVersion {
		Current,
		Previous
	}
}
