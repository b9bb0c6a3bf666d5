namespace DevExpress.CodeRush.Foundation.Markers.Options {
	/// <summary>
	/// An options container that switches several features (commands) on and off by name, as the setup wizard's
	/// pages set them: each command's state is read and changed on its own.
	/// </summary>
	public interface IComplexQuickOptionDisable {
		bool Status(string command);
		void ChangeStatus(string command, bool newStatus);
	}
}
