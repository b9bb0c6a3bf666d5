using System;

namespace DevExpress.CodeRush.StructuralParser
{
	// The kinds of type declaration that Visual Basic (Module) and C++/CLI (ref class, value
	// struct, interface class, union) add to those of C#.

	public interface IRefClassElement : IClassElement
	{
	}
	public interface IRefStructElement : IStructElement
	{
	}
	public interface IValueClassElement : IClassElement
	{
	}
	public interface IValueStructElement : IStructElement
	{
	}
	public interface IUnionElement : IClassElement
	{
	}
	public interface IInterfaceClassElement : IInterfaceElement
	{
	}
	public interface IInterfaceStructElement : IInterfaceElement
	{
	}

	/// <summary>A Visual Basic module (Module M ... End Module).</summary>
	[Serializable]
	public class Module : TypeDeclaration, IModuleElement
	{
		public Module()
		{
		}
		public Module(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Module; } }
	}

	/// <summary>A C++/CLI ref class.</summary>
	[Serializable]
	public class ManagedClass : Class, IRefClassElement
	{
		public ManagedClass()
		{
		}
		public ManagedClass(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedClass; } }
	}

	/// <summary>A C++/CLI ref struct.</summary>
	[Serializable]
	public class ManagedStruct : Struct, IRefStructElement
	{
		public ManagedStruct()
		{
		}
		public ManagedStruct(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedStruct; } }
	}

	/// <summary>A C++/CLI value class.</summary>
	[Serializable]
	public class ValueClass : Class, IValueClassElement
	{
		public ValueClass()
		{
		}
		public ValueClass(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ValueClass; } }
	}

	/// <summary>A C++/CLI value struct.</summary>
	[Serializable]
	public class ValueStruct : Struct, IValueStructElement
	{
		public ValueStruct()
		{
		}
		public ValueStruct(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ValueStruct; } }
	}

	/// <summary>A C++ union: a class whose fields share one place.</summary>
	[Serializable]
	public class Union : Class, IUnionElement
	{
		public Union()
		{
		}
		public Union(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Union; } }
	}

	/// <summary>A C++/CLI interface class.</summary>
	[Serializable]
	public class InterfaceClass : Interface, IInterfaceClassElement
	{
		public InterfaceClass()
		{
		}
		public InterfaceClass(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InterfaceClass; } }
	}

	/// <summary>A C++/CLI interface struct.</summary>
	[Serializable]
	public class InterfaceStruct : Interface, IInterfaceStructElement
	{
		public InterfaceStruct()
		{
		}
		public InterfaceStruct(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InterfaceStruct; } }
	}
}
