using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// The names by which the decompiler's views link code to metadata: a navigation name (the
	/// item's namespace-qualified name) and a declaration name (the same text for a definition, so
	/// that a link and the declaration it points at match).
	/// </summary>
	public partial class MetadataPathBuilder {
		/// <summary>The options of a type's qualified name in a caption.</summary>
		public const DisplayTextOptions TypeQualifedNameCaptionOption = DisplayTextOptions.FullName;
		const DisplayTextOptions DeclarationOptions = DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace;

		public static string NavName(TypeDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => assembly.NameBuilder.Build(definition, options);
		public static string NavName(MethodDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => assembly.NameBuilder.Build(definition, options);
		public static string NavName(FieldDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => assembly.NameBuilder.Build(definition, options);
		public static string NavName(TypeReference reference, IAssemblyItem assembly, DisplayTextOptions options) => reference.GetDisplayName(assembly, options | DisplayTextOptions.DisplayNamespace);
		public static string NavName(PropertyDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => definition.GetDisplayName(assembly, options);
		public static string NavName(EventDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => definition.GetDisplayName(assembly, options);
		/// <summary>A member reference by its declaring type and name, as the member's definition is named.</summary>
		public static string NavName(MemberReference reference, IAssemblyItem assembly, DisplayTextOptions options) => reference.GetDisplayName(assembly, options | DisplayTextOptions.DisplayNamespace);
		public static string NavName(ITypeSignature type, IAssemblyItem assembly, DisplayTextOptions options) => type?.ToString();

		public static string DeclarationName(TypeDefinition definition, IAssemblyItem assembly) => NavName(definition, assembly, DeclarationOptions);
		public static string DeclarationName(MethodDefinition definition, IAssemblyItem assembly) => NavName(definition, assembly, DeclarationOptions);
		public static string DeclarationName(FieldDefinition definition, IAssemblyItem assembly) => NavName(definition, assembly, DeclarationOptions);
		public static string DeclarationName(PropertyDefinition definition, IAssemblyItem assembly) => NavName(definition, assembly, DeclarationOptions);
	}
}
