using DevExpress.CodeRush.StructuralParser;

namespace Refactor_EncapsulateMember {
	public partial class EncapsulateMemberPlugIn {
		/// <summary>
		/// Where the target picker starts for the member that encapsulates one of the field's: at the
		/// last member of that kind (property, method or event) in the field's type, so the new one
		/// joins its kind, else at the field itself. Null without a field.
		/// </summary>
		LanguageElement GetTargetPickerStartElement(BaseVariable activeVariable, MemberType memberType) {
			if (activeVariable == null)
				return null;
			LanguageElement type = activeVariable.Parent;
			LanguageElement result = null;
			if (type != null)
				for (LanguageElement node = type.FirstChild; node != null; node = node.NextSibling)
					if (IsOfKind(node, memberType))
						result = node;
			return result ?? activeVariable;
		}
		static bool IsOfKind(LanguageElement element, MemberType memberType) {
			switch (memberType) {
				case MemberType.Property:
					return element is Property;
				case MemberType.Method:
					return element is Method;
				case MemberType.Event:
					return element is Event;
			}
			return element is Property || element is Method || element is Event;
		}
	}
}
