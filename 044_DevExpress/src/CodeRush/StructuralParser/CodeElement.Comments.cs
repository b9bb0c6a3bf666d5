using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Where a comment attached to an element stands relative to it.</summary>
	public enum SupportElementPosition
	{
		/// <summary>On the element's first line, before it.</summary>
		Before,
		/// <summary>On the lines before the element.</summary>
		Preceding,
		/// <summary>On the element's last line, after it.</summary>
		After,
		/// <summary>At the bottom of the element's block.</summary>
		Bottom
	}

	public partial class Comment
	{
		/// <summary>Where the comment stands relative to the element it is attached to.</summary>
		public SupportElementPosition Position { get; set; }
	}

	public abstract partial class CodeElement
	{
		public int CommentCount { get { return _Comments == null ? 0 : _Comments.Count; } }

		/// <summary>Attaches the comment to the element.</summary>
		public void AddCommentNode(Comment comment)
		{
			if (comment == null)
				return;
			Comments.Add(comment);
			comment.SetTarget(this);
		}
	}
}
