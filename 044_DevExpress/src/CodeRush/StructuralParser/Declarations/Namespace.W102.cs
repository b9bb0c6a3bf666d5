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
	}
}
