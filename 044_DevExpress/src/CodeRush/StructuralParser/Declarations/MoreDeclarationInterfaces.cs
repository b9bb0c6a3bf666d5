namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A method declared without a body, to be implemented elsewhere (a C++ prototype, a partial method's declaration).</summary>
	public interface IMethodPrototypeElement : IMethodElement
	{
	}

	/// <summary>A Visual Basic module: a type whose members are all shared and reachable without its name.</summary>
	public interface IModuleElement : ITypeElement
	{
	}

	/// <summary>The type the compiler makes for an anonymous object creation (new { A = 1 }).</summary>
	public interface IAnonymousTypeElement : ITypeElement
	{
	}

	/// <summary>A namespace import (using System; Imports System), or an alias to a namespace or type (using A = System.Text).</summary>
	public interface INamespaceReference : IElement
	{
		/// <summary>True for an alias (using A = ...).</summary>
		bool IsAlias { get; }
		/// <summary>The alias's name (A in using A = ...), or null for a plain import.</summary>
		IExpression NameExpression { get; }
		/// <summary>The namespace or type imported (System.Text).</summary>
		IExpression Expression { get; }
	}

	/// <summary>An extern alias directive (extern alias Lib;); Name is the alias.</summary>
	public interface IExternAlias : IElement
	{
	}

	/// <summary>An attribute section ([A, B]); HasTargetNode is false for a section that stands alone ([assembly: ...]).</summary>
	public interface IAttributeSectionElement : IHasAttributes
	{
		bool HasTargetNode { get; }
	}

	/// <summary>The call of another constructor that starts a constructor (: base(...), : this(...), MyBase.New(...)).</summary>
	public interface IConstructorInitializerElement : IElement, IWithArguments
	{
		/// <summary>The reference to the constructor called, or null.</summary>
		IExpression Expression { get; }
		IExpressionCollection Arguments { get; }
		InitializerTarget Target { get; }
	}

	/// <summary>A variable local to a member body: a local, a parameter, a query range variable.</summary>
	public interface ILocalDeclaration : IHasType
	{
		/// <summary>True for a variable declared without a type (var x = ...; Dim x = ...).</summary>
		bool IsImplicit { get; }
		/// <summary>True for the implicit variable named like a Visual Basic function that holds its return value.</summary>
		bool IsReturnedValue { get; }
	}

	/// <summary>A member registered with the dependency system (a dependency property or a routed event).</summary>
	public interface IDependencyMember : IElement, IHasAttributes
	{
		/// <summary>The name the member is registered under.</summary>
		string RegisteredName { get; }
		/// <summary>The expression that names it in the registration, or null.</summary>
		IExpression RegisteredNameExpression { get; }
		/// <summary>The type of the property's value or of the event's handler.</summary>
		ITypeReferenceExpression MemberType { get; }
		/// <summary>The type that registers the member.</summary>
		ITypeReferenceExpression OwnerType { get; }
	}

	public interface IDependencyPropertyElement : IDependencyMember
	{
		bool IsAttached { get; }
		bool IsReadonly { get; }
		/// <summary>True for the key field of a read-only property (DependencyPropertyKey).</summary>
		bool IsPropertyKey { get; }
		bool IsAnimatable { get; }
		bool IsAddOwner { get; }
		bool IsOverrideMetadata { get; }
		/// <summary>The default value given in the property's metadata, or null.</summary>
		IExpression DefaultValue { get; }
	}

	public interface IRoutedEventElement : IDependencyMember
	{
	}

	/// <summary>The constructor a constructor initializer calls.</summary>
	public enum InitializerTarget : byte
	{
		None,
		Default,
		This,
		Base
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An alias declared by a using directive (A in using A = System.Text), as a declaration references resolve to.</summary>
	public interface IAliasDeclaration : IElement
	{
		string AliasName { get; }
		/// <summary>What the alias stands for.</summary>
		IExpression Expression { get; }
	}

	/// <summary>An array type (int[]) as a type declaration: its element type and its rank.</summary>
	public interface IArrayTypeElement : ITypeElement
	{
		ITypeElement BaseType { get; }
		int Rank { get; }
	}

	/// <summary>The dynamic type.</summary>
	public interface IDynamicTypeElement : ITypeElement
	{
	}

	/// <summary>A group of overloads a method reference stands for.</summary>
	public interface IMethodGroupElement : IMemberElement
	{
	}
}
