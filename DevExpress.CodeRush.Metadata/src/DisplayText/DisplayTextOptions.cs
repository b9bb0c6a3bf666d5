using System;

namespace DevExpress.CodeRush.Metadata.DisplayText {
	/// <summary>What the display text of a metadata item shows; the last values combine the others.</summary>
	[Flags]
	public enum DisplayTextOptions {
		None = 0,
		/// <summary>The item's name (for a type without its generic arity suffix).</summary>
		Name = 0x1,
		/// <summary>The generic parameters: List&lt;T&gt;.</summary>
		TypeParameters = 0x2,
		/// <summary>The namespace (and declaring types) before the name.</summary>
		DisplayNamespace = 0x4,
		/// <summary>No namespace, even where another option asks for one.</summary>
		IgnoreNamespace = 0x8,
		/// <summary>The name of the assembly after the item: "[mscorlib]System.Object".</summary>
		IncludeAssemblyName = 0x10,
		/// <summary>Types in signatures with their namespaces.</summary>
		QualifyGenericArguments = 0x20,
		/// <summary>Language keywords for the built-in types: int, string.</summary>
		UseTypeKeywords = 0x40,
		/// <summary>A type's generic parameters as &lt;,&gt; placeholders from its arity where it has none of its own.</summary>
		SignatureTypeParameters = 0x80,
		/// <summary>A method's parameters with their names: (int count).</summary>
		MethodArgumentsWithParametersNames = 0x100,
		/// <summary>ref before by-reference parameters.</summary>
		ReferenceTypeKeyword = 0x200,
		/// <summary>", " between items rather than ",".</summary>
		WhitespaceAfterComma = 0x400,
		/// <summary>An explicit implementation's interface before the member: IDisposable.Dispose.</summary>
		WithImplementedType = 0x800,
		/// <summary>An assembly's full name (version, culture, public key token).</summary>
		FullAssemblyName = 0x1000,
		/// <summary>A method's parameter types (with no names).</summary>
		Metadata = 0x2000,
		/// <summary>Every type in full, keywords off.</summary>
		FullNamesVerbose = 0x4000 | QualifyGenericArguments,
		FullName = Name | TypeParameters | DisplayNamespace,
		FullNameAssemblyRef = FullName | IncludeAssemblyName,
		DisplayName = Name | TypeParameters | Metadata | UseTypeKeywords | WhitespaceAfterComma,
		MemberDisplayOptions = Name | TypeParameters | MethodArgumentsWithParametersNames | UseTypeKeywords | ReferenceTypeKeyword | WhitespaceAfterComma
	}
}
