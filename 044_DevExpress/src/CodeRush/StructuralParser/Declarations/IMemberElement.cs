using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element that carries attributes.</summary>
	public interface IHasAttributes : IElement
	{
		IAttributeElementCollection Attributes { get; }
	}

	/// <summary>An element with a declared type (a member's return type, a variable's type).</summary>
	public interface IHasType : IElement
	{
		ITypeReferenceExpression Type { get; }
	}

	/// <summary>An element with a parameter list (a method, an indexed property, an event, a delegate).</summary>
	public interface IWithParameters : IElement
	{
		IParameterElementCollection Parameters { get; }
	}

	/// <summary>A member of a type, or a type: its visibility and modifiers.</summary>
	public interface IMemberElement : IHasAttributes
	{
		MemberVisibility Visibility { get; }
		bool IsDefaultVisibility { get; }
		bool IsAbstract { get; }
		bool IsVirtual { get; }
		bool IsOverride { get; }
		bool IsNew { get; }
		bool IsStatic { get; }
		bool IsSealed { get; }
		bool IsExtern { get; }
		bool IsPartial { get; }
		bool IsReadOnly { get; }
		/// <summary>True for a member whose body is an iterator (yield return; Iterator in Visual Basic).</summary>
		bool IsIterator { get; }
		/// <summary>True for a member that implements an interface member by its qualified name (void IFoo.Bar()).</summary>
		bool IsExplicitInterfaceMember { get; }
		/// <summary>The interface members this member implements (the Implements clause, or the explicit qualifier).</summary>
		IExpressionCollection Implements { get; }
		/// <summary>The qualifier in front of an explicitly implemented member's name (IFoo in IFoo.Bar).</summary>
		IExpression NameQualifier { get; }
	}

	/// <summary>An element with type parameters.</summary>
	public interface IGenericElement : IElement
	{
		ITypeParameterCollection TypeParameters { get; }
		bool IsGeneric { get; }
		/// <summary>For a generic activated with type arguments, the declaration it was made from; else null.</summary>
		IGenericElement GenericTemplate { get; }
		bool IsActivatedGeneric { get; }
	}
}
