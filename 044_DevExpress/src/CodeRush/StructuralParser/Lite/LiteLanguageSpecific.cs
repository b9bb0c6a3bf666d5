using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A named C++ template parameter (int N = 5).</summary>
	[Serializable]
	class LiteNamedTemplateParameterElement : LiteTemplateParameterElement
	{
		public LiteNamedTemplateParameterElement()
		{
		}
		public LiteNamedTemplateParameterElement(string name, LiteExpression defaultValue)
			: base(name, defaultValue)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNamedTemplateParameterElement result = new LiteNamedTemplateParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NamedTemplateParam; } }
	}

	/// <summary>A C++ template type parameter (class T = int).</summary>
	[Serializable]
	class LiteClassTemplateParameterElement : LiteTemplateParameterElement
	{
		public LiteClassTemplateParameterElement()
		{
		}
		public LiteClassTemplateParameterElement(string name, LiteExpression defaultValue)
			: base(name, defaultValue)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteClassTemplateParameterElement result = new LiteClassTemplateParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ClassTemplateParam; } }
	}

	/// <summary>A C++ template template parameter (template&lt;class U&gt; class C), with its own parameters.</summary>
	[Serializable]
	class LiteNestedTemplateParameterElement : LiteTemplateParameterElement
	{
		IElementCollection _ParameterList;

		public LiteNestedTemplateParameterElement()
		{
		}
		public LiteNestedTemplateParameterElement(string name, LiteExpression defaultValue)
			: base(name, defaultValue)
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteNestedTemplateParameterElement nested = source as LiteNestedTemplateParameterElement;
			if (nested == null || nested._ParameterList == null)
				return;
			_ParameterList = nested._ParameterList.DeepClone(options);
			SetParent(_ParameterList);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNestedTemplateParameterElement result = new LiteNestedTemplateParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ParameterList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _ParameterList, reader, FirstFile as SourceFile);
		}
		public void AddParameter(LiteElement parameter)
		{
			if (parameter == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, parameter);
		}

		/// <summary>The parameters of the template the parameter stands for.</summary>
		public IElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIElementCollection : _ParameterList; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NestedTemplateParam; } }
	}

	/// <summary>A C++ qualified reference (Namespace::Member).</summary>
	[Serializable]
	class LiteCppQualifiedElementReferenceExpression : LiteQualifiedElementReferenceExpression
	{
		public LiteCppQualifiedElementReferenceExpression()
		{
		}
		public LiteCppQualifiedElementReferenceExpression(LiteExpression source, string name, bool isModified)
			: base(source, name, isModified)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCppQualifiedElementReferenceExpression result = new LiteCppQualifiedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CppQualifiedElementReference; } }
	}

	/// <summary>A member reached through a pointer (C++: p-&gt;Member).</summary>
	[Serializable]
	class LitePointerElementReference : LiteQualifiedElementReferenceExpression
	{
		public LitePointerElementReference()
		{
		}
		public LitePointerElementReference(LiteExpression source, string name, bool isModified)
			: base(source, name, isModified)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LitePointerElementReference result = new LitePointerElementReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PointerElementReference; } }
	}

	/// <summary>A reference to a member nested in a type (C++: Outer::Inner).</summary>
	[Serializable]
	class LiteQualifiedNestedReference : LiteQualifiedElementReferenceExpression, IQualifiedNestedReference
	{
		public LiteQualifiedNestedReference()
		{
		}
		public LiteQualifiedNestedReference(LiteExpression source, string name, bool isModified)
			: base(source, name, isModified)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQualifiedNestedReference result = new LiteQualifiedNestedReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedNestedReference; } }
	}

	/// <summary>The bounds written after a variable's name (Dim a(10, 5) As Integer).</summary>
	[Serializable]
	class LiteArrayNameModifier : LiteSolidElement, IArrayNameModifier
	{
		LiteExpressionCollection _SizeInitializers;

		public LiteArrayNameModifier()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_SizeInitializers != null)
				LiteModelUtils.VisitNodeList(_SizeInitializers, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_SizeInitializers != null)
				foreach (IElement initializer in _SizeInitializers)
					yield return initializer;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteArrayNameModifier modifier = source as LiteArrayNameModifier;
			if (modifier == null || modifier._SizeInitializers == null)
				return;
			_SizeInitializers = modifier._SizeInitializers.DeepClone(options) as LiteExpressionCollection;
			SetParent(_SizeInitializers);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_SizeInitializers, oldElement))
				LiteElementHelper.Replace(_SizeInitializers, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayNameModifier result = new LiteArrayNameModifier();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _SizeInitializers);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _SizeInitializers, reader, FirstSourceFile);
		}
		public void AddSizeInitializer(LiteExpression initializer)
		{
			if (initializer == null)
				return;
			if (_SizeInitializers == null)
				_SizeInitializers = new LiteExpressionCollection();
			LiteElementHelper.AddElement(this, _SizeInitializers, initializer);
		}

		public IExpressionCollection SizeInitializers
		{
			get { return _SizeInitializers == null ? EmptyLiteElements.EmptyIExpressionCollection : _SizeInitializers; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayNameModifier; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.UNDEFINED; } }
	}

	/// <summary>The source of a Visual Basic query (From x In items), with the other sources the query walks.</summary>
	[Serializable]
	class LiteQueryableCollectionReferenceExpression : LiteExpression, IQueryableCollectionReferenceExpression
	{
		LiteExpression _Expression;
		LiteExpressionCollection _AdditionalExpressions;

		public LiteQueryableCollectionReferenceExpression()
		{
		}
		public LiteQueryableCollectionReferenceExpression(LiteExpression expression)
		{
			SetExpression(expression);
		}

		void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_AdditionalExpressions != null)
				LiteModelUtils.VisitNodeList(_AdditionalExpressions, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_AdditionalExpressions != null)
				foreach (IElement expression in _AdditionalExpressions)
					yield return expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteQueryableCollectionReferenceExpression reference = source as LiteQueryableCollectionReferenceExpression;
			if (reference == null)
				return;
			if (reference._Expression != null)
				SetExpression(reference._Expression.Clone(options) as LiteExpression);
			if (reference._AdditionalExpressions != null)
			{
				_AdditionalExpressions = reference._AdditionalExpressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_AdditionalExpressions);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Expression)
				SetExpression(newElement as LiteExpression);
			else if (LiteElementHelper.Contains(_AdditionalExpressions, oldElement))
				LiteElementHelper.Replace(_AdditionalExpressions, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQueryableCollectionReferenceExpression result = new LiteQueryableCollectionReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>The queried source's type.</summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null || _Expression == null)
				return null;
			return _Expression.Resolve(resolver);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _AdditionalExpressions);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression(LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			ReadElements(ref _AdditionalExpressions, reader, FirstSourceFile);
		}
		public void AddAdditionalExpression(LiteExpression expression)
		{
			if (expression == null)
				return;
			if (_AdditionalExpressions == null)
				_AdditionalExpressions = new LiteExpressionCollection();
			LiteElementHelper.AddElement(this, _AdditionalExpressions, expression);
		}

		public IExpression Expression { get { return _Expression; } }
		public IExpressionCollection AdditionalExpressions
		{
			get { return _AdditionalExpressions == null ? EmptyLiteElements.EmptyIExpressionCollection : _AdditionalExpressions; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryableCollectionReferenceExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.QueryExpression; } }
	}
}
