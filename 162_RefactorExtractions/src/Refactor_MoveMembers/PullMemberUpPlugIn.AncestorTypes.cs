using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_MoveMembers
{
	public partial class PullMemberUpPlugIn
	{
		/// <summary>
		/// The ancestors of the member's type that declare the members its code uses: they stay where they are,
		/// so a base type the member moves into must be one of them or descend from each.
		/// </summary>
		IElementCollection GetRequiredAncestorTypes(Member activeMember)
		{
			IElementCollection result = new IElementCollection();
			ITypeElement memberType = activeMember == null ? null : activeMember.GetParentTypeDeclaration() as ITypeElement;
			if (memberType == null)
				return result;
			ScopeResolveResult resolveResult = DevExpress.Refactor.Core.DependencyResolver.ResolveScope(activeMember);
			if (resolveResult == null || resolveResult.Declarations == null)
				return result;
			foreach (IElement declaration in resolveResult.Declarations)
			{
				IMemberElement member = declaration as IMemberElement;
				if (member == null || member is ITypeElement)
					continue;
				ITypeElement declaringType = member.ParentType;
				if (declaringType == null || declaringType.FullName == memberType.FullName || !memberType.Is(declaringType))
					continue;
				if (!result.Contains(declaringType))
					result.Add(declaringType);
			}
			return result;
		}
	}
}
