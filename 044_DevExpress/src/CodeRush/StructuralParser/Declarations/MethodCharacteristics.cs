using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>What kind of method a member is and how it is declared; Member.HasCharacteristics tests for any of them.</summary>
	[Flags]
	public enum MethodCharacteristics
	{
		None = 0,
		/// <summary>A method that runs on an instance (not static): "this" is its hidden first parameter.</summary>
		IsInstanceMethod = 0x0001,
		Abstract = 0x0002,
		Virtual = 0x0004,
		Override = 0x0008,
		/// <summary>Declared extern (its body is elsewhere, as with DllImport).</summary>
		Extern = 0x0010,
		/// <summary>An external method imported under another name (Declare ... Alias, EntryPoint).</summary>
		ExternAlias = 0x0020,
		Constructor = 0x0040,
		Destructor = 0x0080,
		/// <summary>A property's get accessor.</summary>
		GetAccessor = 0x0100,
		/// <summary>A property's set accessor.</summary>
		SetAccessor = 0x0200,
		/// <summary>An event's add, remove or raise accessor.</summary>
		Event = 0x0400,
		/// <summary>Any accessor: get, set, or an event's.</summary>
		Access = 0x0800,
		/// <summary>A method with the shape of an event handler (sender and event arguments).</summary>
		EventHandler = 0x1000,
		/// <summary>An operator declared by a class (operator +, a conversion).</summary>
		OperatorOverload = 0x2000,
		/// <summary>A method whose body yields its results one by one.</summary>
		Iterator = 0x4000,
		/// <summary>Managed Extensions for C++: a method standing for a property or an event (__property, __event), through which the member's uses resolve.</summary>
		Resolver = 0x8000,
		/// <summary>Managed Extensions for C++: the method that reads a property (__property get_Name).</summary>
		Getter = 0x10000,
		/// <summary>A declaration with no body of its own: an interface's member.</summary>
		Signature = 0x20000,
		/// <summary>A unit test method (marked with a test framework's attribute).</summary>
		Test = 0x40000,
		/// <summary>(computed only where asked: Member.Members.cs) an extension method, a private member, and a method that
		/// implements an interface member without naming it.</summary>
		IsExtension = 0x80000,
		Private = 0x100000,
		ImplicitImplementation = 0x200000,
		/// <summary>An extension method, as create overload names it: IsExtension.</summary>
		Extension = IsExtension,
	}
}
