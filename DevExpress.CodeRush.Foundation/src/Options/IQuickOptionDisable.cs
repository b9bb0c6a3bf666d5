namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>
	/// A feature the user can switch on and off in one step (Export(typeof(IQuickOptionDisable))):
	/// its name, whether it is on, and the options container that holds the new state, to save.
	/// </summary>
	public interface IQuickOptionDisable {
		string OptionName { get; }
		bool Status { get; }
		OptionsContainer ChangeStatus(bool newStatus);
	}
}
