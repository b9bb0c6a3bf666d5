namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The visibility of a member or type. The values are distinct (the caches write one byte per
	/// visibility); Friend and ProtectedFriend are the Visual Basic words, Family and Assembly the
	/// metadata words. Private to Public go from the least to the most visible, as the callers that
	/// compare two visibilities take them (a type less visible than another is the lower one).
	/// </summary>
	public enum MemberVisibility : byte
	{
		Illegal,
		Private,
		Protected,
		Internal,
		ProtectedInternal,
		Public,
		/// <summary>The public members (the member organizer's first group, "Public members...").</summary>
		StaticPublic = Public,
		Default,
		/// <summary>The same as Default.</summary>
		_default = Default,
		Unknown,
		None,
		Published,
		Friend,
		ProtectedFriend,
		Assembly,
		Family,
		FamilyOrAssembly,
		FamilyAndAssembly,
		ProtectedAndInternal,
		/// <summary>A parameter or local: visible only in its member.</summary>
		Local,
		/// <summary>C++: the access of a friend declaration.</summary>
		Macro,
		/// <summary>C++ (Qt): the members after a signals: label.</summary>
		Signal,
		/// <summary>C++/CLI: no visibility written before a type at namespace level.</summary>
		Undefined,
		DefaultVisibility = Default,
		/// <summary>The same as Friend.</summary>
		FriendAssembly = Friend,
		/// <summary>The same as ProtectedFriend.</summary>
		ProtectedFriendAssembly = ProtectedFriend,
		/// <summary>Internal (Friend in Visual Basic).</summary>
		FriendOrInternal = Internal,
		/// <summary>Protected internal (Protected Friend in Visual Basic).</summary>
		FriendProtectedOrInternal = ProtectedInternal,
		/// <summary>A visibility none of the others names (extract method's name for Unknown).</summary>
		Other = Unknown,
		/// <summary>Private and Internal under their C# keywords (boolean to enum).</summary>
		@private = Private,
		@internal = Internal,
		/// <summary>No visibility asked for: a filter that takes members of any visibility (for each).</summary>
		Any = Undefined + 1,
		/// <summary>The same as ProtectedInternal (for each's filter).</summary>
		ProtectedOrInternal = ProtectedInternal,
		/// <summary>Smart constructor's names: no visibility given (as Illegal), protected and/or assembly (as
		/// ProtectedAndInternal, ProtectedInternal), and the static class constructor's private and assembly
		/// visibilities, which no parser writes.</summary>
		Unspecified = Illegal,
		ProtectedAndAssembly = ProtectedAndInternal,
		ProtectedOrAssembly = ProtectedInternal,
		StaticPrivate = Any + 1,
		StaticAssembly = Any + 2,
		/// <summary>C# private protected, as method to property ranks it: ProtectedAndInternal.</summary>
		PrivateProtected = ProtectedAndInternal,
		/// <summary>A member at file or namespace level (a C++ function outside a class), which method to property ranks widest.</summary>
		Global = Any + 3
	}

	/// <summary>
	/// The variance of a generic type parameter (in, out, or none), also used as the kind of a
	/// bound in type inference. Each value has the names the callers use for it: no variance is
	/// also the exact bound (Invariant, Bivariant).
	/// </summary>
	public enum TypeParameterDirection
	{
		None,
		In,
		Out,
		Invariant = None,
		Bivariant = None,
		Plain = None,
		Contravariant = In,
		Input = In,
		Negative = In,
		Covariant = Out,
		Output = Out,
		Positive = Out
	}

	/// <summary>What kind of method a Method is.</summary>
	public enum MethodTypeEnum
	{
		Void,
		Function,
		Constructor,
		Destructor,
		Finalizer,
		/// <summary>An operator declared in a class (operator +).</summary>
		Operator,
		/// <summary>A conversion operator (implicit operator, explicit operator, CType).</summary>
		Conversion,
		/// <summary>A Visual Basic Sub: a method returning nothing.</summary>
		Procedure = Void,
		/// <summary>A Visual Basic Sub, as reorder parameters names it.</summary>
		Sub = Void,
		/// <summary>A method that returns nothing (a Sub).</summary>
		Action = Void,
		/// <summary>A method that returns a value.</summary>
		NonVoid = Function,
		/// <summary>A method that returns a value, as extract method names it.</summary>
		Simple = Function,
		/// <summary>An ordinary method that create setter method builds: one returning nothing.</summary>
		Normal = Void,
		/// <summary>An ordinary method, whether it returns a value is not told (metadata).</summary>
		Regular,
		/// <summary>No kind given: the element is not generated as an ordinary method.</summary>
		None,
		/// <summary>The kind is not known.</summary>
		Unknown,
		/// <summary>A Destructor under its C++ name.</summary>
		DestructorMethod = Destructor,
		/// <summary>Managed Extensions for C++: a method standing for a property (__property) or an event (__event).</summary>
		Property,
		Event,
		/// <summary>A method whose body yields its results (an iterator).</summary>
		Iterator,
		/// <summary>An anonymous delegate, an anonymous method, and a plain routine, as the debugger visualizer tells them apart.</summary>
		AnonymousDelegate,
		AnonymousMethod,
		StandardRoutine,
		/// <summary>A method that can stand for a property's reader: one returning a value (method to property, introduce
		/// constant, decompose parameters' const getter); a Function.</summary>
		Getter = Function,
		/// <summary>A method that raises an event (OnChanged): it returns nothing.</summary>
		EventTrigger = Void,
		/// <summary>An ordinary method, as the method searcher (106) names it.</summary>
		CommonMethod = Regular,
		/// <summary>The constructor and destructor of a COM class (C++), which the method searcher leaves out.</summary>
		COMConstructor = StandardRoutine + 1,
		ComDestructor,
		/// <summary>A method that a bare method reference can stand for where an action is taken (execute statements
		/// in parallel): one returning nothing.</summary>
		Public = Void,
		/// <summary>An ordinary method, as the References window's filter names it: Regular.</summary>
		Method = Regular,
		/// <summary>The method that reads a property, as decompose parameters names it: Getter.</summary>
		PropertyGet = Getter,
		/// <summary>A delegate declaration and an extern alias, as create overload tells them from methods.</summary>
		Delegate = ComDestructor + 1,
		ExternAlias,
		/// <summary>A method that can stand for a property's writer: one returning nothing (method to property, encapsulate
		/// field's C++ setters, as it names it: Set); a Void.</summary>
		Setter = Void,
		Set = Setter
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
		Return,
		/// <summary>C++/CLI's targets of a type declaration of a kind; TypeClass is Class under the other name, and so on.</summary>
		Class,
		TypeClass = Class,
		Constructor,
		TypeConstructor = Constructor,
		Delegate,
		TypeDelegate = Delegate,
		Enum,
		TypeEnum = Enum,
		Struct,
		TypeStruct = Struct,
		Interface,
		TypeInterface = Interface,
		/// <summary>C++/CLI: no target written; the same as None.</summary>
		SectionNotProvided = None
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The modifiers of a light member, one bit each (written to the caches as 32 bits).
	/// ConstVolatile is both Const and Volatile; Readonly is ReadOnly under the other spelling.
	/// </summary>
	[System.Flags]
	public enum AccessSpecifiersFlags : uint
	{
		None = 0,
		Abstract = 0x1,
		Virtual = 0x2,
		Override = 0x4,
		New = 0x8,
		Static = 0x10,
		Sealed = 0x20,
		Extern = 0x40,
		Partial = 0x80,
		ReadOnly = 0x100,
		Readonly = ReadOnly,
		Volatile = 0x200,
		Const = 0x400,
		ConstVolatile = Const | Volatile,
		WithEvents = 0x800,
		Iterator = 0x1000,
		Public = 0x2000
	}
}
