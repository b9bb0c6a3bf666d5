/*
 * CaseKind is a flag set where Both equals Camel plus Pascal and UpperCamel aliases Pascal;
 * TriggerType aliases share underlying values, so they compare equal.
 */
namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
	[System.Flags]
	public enum CaseKind {
		Undefined = 0,
		Camel = 1,
		Pascal = 2,
		Both = 3,
		UpperCamel = Pascal
	}

	public enum DeclarationType {
		Local,
		Parameter,
		Field,
		Constant,
		LocalConstant,
		Property
	}

	public enum TriggerType {
		Whitespace,
		TypeChar,
		Command,
		// The names the IDE integration (053) triggers a session with.
		Space = Whitespace,
		CharTyped = TypeChar,
		VisualStudioIntellisense = Command
	}
}
