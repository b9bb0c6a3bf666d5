/*
 * Implements IProfilingService as a no-op. StartTask returns null and EndTask does nothing, and
 * parsing profiling, resolving profiling and disk logging all report false.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.StandAlone {
	public class TestProfilingService : IProfilingService {
		#region IProfilingService Members
		public void EndTask(IProfilingTask task) {
		}
		public IProfilingTask StartTask(string name) {
			return null;
		}
		public bool NeedProfileParsing {
			get { return false; }
		}
		public bool NeedProfileResolving {
			get { return false; }
		}
		public bool LogToDisk {
			get { return false; }
		}
		#endregion
	}
}
