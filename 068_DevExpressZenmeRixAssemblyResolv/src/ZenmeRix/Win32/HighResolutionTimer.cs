namespace DevExpress.ZenmeRix.Win32 {
	using System.Diagnostics;

	/// <summary>
	/// Measures elapsed time with the performance counter; Duration is in seconds.
	/// </summary>
	public class HighResolutionTimer {
		readonly Stopwatch _Watch = new Stopwatch();

		public HighResolutionTimer() {
		}
		public void Start() {
			_Watch.Start();
		}
		public override string ToString() {
			return Duration.ToString("0.######") + " s";
		}
		public HighResolutionTimer(bool start) {
			if(start)
				_Watch.Start();
		}
		public static HighResolutionTimer StartNew() {
			return new HighResolutionTimer(true);
		}
		/// <summary>
		/// Stops the timer and returns the seconds elapsed.
		/// </summary>
		public double Stop() {
			_Watch.Stop();
			return Duration;
		}
		/// <summary>
		/// Seconds elapsed so far, or between start and Stop once stopped.
		/// </summary>
		public double Duration {
			get { return (double)_Watch.ElapsedTicks / Stopwatch.Frequency; }
		}
	}
}
