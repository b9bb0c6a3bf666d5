using System;

namespace DevExpress.CodeRush.Common.Timers
{
    /// <summary>
    /// The Windows Forms timer behind ITimer, used when the host sets no other kind.
    /// </summary>
    public class WinFormTimer : ITimer
    {
        readonly System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();

        public WinFormTimer(int interval)
        {
            _Timer.Interval = interval;
        }

        public void Start()
        {
            _Timer.Start();
        }

        public void Stop()
        {
            _Timer.Stop();
        }

        public ITimer CreateTimer(int interval)
        {
            return new WinFormTimer(interval);
        }

        public event EventHandler Tick
        {
            add { _Timer.Tick += value; }
            remove { _Timer.Tick -= value; }
        }

        public int Interval
        {
            get { return _Timer.Interval; }
            set { _Timer.Interval = value; }
        }
    }
}
