namespace DevExpress.CodeRush.Core {
	#region ColorSettingsChangedEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the event arguments.
	/// </summary>
	public delegate void ColorSettingsChangedEventHandler(ColorSettingsChangedEventArgs ea);
	#endregion

	/// <summary>
	/// Tells which group's settings changed; the group's ChangedItems lists them until the notice is
	/// over.
	/// </summary>
	public class ColorSettingsChangedEventArgs : System.EventArgs {
		private readonly ColorSettingGroup _Group;

		public ColorSettingsChangedEventArgs(ColorSettingGroup group) {
			_Group = group;
		}

		public ColorSettingGroup Group {
			get { return _Group; }
		}
	}
}
