namespace DevExpress.CodeRush.Core {
	#region ColorSettingsChangedEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the event arguments.
	/// </summary>
	public delegate void ColorSettingsChangedEventHandler(ColorSettingsChangedEventArgs ea);
	#endregion
}
