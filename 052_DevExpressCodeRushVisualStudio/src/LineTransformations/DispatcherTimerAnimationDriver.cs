/*
 * Drives an IAnimation by calling its DrawNextStep from a DispatcherTimer that ticks about every
 * 20 milliseconds at Render priority, on the dispatcher of the thread that created the driver.
 * Start and Stop only switch the timer on and off, and IsRunning reports whether it is enabled.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Windows.Threading;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations
{
    class DispatcherTimerAnimationDriver : IAnimationDriver
    {
        DispatcherTimer timerAnimation;
        readonly IAnimation animation;
        public DispatcherTimerAnimationDriver(IAnimation animation)
        {
            this.animation = animation;
            timerAnimation = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(20)
            };
            timerAnimation.Tick += TimerAnimation_Tick;
        }

        public void Start() => timerAnimation.Start();
        public void Stop() => timerAnimation.Stop();
        public bool IsRunning => timerAnimation.IsEnabled;

        private void TimerAnimation_Tick(object sender, EventArgs e)
        {
            // An exception from one step is logged and swallowed, so the timer keeps ticking and
            // later steps still run.
            try
            {
                animation.DrawNextStep();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
    }
}
