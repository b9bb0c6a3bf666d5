namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// Keyboard event data as the platform hands it to its listeners; BaseKeyEventArgs is the
	/// Win32 implementation.
	/// </summary>
	public interface IKeyArgs {
	}
}
