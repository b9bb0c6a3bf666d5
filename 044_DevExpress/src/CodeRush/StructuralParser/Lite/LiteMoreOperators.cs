using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>++x or x++.</summary>
	[Serializable]
	class LiteUnaryIncrementExpression : LiteUnaryOperatorExpression, IUnaryIncrementExpression
	{
		public LiteUnaryIncrementExpression()
		{
		}
		public LiteUnaryIncrementExpression(LiteExpression expression, bool isPostOperator)
			: base(expression, isPostOperator, UnaryOperatorType.Increment)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteUnaryIncrementExpression result = new LiteUnaryIncrementExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryIncrement; } }
	}

	/// <summary>--x or x--.</summary>
	[Serializable]
	class LiteUnaryDecrementExpression : LiteUnaryOperatorExpression, IUnaryDecrementExpression
	{
		public LiteUnaryDecrementExpression()
		{
		}
		public LiteUnaryDecrementExpression(LiteExpression expression, bool isPostOperator)
			: base(expression, isPostOperator, UnaryOperatorType.Decrement)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteUnaryDecrementExpression result = new LiteUnaryDecrementExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryDecrement; } }
	}

	/// <summary>a Is b (Visual Basic reference equality).</summary>
	[Serializable]
	class LiteIsExpression : LiteBinaryOperatorExpression, IIsExpression
	{
		public LiteIsExpression()
		{
		}
		public LiteIsExpression(LiteExpression leftSide, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIsExpression result = new LiteIsExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.IsExpression; } }
	}

	/// <summary>a IsNot b (Visual Basic).</summary>
	[Serializable]
	class LiteIsNotExpression : LiteBinaryOperatorExpression, IIsNotExpression
	{
		public LiteIsNotExpression()
		{
		}
		public LiteIsNotExpression(LiteExpression leftSide, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIsNotExpression result = new LiteIsNotExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IIsNotExpression)this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.IsNotExpression; } }
	}

	/// <summary>a = b, a += b ... used as an expression; the operator kind is kept beside the operands.</summary>
	[Serializable]
	class LiteAssignmentExpression : LiteBinaryOperatorExpression, IAssignmentExpression
	{
		AssignmentOperatorType _AssignmentOperatorType;

		public LiteAssignmentExpression()
		{
		}
		public LiteAssignmentExpression(LiteExpression leftSide, AssignmentOperatorType assignmentOperatorType, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{
			_AssignmentOperatorType = assignmentOperatorType;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAssignmentExpression assignment = source as LiteAssignmentExpression;
			if (assignment != null)
				_AssignmentOperatorType = assignment._AssignmentOperatorType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAssignmentExpression result = new LiteAssignmentExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IAssignmentExpression)this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write((byte)_AssignmentOperatorType);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_AssignmentOperatorType = (AssignmentOperatorType)reader.ReadByte();
		}
		public AssignmentOperatorType AssignmentOperatorType { get { return _AssignmentOperatorType; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.AssignmentExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.AssignmentExpression; } }
	}

	/// <summary>TryCast(a, T), or If(a, b) read as a conditional cast (Visual Basic).</summary>
	[Serializable]
	class LiteConditionalTypeCast : LiteBinaryOperatorExpression, IConditionalTypeCast
	{
		bool _IsIfOperator;

		public LiteConditionalTypeCast()
		{
		}
		public LiteConditionalTypeCast(LiteExpression leftSide, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConditionalTypeCast cast = source as LiteConditionalTypeCast;
			if (cast != null)
				_IsIfOperator = cast._IsIfOperator;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConditionalTypeCast result = new LiteConditionalTypeCast();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IConditionalTypeCast)this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(_IsIfOperator);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_IsIfOperator = reader.ReadBoolean();
		}
		public bool IsIfOperator
		{
			get { return _IsIfOperator; }
			set { _IsIfOperator = value; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalTypeCast; } }
	}

	/// <summary>DirectCast(a, T) (Visual Basic).</summary>
	[Serializable]
	class LiteDirectCastExpression : LiteTypeCastExpression, IDirectCastExpression
	{
		public LiteDirectCastExpression()
		{
		}
		public LiteDirectCastExpression(LiteTypeReferenceExpression typeReference, LiteExpression target)
			: base(typeReference, target)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDirectCastExpression result = new LiteDirectCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.DirectCastExpression; } }
	}

	/// <summary>CType(a, T) (Visual Basic).</summary>
	[Serializable]
	class LiteCTypeExpression : LiteTypeCastExpression, ICTypeExpression
	{
		public LiteCTypeExpression()
		{
		}
		public LiteCTypeExpression(LiteTypeReferenceExpression typeReference, LiteExpression target)
			: base(typeReference, target)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCTypeExpression result = new LiteCTypeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CTypeExpression; } }
	}

	/// <summary>A function declared without a body (an interface or abstract member, a C++ prototype).</summary>
	[Serializable]
	class LiteFunctionPrototype : LiteFunctionElement, IMethodPrototypeElement
	{
		public LiteFunctionPrototype()
		{
		}
		public LiteFunctionPrototype(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFunctionPrototype result = new LiteFunctionPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Prototype; } }
	}

	/// <summary>AddHandler event, AddressOf handler (Visual Basic).</summary>
	[Serializable]
	class LiteAddHandlerStatement : LiteHandlerStatement, IAddHandlerStatement
	{
		public LiteAddHandlerStatement()
		{
		}
		public LiteAddHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression)
			: base(expression, addressOfExpression)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAddHandlerStatement result = new LiteAddHandlerStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AddHandler; } }
		public override int ImageIndex { get { return 58; } }
	}

	/// <summary>A Visual Basic lambda (Function(x) ...), with the return type written after As, when there is one.</summary>
	[Serializable]
	class LiteLambdaFunctionExpression : LiteLambdaExpression
	{
		LiteTypeReferenceExpression _Type;

		public LiteLambdaFunctionExpression()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
		}
		System.Collections.Generic.IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Type != null)
				yield return _Type;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteLambdaFunctionExpression lambda = source as LiteLambdaFunctionExpression;
			if (lambda != null && lambda._Type != null)
				Type = lambda._Type.Clone(options) as LiteTypeReferenceExpression;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Type)
				Type = newElement as LiteTypeReferenceExpression;
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLambdaFunctionExpression result = new LiteLambdaFunctionExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Type);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			Type = LiteElement.Read(reader, FirstSourceFile) as LiteTypeReferenceExpression;
		}

		/// <summary>The return type written after As; null when the lambda leaves it to inference.</summary>
		public LiteTypeReferenceExpression Type
		{
			get { return _Type; }
			set
			{
				_Type = value;
				if (_Type != null)
					_Type.SetParent(this);
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaFunctionExpression; } }
	}
}
