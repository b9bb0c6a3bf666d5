using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Puts the comments a parse read into the tree: each goes into the innermost element whose
	/// range holds it, before the first child that starts after it, and is bound to the code
	/// element that follows it (an XML doc comment becomes that element's doc comment). Each
	/// placed comment follows the history given.
	/// </summary>
	public class SourceTreeCommenter
	{
		readonly DocumentHistorySlice _History;

		public SourceTreeCommenter(DocumentHistorySlice history)
		{
			_History = history;
		}

		/// <summary>Whether the comments are put in text order first.</summary>
		public bool UseSorting { get; set; }

		public void CommentNode(LanguageElement node, CommentCollection comments)
		{
			if (node == null || comments == null)
				return;
			ArrayList ordered = new ArrayList(comments);
			if (UseSorting)
				ordered.Sort(new StartComparer());
			foreach (Comment comment in ordered)
			{
				if (comment == null || comment.Parent != null)
					continue;
				SourcePoint start = comment.Range.Start;
				LanguageElement parent = node.GetChildAt(start) ?? node;
				int index = 0;
				while (index < parent.NodeCount && ((LanguageElement)parent.Nodes[index]).Range.Start <= start)
					index++;
				parent.InsertNode(index, comment);
				if (_History != null)
					comment.SetHistory(_History);
				Bind(comment, index + 1 < parent.NodeCount ? parent.Nodes[index + 1] as CodeElement : null);
			}
		}
		static void Bind(Comment comment, CodeElement target)
		{
			while (target is SupportElement)
				target = target.NextSibling as CodeElement;
			if (target == null)
				return;
			if (comment is XmlDocComment)
				target.SetDocComment((XmlDocComment)comment);
			else
			{
				comment.SetTarget(target);
				target.Comments.Add(comment);
			}
		}
		class StartComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LanguageElement)x).Range.Start.CompareTo(((LanguageElement)y).Range.Start);
			}
		}
	}
}
