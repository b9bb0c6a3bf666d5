namespace CR_ContinuousTesting.Options
{
    /// <summary>The continuous testing settings handed to the profiler at the start of a run.</summary>
    public class ContinuousTestingOptions
    {
        public bool DisableTransparencyChecks { get; set; }
        public bool EnableProfilerLogs { get; set; }
        public bool EnableLogPerformance { get; set; }
        public string ProfilerLogsDirectory { get; set; }
        public bool ShowWindowHint { get; set; }
    }
}
