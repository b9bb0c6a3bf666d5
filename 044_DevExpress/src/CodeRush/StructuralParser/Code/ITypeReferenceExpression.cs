namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A reference to a type by name (a member's return type, a base type), of either model.</summary>
	public interface ITypeReferenceExpression : IReferenceExpression
	{
		/// <summary>The type an array, pointer, reference or nullable type is made of; null for a named type.</summary>
		ITypeReferenceExpression BaseType { get; }
		bool HasElementType { get; }
		TypeReferenceType TypeReferenceType { get; }
		bool IsArrayType { get; }
		/// <summary>The number of dimensions of an array type (0 for other types).</summary>
		int Rank { get; }
		bool IsPointerType { get; }
		bool IsReferenceType { get; }
		bool IsNullable { get; }
		bool IsManaged { get; }
		bool IsVolatile { get; }
		bool IsDynamic { get; }
		/// <summary>True when the type is, or is built from, a type parameter of <paramref name="generic"/>.</summary>
		bool UsesTypeParameters(IGenericElement generic);
		/// <summary>C++: a const type.</summary>
		bool IsConst { get; }
		/// <summary>True when the type resolves to the type with that full name.</summary>
		bool Is(string fullTypeName);
		bool Is(System.Type type);
		bool Is(ITypeElement type);
		bool Is(ISourceTreeResolver resolver, string fullTypeName);
		/// <summary>True when the type is a type parameter of <paramref name="generic"/> itself.</summary>
		bool IsTypeParameter(IGenericElement generic);
		/// <summary>The type an array, pointer or reference type is made of; the type itself for other types.</summary>
		ITypeReferenceExpression GetElementType();
		/// <summary>A new array type of this type, with the given rank.</summary>
		ITypeReferenceExpression CreateArrayReference(int rank);
	}
}
