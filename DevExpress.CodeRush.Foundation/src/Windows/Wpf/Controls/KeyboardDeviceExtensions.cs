using System.Windows.Input;

namespace DevExpress.CodeRush.Foundation.Windows.Wpf.Controls {
	public static class KeyboardDeviceExtensions {
		/// <summary>
		/// Whether no key is held down on the device (a modifier's tap ends with nothing else pressed).
		/// </summary>
		public static bool NoAnyKeyDown(this KeyboardDevice device) {
			for (Key key = Key.Cancel; key <= Key.OemClear; key++)
				if (device.IsKeyDown(key))
					return false;
			return true;
		}
	}
}
