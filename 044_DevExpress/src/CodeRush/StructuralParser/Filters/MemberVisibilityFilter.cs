using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Keeps the members whose visibility is one of the given ones.</summary>
	public class MemberVisibilityFilter : ElementFilterBase
	{
		readonly ICollection<MemberVisibility> _Visibilities;

		public MemberVisibilityFilter(ICollection<MemberVisibility> visibilities)
		{
			_Visibilities = visibilities ?? new MemberVisibility[0];
		}

		public override bool Apply(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			return member != null && _Visibilities.Contains(member.Visibility);
		}
	}
}
