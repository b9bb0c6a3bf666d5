using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A C++ linkage block (extern "C" { ... }): the declarations in it are its nodes.</summary>
	public interface IExternDeclaration : IElement
	{
	}

	/// <summary>A constant field (const int Max = 10).</summary>
	public interface IConstElement : IFieldElement
	{
	}

	/// <summary>A C++ elaborated type specifier (struct S, enum E, unsigned long) used as a type.</summary>
	public interface IElaboratedTypeElement : ITypeElement
	{
		ElaboratedKind ElaboratedKind { get; }
		/// <summary>The type named after the keyword, or null.</summary>
		IExpression Expression { get; }
	}

	/// <summary>The keyword of an elaborated type specifier (kept in one byte in the caches).</summary>
	public enum ElaboratedKind : byte
	{
		Undeclared,
		Class,
		Struct,
		Union,
		Enum,
		Typename,
		Signed,
		Unsigned,
		Short,
		Long
	}

	/// <summary>An extern alias directive (extern alias Lib;): Name is the alias.</summary>
	[Serializable]
	public class ExternAlias : CodeElement, IExternAlias
	{
		public ExternAlias()
		{
		}
		public ExternAlias(string name)
		{
			Name = name ?? string.Empty;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ExternAlias; } }
	}

	/// <summary>A C++ linkage block (extern "C" { ... }); the declarations in it are its nodes.</summary>
	[Serializable]
	public class ExternDeclaration : CodeElement, IExternDeclaration
	{
		bool _HasBrackets;

		public ExternDeclaration()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ExternDeclaration; } }

		/// <summary>True when the declarations are in braces (extern "C" { ... }) rather than one declaration alone.</summary>
		public bool HasBrackets { get { return _HasBrackets; } set { _HasBrackets = value; } }

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return base.HasSameDataAs(other) && _HasBrackets == ((ExternDeclaration)other)._HasBrackets;
		}
	}
}
