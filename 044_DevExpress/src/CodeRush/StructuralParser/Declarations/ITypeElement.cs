namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A type declaration: class, struct, interface, enumeration or delegate.</summary>
	public interface ITypeElement : IMemberElement, IGenericElement
	{
		/// <summary>The base class named first in the ancestor list, or null.</summary>
		ITypeReferenceExpression PrimaryAncestor { get; }
		/// <summary>The other ancestors (implemented interfaces).</summary>
		ITypeReferenceExpressionCollection SecondaryAncestors { get; }
		IMemberElementCollection Members { get; }
		bool IsTypeParameter { get; }
		/// <summary>The first member with this name (nested types included), or null.</summary>
		IMemberElement FindMember(string name);
		/// <summary>The first member with this name, looked for in the ancestors too when <paramref name="searchInAncestors"/> is true.</summary>
		IMemberElement FindMember(string name, bool searchInAncestors);
		/// <summary>The first member with this name that the filter accepts (any, for a null filter), in the ancestors too when asked.</summary>
		IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors);
		/// <summary>All members with this name (overloads).</summary>
		IMemberElementCollection FindMembers(string name);
		/// <summary>True when this is the type named by the full name.</summary>
		bool Is(string fullTypeName);
		/// <summary>True when the type derives from, or implements, the type with that full name (directly or through its ancestors).</summary>
		bool DescendsFrom(string fullTypeName);
		bool DescendsFrom(ITypeElement type);
		bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type);
		/// <summary>True when this is <paramref name="type"/> or descends from it.</summary>
		bool Is(ITypeElement type);
		/// <summary>True when this is the type with that full name or descends from it, ancestors found through the resolver.</summary>
		bool Is(ISourceTreeResolver resolver, string fullTypeName);
		bool Is(ISourceTreeResolver resolver, System.Type type);
		/// <summary>True when this is <paramref name="type"/> or descends from it, ancestors found through the resolver.</summary>
		bool Is(ISourceTreeResolver resolver, ITypeElement type);
		/// <summary>The base class (the primary ancestor, when it is no interface), or null when it can't be found.</summary>
		ITypeElement GetBaseType();
		ITypeElement GetBaseType(ISourceTreeResolver resolver);
		/// <summary>The declarations of the ancestors that can be found, primary first.</summary>
		ITypeElement[] GetBaseTypes();
		ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver);
	}

	public interface IClassElement : ITypeElement
	{
	}

	public interface IStructElement : ITypeElement
	{
	}

	public interface IInterfaceElement : ITypeElement
	{
	}

	public interface IEnumerationElement : ITypeElement
	{
		/// <summary>The underlying type's name as written (int, Byte), or empty.</summary>
		string UnderlyingType { get; }
	}

	public interface IDelegateElement : ITypeElement, IWithParameters, IHasType
	{
		/// <summary>The methods the compiler declares for the delegate (Invoke, BeginInvoke, EndInvoke).</summary>
		IElementCollection DelegateMethods { get; }
	}
}
