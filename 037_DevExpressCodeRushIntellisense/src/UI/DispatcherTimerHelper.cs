/*
 * Stops and clears, or starts at a fixed 100 ms interval, a dispatcher timer.
 */
using System;
using System.Windows.Threading;

namespace DevExpress.CodeRush.Intellisense.UI {
	class DispatcherTimerHelper {
		public static void StopTimer(ref DispatcherTimer timer) {
			if(timer == null)
				return;
			timer.Stop();
			// Clearing the caller's field makes repeat stops harmless no-ops.
			timer = null;
		}
		public static void StartTimer(DispatcherTimer timer) {
			timer.Interval = TimeSpan.FromMilliseconds(100);
			timer.Start();
		}
	}
}
