using CR_ContinuousTesting.UI.View;
using DevExpress.CodeRush.Core;

namespace CR_ContinuousTesting.Options
{
    /// <summary>
    /// The continuous testing settings: handed to the profiler at the start of a run, shown on the options page
    /// (Unit Testing\Code Coverage), and the coverage window's hint and code view layout.
    /// </summary>
    public class ContinuousTestingOptions
    {
        const string Section = "ContinuousTesting";

        public ContinuousTestingOptions()
        {
            Default();
        }

        public bool DisableTransparencyChecks { get; set; }
        public bool EnableProfilerLogs { get; set; }
        public bool EnableLogPerformance { get; set; }
        public string ProfilerLogsDirectory { get; set; }
        public bool ShowWindowHint { get; set; }
        public SplitterOrientation SplitterOrientation { get; set; }

        /// <summary>The settings of a first start: the window hints at running tests with coverage.</summary>
        public void Default()
        {
            DisableTransparencyChecks = false;
            EnableProfilerLogs = false;
            EnableLogPerformance = false;
            ProfilerLogsDirectory = "%TEMP%\\ProfilerLogs";
            ShowWindowHint = true;
            SplitterOrientation = SplitterOrientation.Horizontal;
        }

        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            DisableTransparencyChecks = storage.ReadBoolean(Section, "DisableTransparencyChecks", DisableTransparencyChecks);
            EnableProfilerLogs = storage.ReadBoolean(Section, "EnableProfilerLogs", EnableProfilerLogs);
            EnableLogPerformance = storage.ReadBoolean(Section, "EnableLogPerformance", EnableLogPerformance);
            ProfilerLogsDirectory = storage.ReadString(Section, "ProfilerLogsDirectory", ProfilerLogsDirectory);
            ShowWindowHint = storage.ReadBoolean(Section, "ShowWindowHint", ShowWindowHint);
            SplitterOrientation = (SplitterOrientation)storage.ReadEnum(Section, "SplitterOrientation", typeof(SplitterOrientation), SplitterOrientation);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteBoolean(Section, "DisableTransparencyChecks", DisableTransparencyChecks);
            storage.WriteBoolean(Section, "EnableProfilerLogs", EnableProfilerLogs);
            storage.WriteBoolean(Section, "EnableLogPerformance", EnableLogPerformance);
            storage.WriteString(Section, "ProfilerLogsDirectory", ProfilerLogsDirectory);
            storage.WriteBoolean(Section, "ShowWindowHint", ShowWindowHint);
            storage.WriteEnum(Section, "SplitterOrientation", SplitterOrientation);
        }
    }
}
