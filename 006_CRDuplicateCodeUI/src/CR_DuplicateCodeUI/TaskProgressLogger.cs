/*
 * ITaskProgress that forwards only ShowMessage text to Log.SendMsg and records cancellation. The
 * start, update, progress-message and stop calls do nothing, so no progress is shown.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

using DevExpress.CodeRush.Diagnostics.General;

namespace CR_DuplicateCodeUI {
	public class TaskProgressLogger : ITaskProgress {
		private bool isCancelled;

		#region ITaskProgress Members
		public void ShowMessage(string msg) {
			Log.SendMsg(msg);
		}
		public void Start(int count) {
		}
		public void UpdateProgress() {
		}
		/// <summary>
		/// Once set, IsCancelled stays true; nothing here resets it.
		/// </summary>
		public void Cancel() {
			isCancelled = true;
		}
		public void ProgressMessage(string msg) {
		}
		public void Stop() {
		}
		public bool IsCancelled { get { return isCancelled; } }
		#endregion
	}
}
