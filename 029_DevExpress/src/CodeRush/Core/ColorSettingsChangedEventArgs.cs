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
		private readonly System.Collections.Generic.IEnumerable<ColorSetting> _ChangedItems;

		public ColorSettingsChangedEventArgs(ColorSettingGroup group) {
			_Group = group;
			_ChangedItems = group == null ? null : group.ChangedItems;
		}

		/// <summary>The settings of the group that changed in this notice.</summary>
		public System.Collections.Generic.IEnumerable<ColorSetting> ChangedItems {
			get { return _ChangedItems ?? new ColorSetting[0]; }
		}

		public ColorSettingGroup Group {
			get { return _Group; }
		}
	}
}
