// Stand-in for the maker's crash-report client, which sends a program's unhandled exceptions to the
// maker's report server. Such a service is not rebuilt here: the client runs and stops, and nothing
// is sent.
namespace DevExpress.Logify.Win {
	public class LogifyAlert {
		public string ApiKey { get; set; }
		public string AppName { get; set; }
		public string AppVersion { get; set; }
		public bool IsRunning { get; private set; }

		/// <summary>Starts catching the program's unhandled exceptions; none is sent.</summary>
		public void Run() {
			IsRunning = true;
		}
		public void Stop() {
			IsRunning = false;
		}
	}
}
