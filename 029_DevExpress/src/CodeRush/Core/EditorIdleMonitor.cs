/*
 * Raises the editor idle event once the editor has been left alone for a while. EditorIdleMonitor
 * runs a 400 ms timer that starts only after the ZenmeRix loaded event fires. On each tick, if no
 * DisableIdleTimer call is outstanding and at least 400 ms have passed since the last
 * ResumeIdleTimer, it triggers the loader's idle work and raises EditorIdle with the time since
 * resume, a repeat count and the time since the last mouse move. EditorIdleHelper raises the same
 * event directly with values from the caller.
 */
namespace DevExpress.CodeRush.Core {
    using DevExpress.CodeRush.Diagnostics.Core;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.ZenmeRix.Win32;
    using Timer = DevExpress.CodeRush.Win32.Timer;
    using System;

    public class EditorIdleHelper {
        public static void RaiseEditorIdle(int millisecondsIdle, int repeatCount)
        {
            EditorIdleEventArgs args = new EditorIdleEventArgs();
            // 1000 ticks is 0.1 ms of mouse idle time.
            TimeSpan mouseIdleTime = new TimeSpan(1000L);
            args.SetValues(millisecondsIdle, repeatCount, mouseIdleTime);
            EventNexus.OnEditorIdle(args);
        }
    }


    sealed class EditorIdleMonitor : Monitor {
        const int INT_TimerDelay = 400;

        Timer _IdleTimer;
        DateTime _LastResumeTime = DateTime.Now;
		DateTime _LastMouseMove = DateTime.Now; 
        int _TimerDisableCount;
        /// <summary>
        /// Counts idle events since the last DisableIdleTimer, which resets it to zero.
        /// </summary>
        int _IdleRepeatCount;
        EditorIdleEventArgs _Args;
		/// <summary>
		/// Reentrancy guard that holds 1 while a tick is being handled.
		/// </summary>
		private int _FiringEditorIdleCount;

		protected internal override void InitializeMonitor(InitializeCause cause) {
            _Args = new EditorIdleEventArgs();
            _IdleTimer = new Timer();
            _IdleTimer.Interval = INT_TimerDelay;
            _IdleTimer.Tick += ehIdleTimer_Tick;
            SetEnabled(false);
            EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
        }
        protected internal override void FinalizeMonitor(FinalizeCause cause) {
            _IdleTimer.Tick -= ehIdleTimer_Tick;
            SetEnabled(false);
            _IdleTimer.Dispose();
            _IdleTimer = null;
            _Args = null;
        }
        protected internal override string Name {
            get { return "EditorIdleMonitor"; }
        }
        void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
            EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;
            SetEnabled(true);
        }
        void ehIdleTimer_Tick(object sender, EventArgs ea) {
			// Claims the guard atomically, so a tick that arrives while another is still running
			// returns at once.
			if (System.Threading.Interlocked.CompareExchange(ref _FiringEditorIdleCount, 1, 0) != 0)
				return;
			try
			{
				if (_FiringEditorIdleCount > 1)
					return;
				if (!Enabled) return;
				DateTime now = DateTime.Now;
				// Measured from the last resume rather than the last tick, so it keeps growing
				// across repeated idle events.
				TimeSpan idleTimeSpan = (now - _LastResumeTime);
				if (idleTimeSpan.TotalMilliseconds < INT_TimerDelay) return;	// Tick wasn't restarted until after this tick started running
				// The timer is stopped while handlers run, so no tick fires during them, and the
				// finally restarts it even if they throw.
				SetEnabled(false);
				try {
					CodeRush.LoaderEngine.TriggerIdle();
					TimeSpan mouseIdleTime = now - _LastMouseMove;
					_IdleRepeatCount++;
					_Args.SetValues((int)idleTimeSpan.TotalMilliseconds, _IdleRepeatCount, mouseIdleTime);
					EventNexus.OnEditorIdle(_Args);
				} finally {
					SetEnabled(true);
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
			finally
			{
				_FiringEditorIdleCount = 0;
			}
        }
        void SetEnabled(bool value) {
            if (_IdleTimer.Enabled == value)
                return;
            _IdleTimer.Enabled = value;
        }
		internal void MouseMoved() {
			_LastMouseMove = DateTime.Now; 
		} 
        /// <summary>
        /// Calls nest: each must be paired with ResumeIdleTimer, and idle events stay off until the
        /// count is back to zero.
        /// </summary>
        public void DisableIdleTimer() {
            _TimerDisableCount++;
            _IdleRepeatCount = 0;
        }
        public void ResumeIdleTimer() {
            _LastResumeTime = DateTime.Now;
            _TimerDisableCount--;
            // An unmatched resume is logged and the count is clamped at zero.
            if (_TimerDisableCount < 0) {
                Log.SendStackTrace(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Warning, "ResumeIdleTimer but there was not a matching call to DisableIdleTimer.");
                _TimerDisableCount = 0;
            }
        }
        /// <summary>
        /// Reflects the disable count, not the timer's own state.
        /// </summary>
        public bool Enabled {
            get {
                return _TimerDisableCount == 0;
            }
        }
    }
}
