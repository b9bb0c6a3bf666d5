/*
 * Caches one StatusBarSubclass across calls. The first successful lookup is reused for any later
 * window, and a failed lookup is tried again on the next call.
 */
using System.Windows.Controls;
using DevExpress.CodeRush.Win32;

namespace CynoLin{
	public class WindowStatusBarIntegration {
		static StatusBarSubclass _Subclass;
		public static Grid ObtainContainer(HWND hwnd) {
			if(_Subclass == null)
				_Subclass = StatusBarSubclass.FromWnd(hwnd);
			if(_Subclass == null)
				return null;
			return _Subclass.Host;
		}
	}
}
