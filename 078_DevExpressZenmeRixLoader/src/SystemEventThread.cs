using System;
using System.ComponentModel;
using System.Threading;

namespace DevExpress.ZenmeRix.Threading {
	/// <summary>
	/// Waits on a named system event that another process of the product signals (for example when
	/// it has stored the loader's settings) and raises Event each time, through the synchronizing
	/// object when one is set. Where named events are not supported, the event is local to this
	/// process.
	/// </summary>
	public class SystemEventThread {
		readonly string _Name;
		readonly uint _TimeOut;
		readonly EventWaitHandle _Handle;
		Thread _Thread;
		volatile bool _Stopping;

		public SystemEventThread(string name, uint timeOutInterval) {
			_Name = name;
			_TimeOut = timeOutInterval;
			try {
				_Handle = new EventWaitHandle(false, EventResetMode.AutoReset, name);
			}
			catch (Exception) {
				_Handle = new EventWaitHandle(false, EventResetMode.AutoReset);
			}
		}

		public event EventHandler Event;

		public ISynchronizeInvoke SynchronizingObject { get; set; }
		public bool EnableRaisingEvents { get; set; }
		public string Name { get { return _Name; } }

		public void Start() {
			if (_Thread != null)
				return;
			_Stopping = false;
			_Thread = new Thread(Run);
			_Thread.IsBackground = true;
			_Thread.Name = _Name;
			_Thread.Start();
		}
		/// <summary>
		/// Asks the thread to end; it sees the request at its next wake-up (PulseEvent or the
		/// time-out).
		/// </summary>
		public void Stop() {
			_Stopping = true;
			_Thread = null;
		}
		/// <summary>
		/// Signals the event: the waiting threads of every process wake up.
		/// </summary>
		public void PulseEvent() {
			_Handle.Set();
		}
		void Run() {
			while (!_Stopping) {
				if (!_Handle.WaitOne((int)_TimeOut))
					continue;
				if (_Stopping)
					break;
				RaiseEvent();
			}
		}
		void RaiseEvent() {
			EventHandler handler = Event;
			if (!EnableRaisingEvents || handler == null)
				return;
			ISynchronizeInvoke sync = SynchronizingObject;
			if (sync != null && sync.InvokeRequired)
				sync.BeginInvoke(handler, new object[] { this, EventArgs.Empty });
			else
				handler(this, EventArgs.Empty);
		}
	}
}
