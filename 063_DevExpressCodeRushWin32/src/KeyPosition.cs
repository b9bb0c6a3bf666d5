namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// Whether a key is held down or released.
	/// </summary>
	public enum KeyPosition {
		Up,
		Down
	}
}
