using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MakeExtensionMethod
{
	/// <summary>
	/// The namespaces a file imports (its namespace references, at file level and in its
	/// namespaces), read once per file until cleared, and the point where new imports go.
	/// </summary>
	public class UsedNamespaceHelper
	{
		readonly Dictionary<SourceFile, List<NamespaceReference>> _References = new Dictionary<SourceFile, List<NamespaceReference>>();

		public void Clear()
		{
			_References.Clear();
		}

		List<NamespaceReference> GetReferences(SourceFile file)
		{
			List<NamespaceReference> result;
			if (_References.TryGetValue(file, out result))
				return result;
			result = new List<NamespaceReference>();
			AddReferences(file, result);
			_References.Add(file, result);
			return result;
		}
		static void AddReferences(LanguageElement scope, List<NamespaceReference> references)
		{
			foreach (LanguageElement node in scope.Nodes)
			{
				NamespaceReference reference = node as NamespaceReference;
				if (reference != null)
					references.Add(reference);
				else if (node is Namespace)
					AddReferences(node, references);
			}
		}

		/// <summary>The full names of the namespaces the file imports; null for no file.</summary>
		public string[] GetNamespaces(SourceFile file)
		{
			if (file == null)
				return null;
			List<NamespaceReference> references = GetReferences(file);
			string[] result = new string[references.Count];
			for (int i = 0; i < references.Count; i++)
				result[i] = references[i].Name;
			return result;
		}

		public bool IsFileContainsNamespace(SourceFile file, string namespaceName)
		{
			string[] namespaces = GetNamespaces(file);
			return namespaces != null && Array.IndexOf(namespaces, namespaceName) >= 0;
		}

		/// <summary>After the file's last import, or at its start where it has none.</summary>
		public SourcePoint GetNamespaceInsertionPoint(SourceFile file)
		{
			List<NamespaceReference> references = GetReferences(file);
			if (references.Count == 0)
				return new SourcePoint(1, 1);
			return references[references.Count - 1].Range.End;
		}
	}
}
