using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The kind of a comment.</summary>
	public enum CommentType
	{
		SingleLine,
		MultiLine,
		/// <summary>Not chosen: the code generator writes the language's default comment form.</summary>
		Undefined,
		/// <summary>An XML documentation comment (the comment painter leaves it out).</summary>
		XmlDoc,
		/// <summary>A comment standing for code in a preview ("selection goes here"): a single-line comment.</summary>
		Snippet = SingleLine,
		/// <summary>A single-line comment, as the call-parameter refactorings name it.</summary>
		OneLine = SingleLine,
		/// <summary>A single-line comment, as the parallel refactorings name it.</summary>
		Line = SingleLine,
		/// <summary>A plain single-line comment, one that can be connected to others on lines next to it (011's selections).</summary>
		Normal = SingleLine
	}

	/// <summary>A comment; Name holds its text without the comment marks.</summary>
	[Serializable]
	public partial class Comment : SupportElement
	{
		CommentType _CommentType;

		public Comment()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Comment; } }

		/// <summary>A multi-line comment whose closing mark is missing: it runs to the end of the text read.</summary>
		public bool IsUnfinished { get; set; }

		/// <summary>The offsets in the source text where the comment starts and ends.</summary>
		public int StartPos { get; set; }
		public int EndPos { get; set; }
		public CommentType CommentType { get { return _CommentType; } set { _CommentType = value; } }
		public void SetCommentType(CommentType commentType)
		{
			_CommentType = commentType;
		}
		/// <summary>Where the comment's text starts after its opener (2 for // and /*, 3 for /// and /**).</summary>
		public int TextStartOffset { get; private set; }
		public void SetTextStartOffset(int offset)
		{
			TextStartOffset = offset;
		}
	}

	/// <summary>An XML documentation comment (/// ...); its nodes are the XML elements of the comment.</summary>
	[Serializable]
	public class XmlDocComment : Comment
	{
		public XmlDocComment()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.XmlDocComment; } }
	}

	/// <summary>A preprocessor directive (#region, #define, #if ...): Name is what it names.</summary>
	[Serializable]
	public abstract class PreprocessorDirective : SupportElement
	{
	}

	/// <summary>
	/// A #region ... #endregion block: Name is the region's title, Range covers the region from
	/// #region to the end of #endregion; nested regions are its nodes.
	/// </summary>
	[Serializable]
	public partial class RegionDirective : PreprocessorDirective
	{
		public RegionDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.RegionDirective; } }

		/// <summary>The length of the closing directive's text (#endregion).</summary>
		public int EndTokenLength { get { return "#endregion".Length; } }
	}

	/// <summary>A list of comments, in order.</summary>
	[System.Serializable]
	public class CommentCollection : LanguageElementCollection
	{
		public new Comment this[int index]
		{
			get { return (Comment)base[index]; }
			set { base[index] = value; }
		}
	}
}
