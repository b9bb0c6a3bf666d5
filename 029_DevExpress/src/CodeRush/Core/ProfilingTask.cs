/*
 * Measures how long a task runs and how much managed memory it adds, then reports both along with
 * the call stack that started it. Start records the title, a stack trace, the memory in use and
 * the start time, and ignores repeat calls while the task is running. End, Dispose or the
 * finalizer compute the elapsed time and memory difference. If the elapsed time is over the
 * tolerance, LogData writes the report to the disk log when the profiling service asks for that;
 * otherwise it posts the report to the message log through SynchronizationManager.
 */
using System;
using System.Text;
using System.Diagnostics;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.Diagnostics.Profiling;

namespace DevExpress.CodeRush.Core
{
	public class ProfilingTask : IProfilingTask, IDisposable
	{
		private const string STR_ZenmeRixProfiling = "ZenmeRix Profiling";
		private bool _IsActive;
		private string _Title;
		private string _Stack;
		private DateTime _StartTime;
		private TimeSpan _WorkTime;
		private double _StartMemoryUsage;
		private double _AllocatedMemory;
		private double _TimeTolerance;

		public ProfilingTask()
		{
		}

		public ProfilingTask(double timeTolerance)
		{
			// Tolerance is kept in hundredths of a second to match NeedSaveLog, so 0.5 becomes 50.
			_TimeTolerance = timeTolerance * 100;
		}

		~ProfilingTask()
		{
			// A task that is still running when it is finalized is ended here, and its report is
			// logged.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			// End returns at once when the task is inactive, so repeated disposal reports at most
			// once per Start.
			End(true);
		}

		static bool HasInterface(Type type, string interfaceFullName)
		{
			if (type == null)
				return false;
			if (interfaceFullName == null || interfaceFullName.Length == 0)
				return false;
			return type.GetInterface(interfaceFullName) != null;
		}
		
		private string GetStackTrace()
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// Skips the first three frames and captures file and line information.
				StackTrace trace = new StackTrace(3, true);
				StackFrame[] frames = trace.GetFrames();
				foreach (StackFrame frame in frames)
				{
					Type frameType = frame.GetMethod().DeclaringType;
					// Only the first frame whose declaring type implements either interface is
					// named; a null DeclaringType is rejected by HasInterface.
					if (HasInterface(frameType, "DevExpress.CodeRush.Common.IPlugIn") || HasInterface(frameType, "DevExpress.CodeRush.Core.IToolWindowPlugIn"))
					{
						sb.AppendLine("Called from plug-in: " + frameType.AssemblyQualifiedName);
						sb.AppendLine();
						break;
					}
				}
				sb.AppendLine("Call stack:");
				sb.Append(trace.ToString());
				return sb.ToString();
			}
			catch
			{
				// Any failure gives an empty stack text instead of letting Start throw.
				return string.Empty;
			}
		}
		
		private double GetMemory()
		{
			return (double)GC.GetTotalMemory(false);
		}
		
		private string GetMemoryInfo(double memory)
		{
			if (memory < 1024)
				return string.Format("{0:#,#} bytes", memory);
			// For example, 1536 is below 1048576 and is shown as 1.5 KB.
			if (memory < 1048576)
				return string.Format("{0:#,#.#} KB", (float)memory / 1024);
			if (memory < 1073741824)
				return string.Format("{0:#,#.#} MB", (float)memory / 1048576);
			return string.Format("{0:#,#.#} GB", (float)memory / 1073741824);
		}

		private string GetTimeInfo(TimeSpan time)
		{
			return string.Format("{0:0.00} sec", time.TotalSeconds);
		}

		private double GetAllocatedMemory()
		{
			// The total is read without forcing a collection, so a collection during the task can
			// make this difference negative.
			return GetMemory() - _StartMemoryUsage;
		}
		
		private string GetReportText()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("Work time: {0}", GetTimeInfo(_WorkTime)));
			sb.AppendLine(string.Format("Allocated memory: {0}", GetMemoryInfo(_AllocatedMemory)));
			sb.AppendLine(string.Format("{0}", _Stack));
			return sb.ToString();
		}
		
		private void LogTask(string title, string report)
		{
			Log.SendMsgData(title, report);
		}

		private bool LogToDisk()
		{
			if (!ParserServices.HasProfilingService)
				return false;
			IProfilingService service = ParserServices.ProfilingService;
			return service.LogToDisk;
		}

		private void LogDataToDisk(string title, string reportText)
		{
			DiskLogManager.SendLine(STR_ZenmeRixProfiling, "{0}\r\n{1}", title, reportText);
			DiskLogManager.Flush(STR_ZenmeRixProfiling);
		}

		public void Start(string title)
		{
			// A second Start while running keeps the original title, stack and start time.
			if (_IsActive)
				return;
			_IsActive = true;
			_Title = title;
			_Stack = GetStackTrace();
			_StartMemoryUsage = GetMemory();
			_StartTime = DateTime.Now;
		}
		
		public void End()
		{
			End(true);
		}
		
		public void End(bool logData)
		{
			if (!_IsActive)
				return;
			_IsActive = false;
			_WorkTime = DateTime.Now - _StartTime;
			_AllocatedMemory = GetAllocatedMemory();
			// Passing false still records the time and memory but skips the report.
			if (logData && NeedSaveLog)
				LogData();
		}

		public void LogData()
		{
			string title = _Title;
			string report = GetReportText();
			// When disk logging applies, each report is flushed at once and the message log is
			// skipped.
			if (LogToDisk())
			{
				LogDataToDisk(title, report);
				return;
			}
			LogHandler eh = new LogHandler(LogTask);
			SynchronizationManager.BeginInvoke(eh, new object[] { title, report });
		}

		private bool NeedSaveLog
		{
			get
			{
				// With a tolerance of 50, a run of 0.504 s rounds to 50 and is not logged, while
				// 0.51 s gives 51 and is logged. With the default tolerance of 0, any run of 0.005
				// s or more is logged.
				return Math.Round(_WorkTime.TotalSeconds * 100) > _TimeTolerance; 
			}
		}

		public TimeSpan WorkTime
		{
			get
			{
				return _WorkTime;
			}
		}
		
		public double AllocatedMemory
		{
			get
			{
				return _AllocatedMemory;
			}
		}
		
		public string Stack
		{
			get
			{
				return _Stack;
			}
		}

		private delegate void LogHandler(string title, string report);
	}
}
