namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Ordered from least to most accessible, with NotReferenceable below Private as -1.
	/// </summary>
	public enum Visibility {
		NotReferenceable = unchecked((int)0xFFFFFFFF),
		Private = 0x00000000,
		Family = 0x00000001,
		Assembly = 0x00000002,
		FamilyAndAssembly = 0x00000003,
		FamilyOrAssembly = 0x00000004,
		Public = 0x00000005,
		/// <summary>The same values under the source languages' names.</summary>
		Protected = Family,
		Internal = Assembly,
		ProtectedInternal = FamilyOrAssembly,
		/// <summary>A member only the compiler refers to: it can't be referenced.</summary>
		CompilerControlled = NotReferenceable,
	}
}
