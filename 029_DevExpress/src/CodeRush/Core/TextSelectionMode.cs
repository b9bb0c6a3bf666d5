namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the current selection mode.
  /// </summary>
	public enum TextSelectionMode {
    /// <summary>
    /// Indicates the standard stream selection mode is enabled.
    /// </summary>
		Stream = 0x0,
    /// <summary>
    /// Indicates the vertical/block selection mode is enabled.
    /// </summary>
		Box = 0x1
	}
}
