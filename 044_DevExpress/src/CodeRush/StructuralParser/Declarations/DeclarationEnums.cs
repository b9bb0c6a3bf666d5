namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The visibility of a member or type. The values are distinct (the caches write one byte per
	/// visibility); Friend and ProtectedFriend are the Visual Basic words, Family and Assembly the
	/// metadata words.
	/// </summary>
	public enum MemberVisibility : byte
	{
		Illegal,
		Private,
		Public,
		Protected,
		Internal,
		ProtectedInternal,
		Default,
		Unknown,
		None,
		Published,
		Friend,
		ProtectedFriend,
		Assembly,
		Family,
		FamilyOrAssembly,
		FamilyAndAssembly,
		ProtectedAndInternal
	}

	/// <summary>The variance of a generic type parameter (in, out, or none).</summary>
	public enum TypeParameterDirection
	{
		None,
		In,
		Out
	}

	/// <summary>What kind of method a Method is.</summary>
	public enum MethodTypeEnum
	{
		Void,
		Function,
		Constructor,
		Destructor,
		Finalizer
	}

	/// <summary>The target an attribute section names ([assembly: ...], [return: ...]).</summary>
	public enum AttributeTargetType
	{
		None,
		Assembly,
		Module,
		Type,
		Method,
		Field,
		Property,
		Event,
		Param,
		Return
	}
}
