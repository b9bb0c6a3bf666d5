using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element of a parsed CSS style sheet. Name is the text the element stands for. Parts an
	/// element keeps in lists of its own (a rule's selectors, a declaration's values) are also its
	/// detail nodes, so walks, clones and replacements see them.
	/// </summary>
	[Serializable]
	public abstract class BaseCssElement : LanguageElement, ICssElement
	{
		protected BaseCssElement()
		{
		}
		protected BaseCssElement(string name)
		{
			Name = name ?? string.Empty;
		}
		protected void AddPart(NodeList list, BaseCssElement part)
		{
			if (part == null)
				return;
			list.Add(part);
			AddDetailNode(part);
		}
		/// <summary>For a clone: fills the list with the clone's copies of the source list's parts.</summary>
		protected void CloneParts(BaseCssElement source, NodeList sourceList, NodeList list)
		{
			list.Clear();
			if (sourceList == null)
				return;
			foreach (LanguageElement part in sourceList)
			{
				LanguageElement copy = GetClonedNode(source, part);
				if (copy != null)
					list.Add(copy);
			}
		}
		protected static void ReplacePart(NodeList list, LanguageElement oldElement, LanguageElement newElement)
		{
			int index = list.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement == null)
				list.RemoveAt(index);
			else
				list[index] = newElement;
		}
	}

	public class CssSelectorCollection : NodeList, ICssSelectorCollection
	{
		public new CssSelector this[int index] { get { return base[index] as CssSelector; } }
		ICssSelector ICssSelectorCollection.this[int index] { get { return this[index]; } }
	}
	public class CssPropertyDeclarationCollection : NodeList, ICssPropertyDeclarationCollection
	{
		public new CssPropertyDeclaration this[int index] { get { return base[index] as CssPropertyDeclaration; } }
		ICssPropertyDeclaration ICssPropertyDeclarationCollection.this[int index] { get { return this[index]; } }
	}
	public class CssTermCollection : NodeList, ICssTermCollection
	{
		public new CssTerm this[int index] { get { return base[index] as CssTerm; } }
		ICssTerm ICssTermCollection.this[int index] { get { return base[index] as ICssTerm; } }
	}
	public class CssElementCollection : NodeList, ICssElementCollection
	{
		public CssElementCollection()
		{
		}
		public CssElementCollection(ICollection elements)
			: base(elements)
		{
		}
		public new CssTerm this[int index] { get { return base[index] as CssTerm; } }
		ICssElement ICssElementCollection.this[int index] { get { return base[index] as ICssElement; } }
	}

	/// <summary>A whole style sheet; its nodes are its rules, directives and comment tags, in order.</summary>
	[Serializable]
	public class CssStyleSheet : BaseCssElement, ICssStyleSheet
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssStyleSheet; } }
		ICssElementCollection ICssStyleSheet.CssElements { get { return new CssElementCollection(Nodes); } }
	}

	/// <summary>A rule: selectors { properties }.</summary>
	[Serializable]
	public class CssStyleRule : BaseCssElement, ICssStyleRule
	{
		CssSelectorCollection _Selectors = new CssSelectorCollection();
		CssPropertyDeclarationCollection _Properties = new CssPropertyDeclarationCollection();

		public override LanguageElementType ElementType { get { return LanguageElementType.CssStyleRule; } }
		public CssSelectorCollection Selectors { get { return _Selectors; } }
		public int SelectorCount { get { return _Selectors.Count; } }
		public CssPropertyDeclarationCollection Properties { get { return _Properties; } }
		public int PropertyCount { get { return _Properties.Count; } }
		public void AddSelector(CssSelector selector)
		{
			AddPart(_Selectors, selector);
		}
		public void AddProperty(CssPropertyDeclaration property)
		{
			AddPart(_Properties, property);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplacePart(_Selectors, oldElement, newElement as CssSelector);
			ReplacePart(_Properties, oldElement, newElement as CssPropertyDeclaration);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssStyleRule rule = source as CssStyleRule;
			_Selectors = new CssSelectorCollection();
			_Properties = new CssPropertyDeclarationCollection();
			if (rule == null)
				return;
			CloneParts(rule, rule._Selectors, _Selectors);
			CloneParts(rule, rule._Properties, _Properties);
		}
		ICssSelectorCollection ICssStyleRule.Selectors { get { return _Selectors; } }
		ICssPropertyDeclarationCollection ICssStyleRule.Properties { get { return _Properties; } }
	}

	/// <summary>@page { properties }</summary>
	[Serializable]
	public class CssPageStyle : BaseCssElement, ICssPageStyle
	{
		CssPropertyDeclarationCollection _Properties = new CssPropertyDeclarationCollection();

		public override LanguageElementType ElementType { get { return LanguageElementType.CssPageStyle; } }
		public CssPropertyDeclarationCollection Properties { get { return _Properties; } }
		public int PropertyCount { get { return _Properties.Count; } }
		public void AddProperty(CssPropertyDeclaration property)
		{
			AddPart(_Properties, property);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplacePart(_Properties, oldElement, newElement as CssPropertyDeclaration);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssPageStyle page = source as CssPageStyle;
			_Properties = new CssPropertyDeclarationCollection();
			if (page != null)
				CloneParts(page, page._Properties, _Properties);
		}
		ICssPropertyDeclarationCollection ICssPageStyle.Properties { get { return _Properties; } }
	}

	/// <summary>name: values [!important]; IsEqual where name and values are separated by '=' rather than ':'.</summary>
	[Serializable]
	public class CssPropertyDeclaration : BaseCssElement, ICssPropertyDeclaration
	{
		CssTermCollection _Values = new CssTermCollection();

		public CssPropertyDeclaration()
		{
		}
		public CssPropertyDeclaration(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssPropertyDeclaration; } }
		public bool IsEqual { get; set; }
		public bool IsImportant { get; set; }
		public CssTermCollection Values { get { return _Values; } }
		public int ValuesCount { get { return _Values.Count; } }
		public void AddValue(BaseCssElement value)
		{
			AddPart(_Values, value);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplacePart(_Values, oldElement, newElement as BaseCssElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssPropertyDeclaration property = source as CssPropertyDeclaration;
			_Values = new CssTermCollection();
			if (property != null)
				CloneParts(property, property._Values, _Values);
		}
		ICssTermCollection ICssPropertyDeclaration.Values { get { return _Values; } }
	}

	/// <summary>
	/// A simple selector (Name is its text without the '.' or '#'); the next simple selector of a
	/// compound selector is its ChildSelector, so Ancestor is the selector it follows.
	/// </summary>
	[Serializable]
	public class CssSelector : BaseCssElement, ICssSelector
	{
		CssSelector _ChildSelector;

		public CssSelector()
		{
		}
		public CssSelector(string name, CssSelectorType selectorType)
			: base(name)
		{
			SelectorType = selectorType;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssSelector; } }
		public virtual CssSelectorType SelectorType { get; set; }
		public CssSelector ChildSelector
		{
			get { return _ChildSelector; }
			set { SetChildSelector(value); }
		}
		public CssSelector Ancestor { get { return Parent as CssSelector; } }
		public void SetChildSelector(CssSelector childSelector)
		{
			if (_ChildSelector == childSelector)
				return;
			if (_ChildSelector != null)
				RemoveDetailNode(_ChildSelector);
			_ChildSelector = childSelector;
			if (childSelector != null)
				AddDetailNode(childSelector);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_ChildSelector == oldElement)
				_ChildSelector = newElement as CssSelector;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssSelector selector = source as CssSelector;
			_ChildSelector = selector == null ? null : GetClonedNode(selector, selector._ChildSelector) as CssSelector;
		}
		ICssSelector ICssSelector.Ancestor { get { return Ancestor; } }
		ICssSelector ICssSelector.ChildSelector { get { return _ChildSelector; } }
	}

	/// <summary>[name], [name=value], [name~=value]...; Name is the attribute's name.</summary>
	[Serializable]
	public class CssAttributeSelector : CssSelector, ICssAttributeSelector
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssAttributeSelector; } }
		public string Value { get; set; }
		public AttributeSelectorEqualityType EqualityType { get; set; }
		/// <summary>True where the value is written in quotes.</summary>
		public bool IsStringValue { get; set; }
	}

	/// <summary>:name, a pseudo-class or pseudo-element.</summary>
	[Serializable]
	public class CssPseudoSelector : CssSelector, ICssPseudoSelector
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssPseudoSelector; } }
		public CssPseudoClassType PseudoClassType { get; set; }
	}

	/// <summary>:name(param).</summary>
	[Serializable]
	public class CssPseudoFunctionSelector : CssPseudoSelector, ICssPseudoFunctionSelector
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssPseudoFunctionSelector; } }
		public string Param { get; set; }
	}

	/// <summary>@charset "name";</summary>
	[Serializable]
	public class CssCharsetDeclaration : BaseCssElement, ICssCharsetDeclaration
	{
		public CssCharsetDeclaration()
		{
		}
		public CssCharsetDeclaration(string charset)
		{
			Charset = charset;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssCharsetDeclaration; } }
		public string Charset { get; set; }
	}

	/// <summary>@import source [media types];</summary>
	[Serializable]
	public class CssImportDirective : BaseCssElement, ICssImportDirective
	{
		List<string> _SupportedMediaTypes = new List<string>();

		public override LanguageElementType ElementType { get { return LanguageElementType.CssImportDirective; } }
		public string Source { get; set; }
		public List<string> SupportedMediaTypes { get { return _SupportedMediaTypes; } }
		public int SupportedMediaTypesCount { get { return _SupportedMediaTypes.Count; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssImportDirective directive = source as CssImportDirective;
			_SupportedMediaTypes = directive == null ? new List<string>() : new List<string>(directive._SupportedMediaTypes);
		}
		IList<string> ICssImportDirective.SupportedMediaTypes { get { return _SupportedMediaTypes; } }
	}

	/// <summary>@media types { rules }: the rules are its nodes.</summary>
	[Serializable]
	public class CssMediaDirective : BaseCssElement, ICssMediaDirective
	{
		List<string> _MediaTypes = new List<string>();

		public override LanguageElementType ElementType { get { return LanguageElementType.CssMediaDirective; } }
		public List<string> MediaTypes { get { return _MediaTypes; } }
		public int MediaTypesCount { get { return _MediaTypes.Count; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssMediaDirective directive = source as CssMediaDirective;
			_MediaTypes = directive == null ? new List<string>() : new List<string>(directive._MediaTypes);
		}
		IList<string> ICssMediaDirective.MediaTypes { get { return _MediaTypes; } }
	}

	/// <summary>An HTML comment tag (&lt;!-- or --&gt;) in a style sheet.</summary>
	[Serializable]
	public class CssCommentTag : BaseCssElement, ICssCommentTag
	{
		public CssCommentTag()
		{
		}
		public CssCommentTag(CssCommentTagKind kind)
			: base(kind == CssCommentTagKind.Open ? "<!--" : "-->")
		{
			Kind = kind;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssCommentTag; } }
		public CssCommentTagKind Kind { get; set; }
	}

	/// <summary>A term of a property value, with the delimiter and sign written before it.</summary>
	[Serializable]
	public abstract class CssTerm : BaseCssElement, ICssTerm
	{
		protected CssTerm()
		{
		}
		protected CssTerm(string name)
			: base(name)
		{
		}
		public ExpressionDelimiter Delimiter { get; set; }
		public PrecedingSign Sign { get; set; }
	}

	/// <summary>A parenthesized term.</summary>
	[Serializable]
	public class CssExpression : CssTerm, ICssExpression
	{
		BaseCssElement _PrimitiveValue;

		public override LanguageElementType ElementType { get { return LanguageElementType.CssExpression; } }
		public BaseCssElement PrimitiveValue
		{
			get { return _PrimitiveValue; }
			set
			{
				if (_PrimitiveValue == value)
					return;
				if (_PrimitiveValue != null)
					RemoveDetailNode(_PrimitiveValue);
				_PrimitiveValue = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_PrimitiveValue == oldElement)
				_PrimitiveValue = newElement as BaseCssElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssExpression expression = source as CssExpression;
			_PrimitiveValue = expression == null ? null : GetClonedNode(expression, expression._PrimitiveValue) as BaseCssElement;
		}
		ICssTerm ICssExpression.PrimitiveValue { get { return _PrimitiveValue as ICssTerm; } }
	}

	/// <summary>name(parameters), as rgb(0, 0, 0) or url(...) written as a function.</summary>
	[Serializable]
	public class CssFunctionReference : CssTerm, ICssFunctionReference
	{
		CssTermCollection _Parameters = new CssTermCollection();

		public CssFunctionReference()
		{
		}
		public CssFunctionReference(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssFunctionReference; } }
		public CssTermCollection Parameters { get { return _Parameters; } }
		public int ParametersCount { get { return _Parameters.Count; } }
		public void AddParameter(BaseCssElement parameter)
		{
			AddPart(_Parameters, parameter);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplacePart(_Parameters, oldElement, newElement as BaseCssElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssFunctionReference function = source as CssFunctionReference;
			_Parameters = new CssTermCollection();
			if (function != null)
				CloneParts(function, function._Parameters, _Parameters);
		}
		ICssTermCollection ICssFunctionReference.Parameters { get { return _Parameters; } }
	}

	/// <summary>A keyword or other identifier term (bold, auto).</summary>
	[Serializable]
	public class CssIdentifierReference : CssTerm, ICssIdentifierReference
	{
		public CssIdentifierReference()
		{
		}
		public CssIdentifierReference(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssIdentifierReference; } }
	}

	/// <summary>#rgb or #rrggbb; Name is the text as written.</summary>
	[Serializable]
	public class CssColorReference : CssTerm, ICssColorReference
	{
		public CssColorReference()
		{
		}
		public CssColorReference(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssColorReference; } }
	}

	/// <summary>A quoted string; Value is its text without the quotes.</summary>
	[Serializable]
	public class CssStringLiteral : CssTerm, ICssStringLiteral
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssStringLiteral; } }
		public string Value { get; set; }
	}

	/// <summary>url(...); URI is the address between the parentheses.</summary>
	[Serializable]
	public class CssURIReference : CssTerm, ICssURIReference
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssURI; } }
		public string URI { get; set; }
	}

	/// <summary>A number; Value is the decimal it reads as.</summary>
	[Serializable]
	public class CssNumberLiteral : CssTerm, ICssNumberLiteral
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssNumberLiteral; } }
		public object Value { get; set; }
	}

	/// <summary>A number with a unit: 5px, 10deg.</summary>
	[Serializable]
	public abstract class CssMeasuredNumber : CssNumberLiteral, ICssMeasuredNumber
	{
		public CssMeasureUnit Unit { get; set; }
	}

	[Serializable]
	public class CssLengthLiteral : CssMeasuredNumber, ICssLengthLiteral
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssLengthLiteral; } }
	}

	[Serializable]
	public class CssPercentLiteral : CssMeasuredNumber, ICssPercentLiteral
	{
		public CssPercentLiteral()
		{
			Unit = CssMeasureUnit.Percents;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssPercentLiteral; } }
	}

	[Serializable]
	public class CssAngleLiteral : CssMeasuredNumber, ICssAngleLiteral
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssAngleLiteral; } }
	}

	[Serializable]
	public class CssTimeLiteral : CssMeasuredNumber, ICssTimeLiteral
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssTimeLiteral; } }
	}

	[Serializable]
	public class CssFrequencyLiteral : CssMeasuredNumber, ICssFrequencyLiteral
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.CssFrequencyLiteral; } }
	}
}
