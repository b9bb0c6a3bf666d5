using System;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A C++ access label in a class body (public:, protected:, private:): the members after it,
	/// up to the next label, have its visibility.
	/// </summary>
	[Serializable]
	public class MemberVisibilitySpecifier : CodeElement
	{
		MemberVisibility _MemberVisibility;

		public MemberVisibilitySpecifier()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AccessSpecifier; } }

		public MemberVisibility MemberVisibility { get { return _MemberVisibility; } set { _MemberVisibility = value; } }
	}

	/// <summary>A C++/CLI attribute section ([assembly: A, B]); its attributes are its detail nodes.</summary>
	[Serializable]
	public class CppAttributeSection : AttributeSection
	{
		public CppAttributeSection()
		{
		}
	}

	/// <summary>A C++/CLI generic parameter written with typename (generic &lt;typename T&gt;); its constraints are detail nodes.</summary>
	[Serializable]
	public class TypenameTypeParameter : TypeParameter
	{
		public TypenameTypeParameter()
		{
		}
	}

	/// <summary>A C++/CLI generic parameter written with class (generic &lt;class T&gt;); its constraints are detail nodes.</summary>
	[Serializable]
	public class ClassTypeParameter : TypeParameter
	{
		public ClassTypeParameter()
		{
		}
	}

	/// <summary>The access a C++ class derives its base with (class A : protected B); Unspecified where none is written.</summary>
	public enum AncestorVisibilityType
	{
		Unspecified,
		Public,
		Private,
		Protected,
		Internal,
		ProtectedPublic,
		ProtectedPrivate,
		PrivateProtected,
		PublicProtected
	}

	/// <summary>A base of a C++ class as written in its base list, with the access and virtual it is derived with.</summary>
	[Serializable]
	public class AncestorTypeReference : TypeReferenceExpression
	{
		AncestorVisibilityType _AncestorVisibility;
		bool _IsVirtual;

		public AncestorTypeReference()
		{
		}
		public AncestorTypeReference(string name)
			: base(name)
		{
		}

		public AncestorVisibilityType AncestorVisibility { get { return _AncestorVisibility; } set { _AncestorVisibility = value; } }
		/// <summary>Whether the base is a virtual base (class A : virtual public B).</summary>
		public bool IsVirtual { get { return _IsVirtual; } set { _IsVirtual = value; } }
	}

	/// <summary>
	/// The calling convention or function specifier of a C++ function (__cdecl, __stdcall, ...);
	/// None where it names none. StdCall is Stdcall under the other spelling.
	/// </summary>
	public enum CallingConventionSpecifier
	{
		None,
		Cdecl,
		Clrcall,
		Thiscall,
		Pascal,
		Fortran,
		Syscall,
		Far,
		Stdcall,
		StdCall = Stdcall,
		Fastcall,
		Export,
		Inline,
		ForceInline,
		Naked,
		CdeclModOpt,
		ThiscallModOpt,
		PascalModOpt,
		CcallModOpt,
		Managed,
		Unmanaged
	}

	/// <summary>The parameter names of a function-like macro (#define MAX(a, b) ...), in order.</summary>
	[Serializable]
	public class ParamsStringCollection : StringCollection
	{
	}
}
