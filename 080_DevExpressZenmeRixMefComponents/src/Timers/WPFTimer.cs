/*
 * Adapts a WPF DispatcherTimer to the ITimer interface, with intervals given in milliseconds. The
 * timer runs at Send priority on the dispatcher of the thread that creates it, and Tick handlers
 * are attached directly to the underlying timer.
 */
using System;
using System.Windows.Threading;
using DevExpress.CodeRush.Common.Timers;

namespace DevExpress.ZenmeRix.MefComponents.Timers {
	public class WPFTimer : DevExpress.CodeRush.Common.Timers.ITimer {
		DispatcherTimer _Timer;
		public WPFTimer(int interval) {
			_Timer = new DispatcherTimer(DispatcherPriority.Send);
			_Timer.Interval = new TimeSpan(GetTimeInNanosecondsHundreds(interval));
		}
		long GetTimeInNanosecondsHundreds(int intervalInMillisecons) {
			// One millisecond is 10,000 ticks of 100 ns; the value is widened to long before
			// multiplying, so for example 250 ms gives 2,500,000 ticks.
			return (long)intervalInMillisecons * 10000;
		}
		#region ITimer Members
		public void Start() {
			_Timer.Start();
		}
		public void Stop() {
			_Timer.Stop();
		}
		public ITimer CreateTimer(int interval) {
			return new WPFTimer(interval);
		}
		public event EventHandler Tick {
		   add {
				_Timer.Tick += value;
			}
		   remove{
			   _Timer.Tick -= value;
			}
		}
		public int Interval {
			get {
				// Fractional milliseconds are truncated.
				return (int)_Timer.Interval.TotalMilliseconds;
			}
			set {
				_Timer.Interval = new TimeSpan(0, 0, 0, 0, value);
			}
		}
		#endregion
	}
}
