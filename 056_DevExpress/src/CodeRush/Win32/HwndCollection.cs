using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// A list of window handles, such as the tip windows visible at one moment.
	/// </summary>
	public class HwndCollection : Collection<HWND> {
	}
}
