using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace DevExpress.CodeRush.VSIntelliRush {
    /// <summary>
    /// The screens for ScreenHelper: the device scale of the system (device pixels per WPF unit) and the screen
    /// that holds a point, in WPF units.
    /// </summary>
    internal static class WpfHelper {
        static double? deviceScaleX, deviceScaleY;

        public static double DeviceScaleX {
            get {
                if (deviceScaleX == null)
                    ReadDeviceScale();
                return deviceScaleX.Value;
            }
        }
        public static double DeviceScaleY {
            get {
                if (deviceScaleY == null)
                    ReadDeviceScale();
                return deviceScaleY.Value;
            }
        }
        static void ReadDeviceScale() {
            using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero)) {
                deviceScaleX = graphics.DpiX / 96.0;
                deviceScaleY = graphics.DpiY / 96.0;
            }
        }
        /// <summary>The bounds of the screen that holds the point (in device pixels, as PointToScreen gives it), in WPF units.</summary>
        public static Rect GetScreenRect(System.Windows.Point screenPoint) {
            Rectangle bounds = Screen.FromPoint(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y)).Bounds;
            return new Rect(bounds.X / DeviceScaleX, bounds.Y / DeviceScaleY, bounds.Width / DeviceScaleX, bounds.Height / DeviceScaleY);
        }
    }
}
