using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata.Analyze {
	/// <summary>A type by its full name, compared with another: alike when the names are the same.</summary>
	public class TypeSignatureInfo {
		public TypeSignatureInfo(ITypeSignature type, IAssemblyItem assembly) {
			FullName = NameOf(type);
		}
		public TypeSignatureInfo(TypeDefinition definition, IAssemblyItem assembly) {
			FullName = FullNameOf(assembly.Reader, definition);
		}
		public TypeSignatureInfo(TypeReference reference, IAssemblyItem assembly) {
			string ns = assembly.Reader.GetString(reference.Namespace);
			string name = assembly.Reader.GetString(reference.Name);
			FullName = string.IsNullOrEmpty(ns) ? name : ns + "." + name;
		}
		public string FullName { get; }
		public bool Like(TypeSignatureInfo other) => other != null && FullName == other.FullName;
		static string FullNameOf(MetadataReader reader, TypeDefinition definition) {
			string ns = reader.GetString(definition.Namespace);
			string name = reader.GetString(definition.Name);
			return string.IsNullOrEmpty(ns) ? name : ns + "." + name;
		}
		/// <summary>The name a signature gives a type (its full name, with the element and argument types).</summary>
		static string NameOf(ITypeSignature type) => type?.ToString();
		public static bool SameName(ITypeSignature x, ITypeSignature y) => NameOf(x) == NameOf(y);
	}
}
