namespace DevExpress.CodeRush.StructuralParser {
	public partial class ElementBuilder {
		/// <summary>A comment with the text (without comment marks), of the given kind.</summary>
		public virtual Comment BuildComment(string text, CommentType commentType) {
			Comment result = new Comment();
			result.Name = text ?? string.Empty;
			result.SetCommentType(commentType);
			return result;
		}
	}

	/// <summary>
	/// The builder of the markup languages (HTML and ASP.NET pages, XML, XAML, CSS): elements and
	/// comments of a page, CSS terms. The factory hands it out for those languages.
	/// </summary>
	public class AspElementBuilder : ElementBuilder {
		/// <summary>&lt;name&gt;, with an end tag (or empty, &lt;name /&gt;), added to the parent (or the top level).</summary>
		public HtmlElement AddHtmlElement(LanguageElement parent, string name, bool isEmptyTag, bool hasCloseTag) {
			HtmlElement element = name != null && name.IndexOf(':') > 0 ? new ServerControlElement(name) : new HtmlElement(name);
			element.HasCloseTag = hasCloseTag && !isEmptyTag;
			element.IsEmptyTag = isEmptyTag;
			return (HtmlElement)AddNode(parent, element);
		}
		/// <summary>&lt;!-- text --&gt;, added at the top level.</summary>
		public Comment AddHtmlComment(string text) {
			return (Comment)AddNode(null, BuildComment(text, CommentType.MultiLine));
		}
		/// <summary>A CSS function call (rgb(...)) with no arguments yet.</summary>
		public CssFunctionReference BuildCssFunctionReference(string name, ExpressionDelimiter delimiter, PrecedingSign sign) {
			CssFunctionReference result = new CssFunctionReference(name);
			result.Delimiter = delimiter;
			result.Sign = sign;
			return result;
		}
	}
}
