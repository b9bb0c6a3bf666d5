namespace DevExpress.CodeRush.Text {
	public partial class TagText {
		/// <summary>No tag found: it starts and ends before the text (reorder parameters' tag lookups start from it).</summary>
		public static readonly TagText Empty = new TagText(-1, -1, string.Empty);

		/// <summary>True for Empty and any tag that stands nowhere in the text.</summary>
		public bool IsEmpty { get { return StartIndex < 0; } }
	}
}
