using System.Runtime.InteropServices;
using System.Windows;

namespace DevExpress.CodeRush.Wpf {
	public static partial class WPFHelper {
		[DllImport("user32.dll")]
		static extern bool SetCursorPos(int x, int y);

		/// <summary>Moves the mouse pointer to the point on the screen (in pixels).</summary>
		public static void SetMousePosition(Point screenPoint) {
			SetCursorPos((int)screenPoint.X, (int)screenPoint.Y);
		}
	}
}
