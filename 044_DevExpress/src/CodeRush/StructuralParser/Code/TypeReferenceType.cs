namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// What a type reference adds to its base type: nothing (Normal), an array, a pointer (T*),
	/// a reference (ref T, T&amp;), a managed handle (T^), or nullability (T?).
	/// </summary>
	public enum TypeReferenceType : byte
	{
		Normal,
		Array,
		Pointer,
		Reference,
		Out,
		Managed,
		Nullable,
		Dynamic,
		Alias,
		/// <summary>A type left for the compiler to infer (var, Dim x = ...).</summary>
		Inferred,
		/// <summary>A reference to the type of a variable, rather than to a type by name.</summary>
		Variable,
		/// <summary>An array whose brackets follow the declared name (C++ char name[]).</summary>
		LeftBrace,

		None = Normal,
		/// <summary>A type named plainly (not an array, pointer or other form): Normal, as encapsulate member names it.</summary>
		TypeName = Normal,
		/// <summary>C++: a declarator level with no pointer or reference of its own (the const of "* const").</summary>
		Unknown = Normal,
		PointerType = Pointer,
		ReferenceType = Reference,
		/// <summary>An array type (with its rank), as extract method names it.</summary>
		TypeReferenceWithRank = Array,
		/// <summary>A managed handle written through its qualifier (C++/CLI T^), as introduce parameter object names it.</summary>
		PreferQualifier = Managed,
	}
}
