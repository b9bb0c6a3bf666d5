using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MoveMembers
{
	/// <summary>The helper's look-ups.</summary>
	sealed partial class RefactoringHelper
	{
		/// <summary>The member of a type that holds <paramref name="element"/> or is it (a method, property, event or field), or null.</summary>
		public static Member GetActiveMember(LanguageElement element)
		{
			for (; element != null; element = element.Parent)
			{
				Member member = element as Member;
				if (member != null && member.Parent is TypeDeclaration)
					return member;
			}
			return null;
		}

		/// <summary>True when the member's code reaches its type's base class explicitly (base.M()): moved to another type, it would call another member.</summary>
		public static bool HasBaseClassReferences(IMemberElement member)
		{
			CodeElement element = member as CodeElement;
			if (element == null)
				return false;
			foreach (Expression expression in element.AllExpressions)
				if (expression is BaseReferenceExpression)
					return true;
			return false;
		}
	}
}
