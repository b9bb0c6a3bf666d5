using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Visibilities
{
	public partial class MakeMethodStaticPlugIn
	{
		/// <summary>The member the element is, or the one holding it (its name, type or body); null where there is none.</summary>
		Member GetActiveMember(LanguageElement element)
		{
			if (element == null)
				return null;
			Member member = element as Member;
			if (member == null)
				member = element.GetParent(LanguageElementType.Member) as Member;
			if (member == null)
				member = element.Parent as Member;
			return member;
		}
	}
}
