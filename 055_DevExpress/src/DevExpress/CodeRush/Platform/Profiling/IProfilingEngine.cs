namespace DevExpress.CodeRush.Platform.Profiling {
	/// <summary>The profiler that runs tests with coverage; while it is off, the coverage actions are hidden.</summary>
	public interface IProfilingEngine {
		bool Enabled { get; }
	}
}
