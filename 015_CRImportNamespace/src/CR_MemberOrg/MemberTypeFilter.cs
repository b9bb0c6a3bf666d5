using DevExpress.CodeRush.StructuralParser;

namespace CR_MemberOrg {
	/// <summary>
	///		Catches all members of a certain language element type, provided that they pass a visibility filter first.
	/// </summary>
	public class MemberTypeFilter : Filter {

		LanguageElementType _LanguageElementType;

		protected override bool Catches(Member member) {
			return (member.ElementType == _LanguageElementType);
		}

		public MemberTypeFilter(LanguageElementType elementType) {
			_LanguageElementType = elementType;
			// Names lead with a space, so they read as sub-headings under the visibility region;
			// other element types get no name.
			if (_LanguageElementType == LanguageElementType.Property)
				Name = " Properties...";
			else if (_LanguageElementType == LanguageElementType.Method)
				Name = " Methods...";
			else if (_LanguageElementType == LanguageElementType.Event)
				Name = " Events...";
			else if (_LanguageElementType == LanguageElementType.Field)
				Name = " Fields...";
		}
	}
}
