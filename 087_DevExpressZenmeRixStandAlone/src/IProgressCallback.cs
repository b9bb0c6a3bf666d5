/*
 * Receives progress messages, step counts and cancellation checks while a solution is parsed.
 */
namespace DevExpress.ZenmeRix.StandAlone {
	#region IProgressCallback
	public interface IProgressCallback {
		void Message(string format, params string[] args);
		void Message(string message);
		void Start(int count);
		void UpdateProgress();
		void ProgressMessage(string p);
		bool Canceled { get; }
	}
	#endregion
}
