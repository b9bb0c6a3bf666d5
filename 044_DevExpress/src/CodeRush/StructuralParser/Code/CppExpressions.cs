using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A reference to a member nested in a type (C++: Outer::Inner).</summary>
	public interface IQualifiedNestedReference : IQualifiedElementReferenceExpression
	{
	}

	/// <summary>A pointer to a function, as a type (C++: int (*)(int)).</summary>
	public interface IFunctionPointerTypeReference : ITypeReferenceExpression
	{
		ITypeReferenceExpression ReturnType { get; }
	}

	/// <summary>A type reached through a qualifier (Namespace.Type, alias:Type in markup).</summary>
	[Serializable]
	public class QualifiedTypeReferenceExpression : TypeReferenceExpression
	{
		public QualifiedTypeReferenceExpression()
		{
		}
		public QualifiedTypeReferenceExpression(string name)
			: base(name)
		{
		}
		public QualifiedTypeReferenceExpression(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedTypeReference; } }
	}

	/// <summary>A type nested in a type (C++: Outer::Inner).</summary>
	[Serializable]
	public class QualifiedNestedTypeReference : TypeReferenceExpression
	{
		public QualifiedNestedTypeReference()
		{
		}
		public QualifiedNestedTypeReference(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedNestedTypeReference; } }
	}

	/// <summary>A member reached through a scope (C++: Type::member).</summary>
	[Serializable]
	public class CppQualifiedElementReference : QualifiedElementReference
	{
		public CppQualifiedElementReference()
		{
		}
		public CppQualifiedElementReference(Expression source, string name, SourceRange range)
			: base(source, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CppQualifiedElementReference; } }
	}

	/// <summary>A member reached through a pointer (C++: p-&gt;member).</summary>
	[Serializable]
	public class PointerElementReference : QualifiedElementReference
	{
		public PointerElementReference()
		{
		}
		public PointerElementReference(Expression source, string name, SourceRange range)
			: base(source, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.PointerElementReference; } }
	}

	/// <summary>A member nested in a type (C++: Outer::Inner).</summary>
	[Serializable]
	public class QualifiedNestedReference : QualifiedElementReference, IQualifiedNestedReference
	{
		public QualifiedNestedReference()
		{
		}
		public QualifiedNestedReference(Expression source, string name, SourceRange range)
			: base(source, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedNestedReference; } }
	}

	/// <summary>A method reached through a scope (C++: Type::Method).</summary>
	[Serializable]
	public class QualifiedMethodReference : MethodReferenceExpression
	{
		public QualifiedMethodReference()
		{
		}
		public QualifiedMethodReference(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedMethodReference; } }
	}

	/// <summary>A method reached through a pointer (C++: p-&gt;Method).</summary>
	[Serializable]
	public class PointerMethodReference : MethodReferenceExpression
	{
		public PointerMethodReference()
		{
		}
		public PointerMethodReference(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.PointerMethodReference; } }
	}

	/// <summary>gcnew T(arguments) (C++/CLI).</summary>
	[Serializable]
	public class ManagedObjectCreationExpression : ObjectCreationExpression
	{
		public ManagedObjectCreationExpression()
		{
		}
		public ManagedObjectCreationExpression(TypeReferenceExpression objectType)
			: base(objectType)
		{
		}
		public ManagedObjectCreationExpression(TypeReferenceExpression objectType, ICollection arguments)
			: base(objectType, arguments)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedObjectCreationExpression; } }
		/// <summary>A managed array's creation (gcnew array&lt;int&gt;(3) { 1, 2, 3 }): its dimensions and initializers, and where __gc stands.</summary>
		public ExpressionCollection Dimensions { get; set; }
		public ArrayInitializerExpression ArrayInitializers { get; set; }
		public ArrayKindModifier ArrayKind { get; set; }
	}

	/// <summary>gcnew array&lt;T&gt;(size) (C++/CLI).</summary>
	[Serializable]
	public class ManagedArrayCreateExpression : ArrayCreateExpression
	{
		public ManagedArrayCreateExpression()
		{
		}
		public ManagedArrayCreateExpression(TypeReferenceExpression baseType)
			: base(baseType)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedArrayCreateExpression; } }
	}

	/// <summary>A pointer to a function, as a type (C++): the result type and the parameters.</summary>
	[Serializable]
	public class FunctionPointerTypeReference : TypeReferenceExpression, IFunctionPointerTypeReference
	{
		TypeReferenceExpression _ReturnType;

		public override LanguageElementType ElementType { get { return LanguageElementType.FunctionPointerTypeReference; } }

		public TypeReferenceExpression ReturnType
		{
			get { return _ReturnType; }
			set { SetOwnedPart(ref _ReturnType, value); }
		}
		/// <summary>The parameters: the child nodes.</summary>
		public LanguageElementCollection Parameters { get { return new LanguageElementCollection(Nodes); } }
		public int ParametersCount { get { return NodeCount; } }
		public void AddParameter(LanguageElement parameter)
		{
			AddNode(parameter);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_ReturnType);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_ReturnType == oldElement)
				_ReturnType = newElement as TypeReferenceExpression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			FunctionPointerTypeReference type = source as FunctionPointerTypeReference;
			if (type != null)
				_ReturnType = GetClonedNode(type, type._ReturnType) as TypeReferenceExpression;
		}

		ITypeReferenceExpression IFunctionPointerTypeReference.ReturnType { get { return _ReturnType; } }
		/// <summary>The const and volatile of the function type (void (*f)() const).</summary>
		public AccessSpecifiers AccessSpecifiers
		{
			get
			{
				AccessSpecifiedElement.Modifiers modifiers = AccessSpecifiedElement.Modifiers.None;
				if (IsConst)
					modifiers |= AccessSpecifiedElement.Modifiers.Const;
				if (IsVolatile)
					modifiers |= AccessSpecifiedElement.Modifiers.Volatile;
				return new AccessSpecifiers((int)modifiers);
			}
		}
	}

	/// <summary>static_cast&lt;T&gt;(x): the type reference, then the target.</summary>
	[Serializable]
	public class StaticCastExpression : TypeCastExpression
	{
		public StaticCastExpression()
		{
		}
		public StaticCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.StaticCastExpression; } }
	}

	/// <summary>dynamic_cast&lt;T&gt;(x): the type reference, then the target.</summary>
	[Serializable]
	public class DynamicCastExpression : TypeCastExpression
	{
		public DynamicCastExpression()
		{
		}
		public DynamicCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.DynamicCastExpression; } }
	}

	/// <summary>reinterpret_cast&lt;T&gt;(x): the type reference, then the target.</summary>
	[Serializable]
	public class ReinterpretCastExpression : TypeCastExpression
	{
		public ReinterpretCastExpression()
		{
		}
		public ReinterpretCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ReinterpretCastExpression; } }
	}

	/// <summary>const_cast&lt;T&gt;(x): the type reference, then the target.</summary>
	[Serializable]
	public class ConstCastExpression : TypeCastExpression
	{
		public ConstCastExpression()
		{
		}
		public ConstCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ConstCastExpression; } }
	}

	/// <summary>C++/CLI's safe_cast&lt;T&gt;(x): the type reference, then the target.</summary>
	[Serializable]
	public class SafeCastExpression : TypeCastExpression
	{
		public SafeCastExpression()
		{
		}
		public SafeCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SafeCastExpression; } }
	}

	/// <summary>Managed Extensions' __try_cast&lt;T&gt;(x): the type reference, then the target.</summary>
	[Serializable]
	public class TryCastExpression : TypeCastExpression
	{
		public TryCastExpression()
		{
		}
		public TryCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TryCastExpression; } }
	}

	/// <summary>A C++ delete of an array (delete[] p): the deleted pointer is its expression.</summary>
	[Serializable]
	public class DeleteArrayExpression : DeleteExpression
	{
		public DeleteArrayExpression()
		{
		}
		public DeleteArrayExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.DeleteArrayExpression; } }
	}

	/// <summary>A type written with its kind (C++: struct S, class C, enum E): the type written after the kind is its part.</summary>
	[Serializable]
	public class ElaboratedTypeReference : TypeReferenceExpression
	{
		Expression _SourceExpression;
		ElaboratedKind _ElaboratedKind;

		public ElaboratedTypeReference()
		{
		}
		public ElaboratedTypeReference(string name)
			: base(name)
		{
		}
		public ElaboratedTypeReference(Expression sourceExpression, ElaboratedKind elaboratedKind)
		{
			SourceExpression = sourceExpression;
			_ElaboratedKind = elaboratedKind;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElaboratedTypeReference; } }
		public InheritanceModel InheritanceModel { get; set; }

		/// <summary>The type written after the kind.</summary>
		public Expression SourceExpression
		{
			get { return _SourceExpression; }
			set { SetOwnedPart(ref _SourceExpression, value); }
		}
		public ElaboratedKind ElaboratedKind
		{
			get { return _ElaboratedKind; }
			set { _ElaboratedKind = value; }
		}
		public override string Name
		{
			get { return _SourceExpression != null ? _SourceExpression.Name : base.Name; }
			set { base.Name = value; }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_SourceExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_SourceExpression == oldElement)
				_SourceExpression = newElement as Expression;
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return base.HasSameDataAs(other) && _ElaboratedKind == ((ElaboratedTypeReference)other)._ElaboratedKind;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ElaboratedTypeReference type = source as ElaboratedTypeReference;
			if (type == null)
				return;
			_SourceExpression = GetClonedNode(type, type._SourceExpression) as Expression;
			_ElaboratedKind = type._ElaboratedKind;
		}
	}

	/// <summary>
	/// Operands picked from one chain of the same associative operator (b and c of a + b + c),
	/// standing together: the list only looks at them, they stay where they are in the code.
	/// </summary>
	[Serializable]
	public class AssociativeContainerExpression : Expression
	{
		ExpressionCollection _Expressions;

		public AssociativeContainerExpression()
		{
			_Expressions = new ExpressionCollection();
		}
		public AssociativeContainerExpression(ExpressionCollection expressions)
		{
			_Expressions = expressions ?? new ExpressionCollection();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AssociativeContainerExpression; } }

		public ExpressionCollection Expressions { get { return _Expressions; } }
		/// <summary>
		/// Gives the container the operands' common parent as its own, so that it stands in the
		/// tree where they do (for resolving and lookups), without being among that parent's nodes.
		/// </summary>
		public void AttachToSourceTree()
		{
			if (_Expressions.Count == 0)
				return;
			SetParent(SourceModelUtils.GetCommonParent(_Expressions[0], _Expressions[_Expressions.Count - 1]));
		}
		/// <summary>Takes the container out of the tree again.</summary>
		public void DetachFromSourceTree()
		{
			SetParent(null);
		}
		public override SourceRange Range
		{
			get
			{
				if (_Expressions.Count == 0)
					return base.Range;
				return SourceRange.Union(_Expressions[0].Range, _Expressions[_Expressions.Count - 1].Range);
			}
		}
	}
}
