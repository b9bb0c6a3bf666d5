using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Namespace
	{
		/// <summary>The types this namespace declaration holds, at any depth: those of its inner namespaces and nested types too.</summary>
		public IEnumerable<TypeDeclaration> AllTypes { get { return CollectTypes(this); } }
		static IEnumerable<TypeDeclaration> CollectTypes(LanguageElement parent)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement child = parent.Nodes[i] as LanguageElement;
				if (child == null)
					continue;
				TypeDeclaration type = child as TypeDeclaration;
				if (type != null)
					yield return type;
				if (type != null || child is Namespace)
					foreach (TypeDeclaration nested in CollectTypes(child))
						yield return nested;
			}
		}

		/// <summary>The code between the namespace's braces (empty for a file-scoped namespace): where a namespace without members takes its imports.</summary>
		public SourceRange BlockCodeRange { get; set; }
	}

	public partial class SourceFile
	{
		/// <summary>What the alias of the name that the file declares (using Name = ...;) stands for, or null.</summary>
		public Expression GetAlias(string name)
		{
			return string.IsNullOrEmpty(name) ? null : FindAlias(this, name);
		}
		static Expression FindAlias(LanguageElement scope, string name)
		{
			for (int i = 0; i < scope.NodeCount; i++)
			{
				NamespaceReference reference = scope.Nodes[i] as NamespaceReference;
				if (reference != null && reference.IsAlias && reference.AliasName == name)
					return ((INamespaceReference)reference).Expression as Expression;
				Namespace inner = scope.Nodes[i] as Namespace;
				if (inner != null)
				{
					Expression result = FindAlias(inner, name);
					if (result != null)
						return result;
				}
			}
			return null;
		}
	}
}
