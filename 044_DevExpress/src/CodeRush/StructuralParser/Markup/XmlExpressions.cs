using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Which Visual Basic XML axis an element reference takes: x.&lt;name&gt; (Child) or x...&lt;name&gt; (Descendant).</summary>
	public enum XmlReferenceType : byte
	{
		Child,
		Descendant
	}

	/// <summary>A Visual Basic XML literal; its nodes are the XML nodes written in it.</summary>
	[Serializable]
	public class XmlExpression : Expression, IXmlExpression
	{
		public XmlExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlExpression; } }
	}

	/// <summary>
	/// x.&lt;name&gt; or x...&lt;name&gt;: the elements named Name among the children (or
	/// descendants) of the XML the qualifier yields.
	/// </summary>
	[Serializable]
	public class XmlElementReferenceExpression : ElementReferenceExpression, IXmlElementReferenceExpression
	{
		public XmlElementReferenceExpression()
		{
		}
		public XmlElementReferenceExpression(Expression source, string name, TextRange nameRange)
			: base(source, name, nameRange.ToSourceRange())
		{
			NameRange = nameRange.ToSourceRange();
		}
		public XmlElementReferenceExpression(Expression source, string name, TextRange nameRange, XmlReferenceType referenceType)
			: this(source, name, nameRange)
		{
			XmlReferenceType = referenceType;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlElementReferenceExpression; } }
		public XmlReferenceType XmlReferenceType { get; set; }
	}

	/// <summary>x.@name: the value of the attribute Name of the XML element the qualifier yields.</summary>
	[Serializable]
	public class XmlAttributeReferenceExpression : ElementReferenceExpression, IXmlAttributeReferenceExpression
	{
		public XmlAttributeReferenceExpression()
		{
		}
		public XmlAttributeReferenceExpression(Expression source, string name, TextRange nameRange)
			: base(source, name, nameRange.ToSourceRange())
		{
			NameRange = nameRange.ToSourceRange();
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlAttributeReferenceExpression; } }
	}

	/// <summary>GetXmlNamespace(prefix): a call whose one argument is the prefix.</summary>
	[Serializable]
	public class GetXmlNamespaceOperator : MethodCallExpression, IGetXmlNamespaceOperator
	{
		public GetXmlNamespaceOperator()
		{
			Name = "GetXmlNamespace";
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.GetXmlNamespaceOperator; } }
	}

	/// <summary>
	/// A XAML markup extension: {Qualifier arguments, Name=value...}. The qualifier names the
	/// extension's type (Binding, StaticResource); Arguments are the positional arguments and
	/// Initializers the Name=value pairs.
	/// </summary>
	[Serializable]
	public class MarkupExtensionExpression : Expression, IMarkupExtensionExpression
	{
		Expression _Qualifier;
		ExpressionCollection _Arguments;
		ExpressionCollection _Initializers;

		public MarkupExtensionExpression()
		{
			_Arguments = CreateOwnedList<ExpressionCollection>();
			_Initializers = CreateOwnedList<ExpressionCollection>();
		}
		public MarkupExtensionExpression(Expression qualifier)
			: this()
		{
			Qualifier = qualifier;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MarkupExtensionExpression; } }
		public override string Name
		{
			get { return _Qualifier != null ? _Qualifier.Name : base.Name; }
			set { base.Name = value; }
		}
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetOwnedPart(ref _Qualifier, value); }
		}
		public ExpressionCollection Arguments
		{
			get { return _Arguments; }
			set { FillOwnedList(_Arguments, value); }
		}
		public ExpressionCollection Initializers
		{
			get { return _Initializers; }
			set { FillOwnedList(_Initializers, value); }
		}
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				_Arguments.Add(argument);
		}
		public void AddInitializer(Expression initializer)
		{
			if (initializer != null)
				_Initializers.Add(initializer);
		}
		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Qualifier);
			foreach (Expression argument in _Arguments)
				parts.Add(argument);
			foreach (Expression initializer in _Initializers)
				parts.Add(initializer);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Qualifier == oldElement)
				_Qualifier = newElement as Expression;
			int index = _Arguments.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Arguments, index, newElement as Expression);
			index = _Initializers.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Initializers, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MarkupExtensionExpression markup = source as MarkupExtensionExpression;
			_Qualifier = markup == null ? null : GetClonedNode(markup, markup._Qualifier) as Expression;
			_Arguments = CloneOwnedList(markup, markup == null ? null : markup._Arguments);
			_Initializers = CloneOwnedList(markup, markup == null ? null : markup._Initializers);
		}
		IExpression IMarkupExtensionExpression.Qualifier { get { return _Qualifier; } }
		IExpressionCollection IMarkupExtensionExpression.Arguments { get { return _Arguments; } }
		IExpressionCollection IMarkupExtensionExpression.Initializers { get { return _Initializers; } }
		IExpressionCollection IWithArguments.Args { get { return _Arguments; } }
		IExpression IWithSource.Source { get { return _Qualifier; } }
	}
}
