using System;

namespace DevExpress.CodeRush.Common.Timers
{
    /// <summary>
    /// A timer that raises Tick every Interval milliseconds on the UI thread while started; the
    /// host decides which kind (Windows Forms or WPF) through CodeRush.VSSettings.SetDefaultTimer,
    /// and CreateTimer makes another of the same kind.
    /// </summary>
    public interface ITimer
    {
        void Start();
        void Stop();
        ITimer CreateTimer(int interval);
        event EventHandler Tick;
        int Interval { get; set; }
    }
}
