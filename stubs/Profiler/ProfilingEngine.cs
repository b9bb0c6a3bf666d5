// Stand-in for the profiler that runs tests with coverage (native, not here): it is never enabled.
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Profiling;

namespace DevExpress.CodeRush.Profiler {
	[Export(typeof(IProfilingEngine))]
	public class ProfilingEngine : IProfilingEngine {
		public bool Enabled {
			get { return false; }
		}
	}
}
