namespace DevExpress.CodeRush.Text {
	/// <summary>
	/// A tagged span found in a text: its start and end index in the text with the tags removed,
	/// the text between the tags, and the parameters the tag carried, if any.
	/// </summary>
	public partial class TagText {
		public TagText(int startIndex, int endIndex, string text, params string[] parameters) {
			StartIndex = startIndex;
			EndIndex = endIndex;
			Text = text;
			Parameters = parameters != null && parameters.Length > 0 ? parameters : null;
		}

		public int StartIndex { get; private set; }
		public int EndIndex { get; private set; }
		public string Text { get; private set; }
		public string[] Parameters { get; private set; }
	}
}
