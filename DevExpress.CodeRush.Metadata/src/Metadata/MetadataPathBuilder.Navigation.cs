using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;

namespace DevExpress.CodeRush.Metadata {
	public partial class MetadataPathBuilder {
		/// <summary>The options of the navigation links the decompiled code carries.</summary>
		public const DisplayTextOptions LinkOptions = DisplayTextOptions.QualifyGenericArguments | DisplayTextOptions.UseTypeKeywords;
		/// <summary>A type's navigation name, as the links of the decompiled code name it.</summary>
		public static string NavName(TypeDefinition definition, IAssemblyItem assembly) => NavName(definition, assembly, LinkOptions);
	}

	public static partial class MetadataExt {
		/// <summary>The definition a forwarded type stands for, found from the assembly that forwards it; default when none is in reach.</summary>
		public static TypeDefinition Resolve(this ExportedType type, IAssemblyItem assembly, out IAssemblyItem result) {
			MetadataReader reader = assembly.Reader;
			string ns = reader.GetString(type.Namespace);
			string name = reader.GetString(type.Name);
			string fullName = string.IsNullOrEmpty(ns) ? name : ns + "." + name;
			result = null;
			return assembly.Resolver?.Resolve(assembly, fullName, out result) ?? default(TypeDefinition);
		}
	}
}
