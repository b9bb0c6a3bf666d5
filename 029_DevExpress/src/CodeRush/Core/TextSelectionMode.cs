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
		Box = 0x1,
    /// <summary>
    /// Indicates the smart selection mode; Intellassist offers no suggestions while it is on.
    /// </summary>
		Smart = 0x2
	}
}
