using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>TypeOf a Is T (Visual Basic): the tested expression and the type.</summary>
	[Serializable]
	class LiteTypeOfIsExpression : LiteExpression, ITypeOfIsExpression
	{
		LiteExpression _Expression;
		LiteTypeReferenceExpression _TypeReference;

		public LiteTypeOfIsExpression()
		{
		}
		public LiteTypeOfIsExpression(LiteExpression expression, LiteTypeReferenceExpression typeReference)
		{
			SetExpression(expression);
			SetTypeReference(typeReference);
		}

		void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		void SetTypeReference(LiteTypeReferenceExpression typeReference)
		{
			_TypeReference = typeReference;
			if (_TypeReference != null)
				_TypeReference.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_TypeReference != null)
				yield return _TypeReference;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTypeOfIsExpression typeOfIs = source as LiteTypeOfIsExpression;
			if (typeOfIs == null)
				return;
			if (typeOfIs._Expression != null)
				SetExpression(typeOfIs._Expression.Clone(options) as LiteExpression);
			if (typeOfIs._TypeReference != null)
				SetTypeReference(typeOfIs._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (oldElement == _Expression)
				SetExpression(newElement as LiteExpression);
			else if (oldElement == _TypeReference)
				SetTypeReference(newElement as LiteTypeReferenceExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTypeOfIsExpression result = new LiteTypeOfIsExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((ITypeOfIsExpression)this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _TypeReference);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression(LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			SetTypeReference(LiteElement.Read(reader, FirstSourceFile) as LiteTypeReferenceExpression);
		}

		public IExpression Expression { get { return _Expression; } }
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeOfIsExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.BinaryOperatorExpression; } }
	}

	/// <summary>One key of an orderby clause: the key expression and its direction.</summary>
	[Serializable]
	class LiteOrderingExpression : LiteQueryExpressionBase, IOrderingExpression
	{
		OrderingType _Order;
		LiteExpression _Ordering;

		public LiteOrderingExpression()
		{
		}
		public LiteOrderingExpression(OrderingType order, LiteExpression ordering)
		{
			_Order = order;
			SetOrdering(ordering);
		}

		void SetOrdering(LiteExpression ordering)
		{
			_Ordering = ordering;
			if (_Ordering != null)
				_Ordering.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Ordering != null)
				visitor.Visit(_Ordering);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Ordering != null)
				yield return _Ordering;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteOrderingExpression ordering = source as LiteOrderingExpression;
			if (ordering == null)
				return;
			_Order = ordering._Order;
			if (ordering._Ordering != null)
				SetOrdering(ordering._Ordering.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Ordering)
				SetOrdering(newElement as LiteExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOrderingExpression result = new LiteOrderingExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>A query clause yields no type of its own.</summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write((byte)_Order);
			LiteElement.Write(writer, _Ordering);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Order = (OrderingType)reader.ReadByte();
			SetOrdering(LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
		}

		public OrderingType Order { get { return _Order; } }
		public IExpression Ordering { get { return _Ordering; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.OrderingExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.QueryExpression; } }
	}

	/// <summary>
	/// foreach (var x in items) / For Each x In items ... Next x: the loop variable, the collection,
	/// the expression after Next and the statements of the body.
	/// </summary>
	[Serializable]
	class LiteForEachStatement : LiteStatement, IForEachStatement
	{
		LiteVariableDeclarationStatement _LoopVariable;
		LiteExpression _Expression;
		LiteExpression _NextExpression;
		IElementCollection _ChildrenList;

		public LiteForEachStatement()
		{
		}
		public LiteForEachStatement(LiteVariableDeclarationStatement loopVariable, LiteExpression expression, LiteExpression nextExpression)
		{
			SetPart(ref _LoopVariable, loopVariable);
			SetPart(ref _Expression, expression);
			SetPart(ref _NextExpression, nextExpression);
		}

		void SetPart<T>(ref T field, T value) where T : LiteElement
		{
			field = value;
			if (field != null)
				field.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_LoopVariable != null)
				visitor.Visit(_LoopVariable);
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_NextExpression != null)
				visitor.Visit(_NextExpression);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_LoopVariable != null)
				yield return _LoopVariable;
			if (_Expression != null)
				yield return _Expression;
			if (_NextExpression != null)
				yield return _NextExpression;
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteForEachStatement forEach = source as LiteForEachStatement;
			if (forEach == null)
				return;
			if (forEach._LoopVariable != null)
				SetPart(ref _LoopVariable, forEach._LoopVariable.Clone(options) as LiteVariableDeclarationStatement);
			if (forEach._Expression != null)
				SetPart(ref _Expression, forEach._Expression.Clone(options) as LiteExpression);
			if (forEach._NextExpression != null)
				SetPart(ref _NextExpression, forEach._NextExpression.Clone(options) as LiteExpression);
			if (forEach._ChildrenList != null)
			{
				_ChildrenList = forEach._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;
			if (_ChildrenList == null)
				_ChildrenList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ChildrenList, element);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (oldElement == _LoopVariable)
				SetPart(ref _LoopVariable, newElement as LiteVariableDeclarationStatement);
			else if (oldElement == _Expression)
				SetPart(ref _Expression, newElement as LiteExpression);
			else if (oldElement == _NextExpression)
				SetPart(ref _NextExpression, newElement as LiteExpression);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteForEachStatement result = new LiteForEachStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Order: statement data, loop variable, collection, next expression, body.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _LoopVariable);
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _NextExpression);
			LiteElement.Write(writer, _ChildrenList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetPart(ref _LoopVariable, LiteElement.Read(reader, FirstSourceFile) as LiteVariableDeclarationStatement);
			SetPart(ref _Expression, LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			SetPart(ref _NextExpression, LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			ReadElements(ref _ChildrenList, reader, FirstSourceFile);
		}

		public IExpression Expression { get { return _Expression; } }
		public IElement LoopVariable { get { return _LoopVariable; } }
		public IExpression NextExpression { get { return _NextExpression; } }
		public override IElementCollection CodeChildren
		{
			get { return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ForEach; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.ForStatement; } }
	}

	/// <summary>A local declared without a type (var x = ... / Dim x = ...); its type comes from the initializer.</summary>
	[Serializable]
	class LiteImplicitVariableStatement : LiteInitializedVariableStatement, IImplicitVariable
	{
		public LiteImplicitVariableStatement()
		{
		}
		public LiteImplicitVariableStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression)
			: base(name, type, expression)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteImplicitVariableStatement result = new LiteImplicitVariableStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ImplicitVariable; } }
	}

	/// <summary>Option Strict On, Option Compare Text, ... (Visual Basic): the option and the value it is given.</summary>
	[Serializable]
	class LiteOptionStatement : LiteStatement
	{
		OptionState _State;
		OptionType _Type;

		public LiteOptionStatement()
		{
		}
		public LiteOptionStatement(OptionState state, OptionType type)
		{
			_State = state;
			_Type = type;
		}

		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteOptionStatement option = source as LiteOptionStatement;
			if (option == null)
				return;
			_State = option._State;
			_Type = option._Type;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOptionStatement result = new LiteOptionStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write((byte)_State);
			writer.Write((byte)_Type);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_State = (OptionState)reader.ReadByte();
			_Type = (OptionType)reader.ReadByte();
		}

		public OptionState State { get { return _State; } }
		public OptionType Type { get { return _Type; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.OptionStatement; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.UNDEFINED; } }
	}
}
