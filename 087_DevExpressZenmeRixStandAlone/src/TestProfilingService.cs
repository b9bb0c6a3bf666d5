/*
 * Profiling service stub: starting a task returns null, ending one does nothing, and all three
 * profiling switches read false, so nothing is profiled or logged to disk.
 */
namespace DevExpress.ZenmeRix.StandAlone {
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.StructuralParser;

	public class TestProfilingService : IProfilingService {

		public void EndTask(IProfilingTask task) {
		}

		public IProfilingTask StartTask(string name) {
			return null;
		}

		public bool NeedProfileParsing { get { return false; } }
		public bool NeedProfileResolving { get { return false; } }
		public bool LogToDisk { get { return false; } }
	}
}
