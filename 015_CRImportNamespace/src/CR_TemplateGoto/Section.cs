/*
 * Declares five sections; None is zero and the default.
 */
namespace CR_TemplateGoto {
	public enum Section {
		None,
		Fields,
		Methods,
		Properties,
		Constructors
	}
}
