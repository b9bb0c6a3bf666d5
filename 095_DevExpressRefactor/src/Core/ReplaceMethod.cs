namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Lists the ways a method can be replaced, None meaning no replacement.
	/// </summary>
	public enum ReplaceMethod {
		None,
		Automatic,
		Manual,
		/* create setter method's names: all references at once, each one asked (its default, Confirm), none replaced */
		All = Automatic, AskMe = Manual, Interactive = Manual, Confirm = Manual, Destroy = None,
		/* encapsulate field's names: its plug-in's (Auto, Review) and options page's (NoReplace), its default refactoring the code at once */
		Auto = Automatic, Review = Manual, NoReplace = None, RefactorCode = Automatic
	}
}
