namespace DevExpress.CodeRush.Core {
	public interface ILinkClient {
		/// <summary>
		/// position is where ch would be inserted into text.
		/// </summary>
		bool IsValidInsert(char ch, string text, int position);
		/// <summary>
		/// Returns the index of the first character that is not valid in text.
		/// </summary>
		int GetFirstInvaldCharIndex(string text);
		/// <summary>
		/// Both out parameters give the part of text that holds valid characters.
		/// </summary>
		void GetValidTextBounds(string text, out int start, out int end);
	}
}
