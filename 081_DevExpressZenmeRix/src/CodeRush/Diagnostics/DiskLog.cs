namespace DevExpress.CodeRush.Diagnostics {
	using System;

	/// <summary>
	/// One named log on disk (see DiskLogManager): lines are written while the log is enabled,
	/// until it is closed.
	/// </summary>
	public class DiskLog : IDisposable {
		readonly string _Name;

		public DiskLog(string name) {
			_Name = name;
		}

		public void SendLine(string msg, params object[] args) {
			if (Enabled && !IsDisposed)
				DiskLogManager.SendLine(_Name, msg, args);
		}
		public void Flush() {
			DiskLogManager.Flush(_Name);
		}
		/// <summary>Closes the log file; nothing is written afterwards.</summary>
		public void Close() {
			Dispose();
		}
		public void Dispose() {
			if (IsDisposed)
				return;
			IsDisposing = true;
			DiskLogManager.Close(_Name);
			IsDisposed = true;
			IsDisposing = false;
		}

		public string Name { get { return _Name; } }
		public bool Enabled { get; set; }
		public bool IsDisposing { get; private set; }
		public bool IsDisposed { get; private set; }
	}
}
