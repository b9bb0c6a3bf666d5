/*
 * Matches a member when its visibility equals the value fixed at construction, and sets a display
 * Name for three of the visibility values.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_MemberOrg {
	/// <summary>
	///		Catches all members of a certain visibility
	/// </summary>
	public class VisibilityFilter : Filter {

		MemberVisibility _Visibility;

		protected override bool Catches(Member member) {
			// The cast requires each member passed in to be an AccessSpecifiedElement; any other
			// type throws InvalidCastException.
			return ((AccessSpecifiedElement)member).Visibility == _Visibility;
		}


		public VisibilityFilter(MemberVisibility visibility) {
			_Visibility = visibility;
			switch (_Visibility) { 
				case MemberVisibility.Private : 
					Name = "Private members...";
					break;
				case MemberVisibility.Protected :
					Name = "Protected members...";
					break;
				case MemberVisibility.StaticPublic :
					Name = "Public members...";
					break;
			}
		}
	}
}
