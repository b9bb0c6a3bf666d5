using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element written in code (a declaration, a statement or an expression), as opposed to a file or project.</summary>
	[Serializable]
	public abstract partial class CodeElement : LanguageElement
	{
		XmlDocComment _DocComment;
		CommentCollection _Comments;
		/// <summary>The comment SetDocComment linked to the element, or null.</summary>
		protected XmlDocComment LinkedDocComment { get { return _DocComment; } }
		public void SetDocComment(XmlDocComment comment)
		{
			if (_DocComment != null && _DocComment.TargetNode == this)
				_DocComment.SetTarget(null);
			_DocComment = comment;
			if (comment != null)
				comment.SetTarget(this);
		}
		/// <summary>A clone has no documentation comment or bound comments of its own until they are set.</summary>
		protected override void ResetTreeLinks()
		{
			base.ResetTreeLinks();
			_DocComment = null;
			_Comments = null;
		}
		/// <summary>The comments bound to the element (SourceTreeCommenter), the doc comment left out.</summary>
		public CommentCollection Comments { get { return _Comments ?? (_Comments = new CommentCollection()); } }
		/// <summary>
		/// The XML documentation comment linked to the element, else the one standing just before it
		/// among the comments that precede it in the parent, or null. Members keep their link alone
		/// (AccessSpecifiedElement).
		/// </summary>
		public virtual XmlDocComment DocComment
		{
			get
			{
				if (_DocComment != null)
					return _DocComment;
				for (LanguageElement sibling = PreviousSibling; sibling != null && (sibling is Comment || !(sibling is CodeElement)); sibling = sibling.PreviousSibling)
					if (sibling is XmlDocComment)
						return (XmlDocComment)sibling;
				return null;
			}
		}
		/// <summary>Every expression within this element, parts and children, outer ones first (the element itself when it is one).</summary>
		public ExpressionCollection AllExpressions
		{
			get
			{
				List<Expression> result = new List<Expression>();
				AddExpressions(this, result);
				return new ExpressionCollection(result);
			}
		}
		static void AddExpressions(LanguageElement element, List<Expression> result)
		{
			Expression expression = element as Expression;
			if (expression != null)
				result.Add(expression);
			for (int i = 0; i < element.DetailNodeCount; i++)
			{
				LanguageElement detail = element.DetailNodes[i] as LanguageElement;
				if (detail != null)
					AddExpressions(detail, result);
			}
			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement child = element.Nodes[i] as LanguageElement;
				if (child != null)
					AddExpressions(child, result);
			}
		}
		/// <summary>The attribute sections ([A, B]) written before the element, in order.</summary>
		public LanguageElementCollection AttributeSections
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is AttributeSection)
						result.Add(DetailNodes[i]);
				return result;
			}
		}
		public int AttributeSectionsCount { get { return AttributeSections.Count; } }
		public void AddAttributeSection(AttributeSection section)
		{
			AddDetailNode(section);
		}
		/// <summary>
		/// Replaces the element's attribute sections by the given ones (null leaves none); attributes
		/// given without a section (as the converters build them) go into one new section.
		/// </summary>
		public void SetAttributes(LanguageElementCollection attributeSections)
		{
			foreach (LanguageElement section in AttributeSections)
				RemoveDetailNode(section);
			if (attributeSections == null)
				return;
			AttributeSection looseAttributes = null;
			foreach (LanguageElement element in attributeSections)
			{
				AttributeSection attributeSection = element as AttributeSection;
				if (attributeSection != null)
					AddAttributeSection(attributeSection);
				else if (element is Attribute)
				{
					if (looseAttributes == null)
						AddAttributeSection(looseAttributes = new AttributeSection());
					looseAttributes.AddAttribute((Attribute)element);
				}
			}
		}
		/// <summary>The attributes of all the element's attribute sections, in order.</summary>
		public DeclarationElementCollection Attributes
		{
			get
			{
				DeclarationElementCollection result = new DeclarationElementCollection();
				foreach (AttributeSection section in AttributeSections)
					result.AddRange(section.AttributeCollection);
				return result;
			}
		}
		public int AttributeCount { get { return Attributes.Count; } }
	}
}
