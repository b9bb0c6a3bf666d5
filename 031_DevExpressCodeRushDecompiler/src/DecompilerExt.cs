using System.Collections.Generic;

namespace DevExpress.CodeRush.Decompiler {
	public static class DecompilerExt {
		/// <summary>Records that the namespace is used from the assembly (each assembly once per namespace).</summary>
		public static void Push(this Dictionary<string, IEnumerable<string>> usedNamespaces, string namespaceName, string assemblyName) {
			IEnumerable<string> assemblies;
			if (!usedNamespaces.TryGetValue(namespaceName, out assemblies)) {
				usedNamespaces.Add(namespaceName, new List<string> { assemblyName });
				return;
			}
			var list = assemblies as List<string> ?? new List<string>(assemblies);
			if (!list.Contains(assemblyName))
				list.Add(assemblyName);
			usedNamespaces[namespaceName] = list;
		}
	}
}
