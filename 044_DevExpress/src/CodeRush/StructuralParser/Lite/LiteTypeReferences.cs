using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A type reference that stands in, somewhere else, for a type reference of the code (the
	/// type of a parameter, the created type of an object creation): it answers as that reference
	/// and resolves where that reference is written (its resolve point). A type already resolved
	/// by the caller can be given as ResolvedType.
	/// </summary>
	[Serializable]
	class LiteTypeReferenceExpressionWrapper : LiteTypeReferenceExpression, IHasResolvePoint
	{
		ITypeReferenceExpression _Type;
		[NonSerialized]
		IElement _ResolvePoint;
		[NonSerialized]
		IElement _ResolvedType;

		public LiteTypeReferenceExpressionWrapper()
		{
		}
		public LiteTypeReferenceExpressionWrapper(ITypeReferenceExpression type)
		{
			_Type = type;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTypeReferenceExpressionWrapper wrapper = source as LiteTypeReferenceExpressionWrapper;
			if (wrapper == null)
				return;
			_Type = wrapper._Type;
			_ResolvePoint = wrapper._ResolvePoint;
			_ResolvedType = wrapper._ResolvedType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTypeReferenceExpressionWrapper result = new LiteTypeReferenceExpressionWrapper();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>The given resolved type when there is one; else the wrapped reference, resolved where it stands.</summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (_ResolvedType != null)
				return _ResolvedType;
			if (resolver == null)
				return null;
			if (_Type != null)
				return _Type.Resolve(resolver);
			return resolver.Resolve((ITypeReferenceExpression)this);
		}
		/// <summary>The wrapped reference stays with its own parent; it is not taken over.</summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		/// <summary>The wrapped reference is written as a detached copy when it is a lite one.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement wrapped = _Type as LiteElement;
			LiteElement.Write(writer, wrapped == null ? null : wrapped.Clone());
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Type = LiteElement.Read(reader, FirstSourceFile) as ITypeReferenceExpression;
		}

		/// <summary>The wrapped reference; null for a wrapper made for a resolve point alone.</summary>
		public ITypeReferenceExpression WrappedType { get { return _Type; } }
		/// <summary>Where the type is resolved: set explicitly, else the wrapped reference itself.</summary>
		public IElement ResolvePoint
		{
			get { return _ResolvePoint ?? _Type; }
			set { _ResolvePoint = value; }
		}
		public IElement ResolvedType
		{
			get { return _ResolvedType; }
			set { _ResolvedType = value; }
		}
		public override string Name
		{
			get { return _Type != null ? _Type.Name : base.Name; }
			set { }
		}
		public override ITypeReferenceExpression BaseType { get { return _Type != null ? _Type.BaseType : null; } }
		public override TypeReferenceType TypeReferenceType { get { return _Type != null ? _Type.TypeReferenceType : base.TypeReferenceType; } }
		public override bool IsArrayType { get { return _Type != null && _Type.IsArrayType; } }
		public override int Rank { get { return _Type != null ? _Type.Rank : 0; } }
		public override bool IsPointerType { get { return _Type != null && _Type.IsPointerType; } }
		public override bool IsReferenceType { get { return _Type != null && _Type.IsReferenceType; } }
		public override ITypeReferenceExpressionCollection TypeArguments { get { return _Type != null ? _Type.TypeArguments : base.TypeArguments; } }
		public override IExpression Source { get { return _Type != null ? _Type.Source : null; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeReferenceExpression; } }
	}

	/// <summary>A pointer to a function, as a type (C++: int (*)(int)): the return type and the parameters.</summary>
	[Serializable]
	class LiteFunctionPointerTypeReference : LiteTypeReferenceExpression, IFunctionPointerTypeReference
	{
		LiteTypeReferenceExpression _ReturnType;
		IElementCollection _ParameterList;

		public LiteFunctionPointerTypeReference()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ReturnType != null)
				visitor.Visit(_ReturnType);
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
			if (_ReturnType != null)
				yield return _ReturnType;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFunctionPointerTypeReference pointer = source as LiteFunctionPointerTypeReference;
			if (pointer == null)
				return;
			if (pointer._ReturnType != null)
				SetReturnType(pointer._ReturnType.Clone(options) as LiteTypeReferenceExpression);
			if (pointer._ParameterList != null)
			{
				_ParameterList = pointer._ParameterList.DeepClone(options);
				SetParent(_ParameterList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _ReturnType)
				SetReturnType(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFunctionPointerTypeReference result = new LiteFunctionPointerTypeReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ReturnType);
			LiteElement.Write(writer, _ParameterList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetReturnType(LiteElement.Read(reader, FirstSourceFile) as LiteTypeReferenceExpression);
			ReadElements(ref _ParameterList, reader, FirstSourceFile);
		}
		public void SetReturnType(LiteTypeReferenceExpression returnType)
		{
			_ReturnType = returnType;
			if (_ReturnType != null)
				_ReturnType.SetParent(this);
		}
		public void AddParameter(IElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
		}
		/// <summary>A function pointer takes no type arguments.</summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
		}

		public ITypeReferenceExpression ReturnType { get { return _ReturnType; } }
		public IElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIElementCollection : _ParameterList; }
		}
		public override bool IsPointerType { get { return true; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.FunctionPointerTypeReference; } }
	}

	/// <summary>
	/// A field an ASP.NET page declares by a server control tag (&lt;asp:Button ID="b" runat="server"/&gt;):
	/// it keeps a link to the tag's variable and the tag's child elements.
	/// </summary>
	[Serializable]
	class LiteAspxFieldElement : LiteFieldElement
	{
		[NonSerialized]
		IElement _NodeLink;
		bool _IsRunAtServer;

		public LiteAspxFieldElement()
		{
		}
		public LiteAspxFieldElement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAspxFieldElement field = source as LiteAspxFieldElement;
			if (field == null)
				return;
			_NodeLink = field._NodeLink;
			_IsRunAtServer = field._IsRunAtServer;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAspxFieldElement result = new LiteAspxFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(_IsRunAtServer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_IsRunAtServer = reader.ReadBoolean();
		}

		/// <summary>The variable of the parsed page the field was made from; not kept in the cache.</summary>
		public IElement NodeLink
		{
			get { return _NodeLink; }
			set { _NodeLink = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsAspxTag { get { return true; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsRunAtServer
		{
			get { return _IsRunAtServer; }
			set { _IsRunAtServer = value; }
		}
	}
}
