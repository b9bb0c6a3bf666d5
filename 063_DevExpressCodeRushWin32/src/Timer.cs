/*
 * Raises a Tick event at a fixed interval by running a Win32 timer on a hidden window, so ticks
 * arrive through the message loop of the thread that created the Timer. The public class keeps the
 * enabled flag and interval under a lock and forwards start, stop and restart requests to the
 * nested TimerWindow, which owns the window handle and the native timer id. While enabled, a
 * GCHandle roots the Timer so it stays reachable; disabling or disposing frees that handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using DevExpress.CodeRush.Platform;
using EventHandler = System.EventHandler;

namespace DevExpress.CodeRush.Win32 {
    public class Timer : DisposableObject {
        /// <summary>
        /// Interval in milliseconds used by the parameterless constructor.
        /// </summary>
        const int DEFAULT_INTERVAL = 100;
        object m_SyncObject;
        /// <summary>
        /// Allocated only while Enabled is true, so a running timer is not collected even when
        /// callers drop their references.
        /// </summary>
        GCHandle m_Root;
        private TimerWindow m_Window;
        bool m_Enabled;
        int m_Interval;
        EventHandler m_TickHandler;
        public Timer() {
            m_Interval = DEFAULT_INTERVAL;
            m_SyncObject = new object();
            m_Window = new TimerWindow(this);
            m_Window.CreateHandle();
        }
        /// <summary>
        /// Rejects zero and negative intervals, the same rule the Interval setter enforces.
        /// </summary>
        public Timer(int interval) {
            if (interval < 1) {
                throw new ArgumentOutOfRangeException("interval", interval, "Timer interval out of range.");
            }
            m_Interval = interval;
            m_SyncObject = new object();
            m_Window = new TimerWindow(this);
            m_Window.CreateHandle();
        }
        /// <summary>
        /// A nonzero m_TimerId means a native timer is currently set on Handle.
        /// </summary>
        private class TimerWindow : NativeWindow {
            /// <summary>
            /// Shared by every TimerWindow and advanced only through NextTimerID, without a lock.
            /// </summary>
            static uint LastTimerId;

            private Timer m_Owner;
            private uint m_TimerId;
            /// <summary>
            /// Set while KillTimer runs so that nested StopTimer and StartTimer calls do nothing
            /// during a stop.
            /// </summary>
            private bool m_StoppingTimer;
            public TimerWindow(Timer owner) {
                m_Owner = owner;
            }
            ~TimerWindow() {
                StopTimer(true);
            }
            private bool EnsureHandle() {
                if (Handle == IntPtr.Zero) {
                    CreateParams Params = new CreateParams();
                    Params.Style = 0;
                    Params.ExStyle = 0;
                    Params.ClassStyle = 0;
                    Params.Caption = GetType().Name;
                    // On NT platforms, HWND_MESSAGE as the parent makes a message-only window,
                    // which is invisible and receives no broadcast messages.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                        Params.Parent = new IntPtr(NativeConstants.HWND_MESSAGE);
                    }
                    CreateHandle(Params);
                }
                return Handle != IntPtr.Zero;
            }
            private bool GetInvokeRequired(IntPtr hWnd) {
                if (hWnd == IntPtr.Zero) {
                    return false;
                }
                uint hWndThreadId;
                uint CurrentThreadId;

                // Compares the thread that owns the window with the calling thread; a zero handle
                // counts as the same thread.
                uint WindowThreadId = NativeMethods.GetWindowThreadProcessId(hWnd, out hWndThreadId);
                CurrentThreadId = NativeMethods.GetCurrentThreadId();
                return WindowThreadId != CurrentThreadId;
            }
            private void StopTimer(bool destroyHwnd, IntPtr hWnd) {
                // From another thread, the stop is posted as WM_CLOSE, so WndProc later runs
                // StopTimer(true, ...) on the window's own thread, which also destroys the handle.
                if (GetInvokeRequired(hWnd)) {
                    NativeMethods.PostMessage(hWnd, (uint)WindowMessage.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    return;
                }
                lock (this) {
                    if (m_StoppingTimer ||
                        hWnd == IntPtr.Zero)
                        return;
                    // Returns without work for a handle that has already been destroyed.
                    if (!NativeMethods.IsWindow(hWnd))
                        return;
                    if (m_TimerId != 0) {
                        // The finally block clears the id and the flag even if KillTimer throws,
                        // so a later StartTimer can set a new timer.
                        try {
                            m_StoppingTimer = true;
                            NativeMethods.KillTimer(hWnd, m_TimerId);
                        }
                        finally {
                            m_TimerId = 0;
                            m_StoppingTimer = false;
                        }
                    }
                    if (destroyHwnd) {
                        base.DestroyHandle();
                    }
                }
            }
            private static uint NextTimerID() {
                // Wraps before overflowing so the id is never 0: at uint.MaxValue it resets to 0
                // and then returns 1.
                if (LastTimerId == uint.MaxValue) {
                    LastTimerId = 0;
                }
                LastTimerId += 1;
                return LastTimerId;
            }
            protected override void OnThreadException(Exception e) {
                Application.OnThreadException(e);
            }
            protected override void WndProc(ref Message m) {
                WindowMessage Message = (WindowMessage)m.Msg;
                switch (Message) {
                    case WindowMessage.WM_CLOSE:
                        StopTimer(true, m.HWnd);
                        return;
                    case WindowMessage.WM_TIMER:
                        // Only the WM_TIMER whose wParam matches the current id raises Tick; other
                        // timer messages fall through to the default handling.
                        if ((int)m.WParam == (int)m_TimerId) {
                            m_Owner.OnTick(EventArgs.Empty);
                            return;
                        }
                        break;
                }
                base.WndProc(ref m);
            }
            public void CreateHandle() {
                EnsureHandle();
            }
            public override void DestroyHandle() {
                StopTimer(false);
                base.DestroyHandle();
            }
            public override void ReleaseHandle() {
                StopTimer(false);
                base.ReleaseHandle();
            }
            public void RestartTimer(int newInterval) {
                StopTimer(false);
                StartTimer(newInterval);
            }
            public void StartTimer(int interval) {
                // Does nothing if a timer is already set, a stop is in progress, or no handle can
                // be made; if SetTimer fails it returns 0, so m_TimerId stays 0.
                if (m_TimerId == 0 && !m_StoppingTimer && EnsureHandle()) {
                    m_TimerId = NativeMethods.SetTimer(Handle, NextTimerID(), (uint)interval, IntPtr.Zero);
                }
            }
            public void StopTimer() {
                StopTimer(false);
            }
            public void StopTimer(bool destroyHwnd) {
                StopTimer(destroyHwnd, Handle);
            }
            public bool IsTimerRunning {
                get {
                    return m_TimerId != 0 && Handle != IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// The window is stopped and destroyed before Enabled is cleared, so the setter's StopTimer
        /// sees a zero Handle and returns, leaving only the GCHandle to free.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                m_Window.StopTimer(true);
                Enabled = false;
            }
            // Cleared whether or not disposing; the null checks in Enabled and Interval rely on
            // this.
            m_Window = null;
        }
        /// <summary>
        /// Called from WndProc, so handlers run on the window's thread.
        /// </summary>
        protected void OnTick(EventArgs e) {
            if (m_TickHandler != null)
                m_TickHandler(this, e);
        }
        /// <summary>
        /// Turning the timer off and on restarts the count from a full interval; a disabled timer
        /// stays disabled.
        /// </summary>
        public void Reset() {
            if (!Enabled) {
                return;
            }
            Enabled = false;
            Enabled = true;
        }
        public void Start() {
            Enabled = true;
        }
        public void Stop() {
            Enabled = false;
        }
        public bool Enabled {
            get { return m_Enabled; }
            set {
                lock (m_SyncObject) {
                    // Setting the same value again returns early, so the GCHandle is allocated or
                    // freed only once per change.
                    if (m_Enabled == value)
                        return;
                    m_Enabled = value;

                    if (value) {
                        m_Root = GCHandle.Alloc(this);
                        m_Window.StartTimer(m_Interval);
                    }
                    else {
                        if (m_Window != null) {
                            m_Window.StopTimer();
                        }

                        if (m_Root.IsAllocated) {
                            m_Root.Free();
                        }

                    }
                }
            }
        }
        public int Interval {
            get { return m_Interval; }
            set {
                lock (m_SyncObject) {
                    if (value < 1) {
                        throw new ArgumentOutOfRangeException("value", value, "Timer interval out of range.");
                    }
                    if (m_Interval == value)
                        return;

                    m_Interval = value;

                    // While enabled, the old timer is killed and a new one is set under a fresh
                    // id; while disabled, the new value takes effect at the next start.
                    if (m_Enabled && m_Window != null)
                        m_Window.RestartTimer(value);

                }
            }
        }
        public event EventHandler Tick {
            add { m_TickHandler += value; }
            remove { m_TickHandler -= value; }
        }
    }
}
