using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;

namespace DevExpress.CodeRush.Metadata.Resolving {
	public partial class AssemblyResolvingArgs {
		/// <summary>The folders the assembly is looked for in, first the initial one; none when it is empty.</summary>
		public IEnumerable<string> InitialFolders => string.IsNullOrEmpty(InitialDirectory) ? Enumerable.Empty<string>() : new[] { InitialDirectory };
	}

	/// <summary>An assembly that no folder of the resolving holds.</summary>
	public class UnresolvedAssemblyException : Exception {
		public UnresolvedAssemblyException(AssemblyResolvingArgs args)
			: base(string.Format("Can't resolve {0}", args?.Info?.DisplayName)) {
			Args = args;
		}
		public AssemblyResolvingArgs Args { get; }
	}

	/// <summary>A type that no assembly in reach defines.</summary>
	public class FindTypeException : Exception {
		public FindTypeException(string typeFullName) : base(string.Format("Can't find type {0}", typeFullName)) {
			TypeFullName = typeFullName;
		}
		public string TypeFullName { get; }
	}

	/// <summary>Opens the files of resolved assemblies (in memory when asked, so that the file isn't kept locked).</summary>
	public static class ResolvedAssemblyStreamProvider {
		public static Stream OpenFile(string path, bool useMemoryStream) => path.OpenStream(useMemoryStream);
	}
}

namespace DevExpress.CodeRush.Metadata {
	using DevExpress.CodeRush.Metadata.Resolving;

	public static partial class MetadataExt {
		/// <summary>Reads the identity of the info from the assembly its stream holds.</summary>
		public static void UpdateFromAssemblyItem(this IAssemblyInfo info) {
			info.UpdateFromAssemblyItem(info.Assembly);
		}
		/// <summary>The reference's full name (name, version, culture, public key token).</summary>
		public static string GetDisplayName(this AssemblyReference reference, IAssemblyItem assembly) {
			return assembly.NameBuilder.Build(reference, DisplayTextOptions.FullAssemblyName);
		}
		/// <summary>Whether the assembly defines no type of its own (but the module's) and only forwards types to others.</summary>
		public static bool HasOnlyExportedDefinitions(this IAssemblyItem assembly) {
			if (assembly == null || !assembly.HasMetadata)
				return false;
			MetadataReader reader = assembly.Reader;
			return reader.TypeDefinitions.Count <= 1 && reader.ExportedTypes.Count > 0;
		}
		/// <summary>
		/// The namespaces of the types the assembly forwards, each with the references of the assemblies that define
		/// them.
		/// </summary>
		public static Dictionary<string, IEnumerable<AssemblyReferenceHandle>> ExportedNamespaces(this IAssemblyItem assembly) {
			var result = new Dictionary<string, IEnumerable<AssemblyReferenceHandle>>();
			if (assembly == null || !assembly.HasMetadata)
				return result;
			MetadataReader reader = assembly.Reader;
			foreach (ExportedTypeHandle handle in reader.ExportedTypes) {
				ExportedType type = reader.GetExportedType(handle);
				if (!type.IsForwarder || type.Implementation.Kind != HandleKind.AssemblyReference)
					continue;
				string name = reader.GetString(type.Namespace);
				IEnumerable<AssemblyReferenceHandle> references;
				if (!result.TryGetValue(name, out references))
					result[name] = references = new List<AssemblyReferenceHandle>();
				var list = (List<AssemblyReferenceHandle>)references;
				var reference = (AssemblyReferenceHandle)type.Implementation;
				if (!list.Contains(reference))
					list.Add(reference);
			}
			return result;
		}
		/// <summary>
		/// The type part of a member's full name: "N.T.Member" gives "N.T"; a member's parameter list is left out
		/// first; a name without a dot stays.
		/// </summary>
		public static string ExtractTypeNamePart(this string metadataFullName) {
			if (string.IsNullOrEmpty(metadataFullName))
				return metadataFullName;
			string name = metadataFullName;
			int parenthesis = name.IndexOf('(');
			if (parenthesis >= 0)
				name = name.Substring(0, parenthesis);
			int dot = name.LastIndexOf('.');
			return dot > 0 ? name.Substring(0, dot) : name;
		}
	}
}
