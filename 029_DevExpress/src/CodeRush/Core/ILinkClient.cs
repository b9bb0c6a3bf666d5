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

	/// <summary>
	/// The link client of linked plain text (any character but carriage return and tab).
	/// </summary>
	public interface ITextLinkClient : ILinkClient {
	}
	/// <summary>
	/// The link client of linked type names, as a language defines them.
	/// </summary>
	public interface ITypeLinkClient : ILinkClient {
	}
	/// <summary>
	/// The link client of linked markup tag names; a tag link is type-aware (its client checks its characters).
	/// </summary>
	public interface ITagLinkClient : ITypeLinkClient {
	}
}
