using DevExpress.CodeRush.Core;
using DX_Profiling;
using DevExpress.CodeRush.Common;
using Xunit;
using Assert = Xunit.Assert;
using static DevExpress.CodeRush.Core.EventNexus;

namespace CoreTests {
	public class ProfilingTests {
		static ProfilingPlugIn StartWith(bool enable) {
			Core.Start();
			using (DecoupledStorage storage = OptProfiling.Storage) {
				storage.WriteBoolean("Options", "Enable", enable);
				storage.WriteBoolean("Options", "ProfileParsing", true);
				storage.WriteBoolean("Events", "CaretMoved", true);
			}
			// The designer's EndInit initializes the plug-in, which reads the page and registers.
			return new ProfilingPlugIn();
		}

		[Fact]
		public void PlugInAnswersTheCoreFromItsStoredOptionsUntilFinalized() {
			ProfilingPlugIn plugIn = StartWith(true);
			try {
				Assert.True(CodeRush.Profiling.NeedProfileEvent(CodeRushEventKey.CaretMoved));
				Assert.False(CodeRush.Profiling.NeedProfileEvent(CodeRushEventKey.SelectionChanged));
				Assert.True(CodeRush.Profiling.NeedProfileParsing);
				Assert.False(CodeRush.Profiling.NeedProfileResolving);
				IProfilingTask task = CodeRush.Profiling.Task("work");
				Assert.IsType<ProfilingTask>(task);
				CodeRush.Profiling.EndTask(task);
			}
			finally {
				plugIn.FinalizePlugIn();
			}
			Assert.False(CodeRush.Profiling.NeedProfileEvent(CodeRushEventKey.CaretMoved));
			Assert.Null(CodeRush.Profiling.Task("after"));
		}

		[Fact]
		public void DisabledProfilingStartsNoTaskButStillMarksItsEvents() {
			ProfilingPlugIn plugIn = StartWith(false);
			try {
				Assert.Null(CodeRush.Profiling.Task("work"));
				Assert.False(CodeRush.Profiling.NeedProfileParsing);
				Assert.True(CodeRush.Profiling.NeedProfileEvent(CodeRushEventKey.CaretMoved));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}
	}
}
