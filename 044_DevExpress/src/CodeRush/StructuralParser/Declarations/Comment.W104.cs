namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Comment
	{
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
}
