namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Comment : IComments
	{
		/// <summary>
		/// The first and the last comment of the block this one is in: the single-line comments that
		/// follow one another as siblings on lines next to each other (this comment alone when no
		/// other is connected to it).
		/// </summary>
		public void GetFirstAndLastConnectedComments(out Comment first, out Comment last)
		{
			first = this;
			for (Comment previous = first.ConnectedSibling(first.PreviousSibling, -1); previous != null; previous = first.ConnectedSibling(first.PreviousSibling, -1))
				first = previous;
			last = this;
			for (Comment next = last.ConnectedSibling(last.NextSibling, 1); next != null; next = last.ConnectedSibling(last.NextSibling, 1))
				last = next;
		}
		/// <summary>The sibling when it is a single-line comment on the line <paramref name="lineDelta"/> from this single-line comment's.</summary>
		Comment ConnectedSibling(LanguageElement sibling, int lineDelta)
		{
			Comment comment = sibling as Comment;
			if (comment == null || CommentType != CommentType.SingleLine || comment.CommentType != CommentType.SingleLine)
				return null;
			return comment.StartLine == StartLine + lineDelta ? comment : null;
		}

		/// <summary>The single-line comment on the next line that is the next sibling of this single-line comment (the next of its connected block); null when none.</summary>
		public Comment NextConnectedComment
		{
			get { return ConnectedSibling(NextSibling, 1); }
		}
		/// <summary>The single-line comment on the line before that is the previous sibling of this single-line comment; null when none.</summary>
		public Comment PreviousConnectedComment
		{
			get { return ConnectedSibling(PreviousSibling, -1); }
		}
	}

	/// <summary>A comment among the elements of code (introduce parameter object passes over them in a method's body).</summary>
	public interface IComments : IElement
	{
	}
}
