namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class CodeElement
	{
		/// <summary>
		/// Attaches a support element to this element: an XML doc comment becomes its documentation
		/// (SetDocComment), another comment one of its comments (AddCommentNode). A clone of a member
		/// gets its original's doc comment back this way (push member down).
		/// </summary>
		public void AddSupportElement(SupportElement element)
		{
			XmlDocComment docComment = element as XmlDocComment;
			if (docComment != null)
				SetDocComment(docComment);
			else if (element is Comment)
				AddCommentNode((Comment)element);
		}
	}
}
