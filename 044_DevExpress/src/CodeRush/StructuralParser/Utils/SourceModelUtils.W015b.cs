using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// A reference to type written as short as it reads at relativeTo: the namespaces that
		/// relativeTo's file imports and those that enclose relativeTo are left out of the name.
		/// </summary>
		public static TypeReferenceExpression GetRelativeQualifier(LanguageElement relativeTo, ITypeElement type)
		{
			TypeReferenceExpression result = CreateTypeReference(type, (INamespaceElement)null);
			if (result == null || relativeTo == null)
				return result;
			List<string> imported = new List<string>();
			if (relativeTo.FileNode != null)
				foreach (LanguageElement element in new ElementEnumerable(relativeTo.FileNode, typeof(NamespaceReference), true))
				{
					NamespaceReference reference = element as NamespaceReference;
					if (reference != null && !reference.IsAlias)
						imported.Add(reference.Name);
				}
			for (LanguageElement parent = relativeTo; parent != null; parent = parent.Parent)
				if (parent is Namespace)
					imported.Add(((Namespace)parent).FullName);
			SimplifyName(result, imported, null);
			return result;
		}
		/// <summary>GetOverrideCode's override of member written for currentType (its names seen from there).</summary>
		public static string GetOverrideCode(IMemberElement member, ITypeElement currentType, bool callBase, string codeBefore, string codeAfter)
		{
			if (member == null || !ParserServices.HasLanguageService)
				return string.Empty;
			Member overrideMember = ImplementMember(currentType as TypeDeclaration, member, false, false);
			if (overrideMember == null)
				return string.Empty;
			if (overrideMember is Property)
			{
				for (int i = 0; i < overrideMember.NodeCount; i++)
				{
					LanguageElement accessor = overrideMember.Nodes[i] as LanguageElement;
					if (accessor is Get || accessor is Set)
						FillOverrideBody(accessor, callBase, codeBefore, codeAfter);
				}
			}
			else if (overrideMember is Method)
				FillOverrideBody(overrideMember, callBase, codeBefore, codeAfter);
			return ParserServices.LanguageService.GenerateElement(overrideMember);
		}
	}
}
