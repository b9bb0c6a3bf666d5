/*
 * Holds one on/off preference, off by default, and moves it to and from a CodeRush
 * DecoupledStorage under the Preferences section's Enabled value. Load builds an instance at the
 * default and then overlays the stored value.
 */
using DevExpress.CodeRush.Core;

namespace CR_SmartEnter {
	public class SmartEnterOptions {
		const string STR_Preferences = "Preferences";
		const string STR_Enabled = "Enabled";
		
		const bool BOOL_EnabledDefault = false;
		
		bool _Enabled;

		public SmartEnterOptions() {
			ResetToDefaults();
		}
		public static SmartEnterOptions Load(DecoupledStorage storage) {
			SmartEnterOptions result = new SmartEnterOptions();
			result.LoadFrom(storage);
			return result;
		}

		public void ResetToDefaults() {
			_Enabled = BOOL_EnabledDefault;
		}
		public void LoadFrom(DecoupledStorage storage) {
			// A null storage leaves the current value untouched, so Load(null) returns an instance
			// with Enabled false.
			if (storage == null)
				return;
			_Enabled = storage.ReadBoolean(STR_Preferences, STR_Enabled, BOOL_EnabledDefault);
		}
		
		public void SaveTo(DecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteBoolean(STR_Preferences, STR_Enabled, _Enabled);			
		}
		public bool Enabled {
			get {
				return _Enabled;
			}
			set {
				if (_Enabled == value)
					return;
				_Enabled = value;
			}
		}
	}
}
