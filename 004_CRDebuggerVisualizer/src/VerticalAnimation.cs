/*
 * Animates line transformations over a fixed number of timer steps. AddLineAnimation queues one
 * animation per view and line, replacing any earlier one for the same pair. Start moves the queue
 * into a pending snapshot and starts a 20 ms WinForms timer. Each tick advances the step, draws it
 * on every pending animation and reapplies line transformations on the touched views, passing
 * FixedLine. Stop halts the timer and can first jump pending animations to their last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Action = System.Action;

namespace CR_DebuggerVisualizer
{
	internal class VerticalAnimation:IDisposable
	{
        private int _AnimationStepCount;
        private int _AnimationStep;
        private Timer _TimerAnimation;
        private List<LineTransformationAnimation> _Animations;
        private HashSet<TextView> _AnimatedViews;
        private LineTransformationAnimation[] _PendingAnimations;
        public VerticalAnimation()
        {
            _Animations = new List<LineTransformationAnimation>();
            this._AnimatedViews = new HashSet<TextView>();

            // This count is also passed to each created animation, so the animations and the timer
            // count the same 5 steps. With the 20 ms interval, drawing ends about 100 ms after
            // Start and the sixth tick stops the timer.
            _AnimationStepCount = 5;
            _AnimationStep = 0;

            this._TimerAnimation = new Timer();
            this._TimerAnimation.Interval = 20;
            this._TimerAnimation.Tick += new EventHandler(TimerAnimation_Tick);
        }

        #region Properties

        public int FixedLine { get; set;}

        #endregion

        #region Animation methods

        private void TimerAnimation_Tick(object sender, EventArgs e)
        {
            try
            {
                _AnimationStep++;
                // The tick after the last step stops without finishing, since every pending
                // animation has already drawn step 5.
                if (_AnimationStep > _AnimationStepCount)
                {
                    Stop(false);
                    _AnimationStep = 0;
                }
                else
                {
                    foreach (LineTransformationAnimation bottomSpaceAnimation in _PendingAnimations)
                    {
                        this._AnimatedViews.Add(bottomSpaceAnimation.TextView);
                        bottomSpaceAnimation.DrawStep(_AnimationStep);
                    }
                    // Views are reapplied only when at least one animation is pending; Start never
                    // creates an empty snapshot because it returns early for an empty queue.
                    if (_PendingAnimations.Any())
                    {
                        foreach (TextView view in this._AnimatedViews)
                        {
                            view.ApplyLineTransformationsIfPossible(this.FixedLine);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.UserInterface.Log>.SendException(ex);
            }
            finally
            {
                // Cleared in finally so the set holds only the current tick's views, even when a
                // step throws.
                this._AnimatedViews.Clear();
            }
        }

        public void AddLineAnimation(TextView textView, int line, LineTransformation destinationTransformation, Action completedCallback)
        {
            // At most one queued animation exists per view and line, and a new one replaces the
            // old.
            var animation = _Animations.FirstOrDefault(a => a.TextView == textView && a.Line == line);
            if (animation != null)
                _Animations.Remove(animation);

            var spaceAnimation = CreateBottomSpaceAnimation(textView, line, destinationTransformation, completedCallback);
            _Animations.Add(spaceAnimation);
        }

		public void Start()
		{
            // Restarting while running first completes the running animations, skipping those
            // whose view and line the new queue animates again.
            if (IsActive)
                Stop(true, _Animations);

            // With nothing queued, the timer stays off and any pending snapshot is dropped without
            // finishing.
            if (_Animations == null || _Animations.Count == 0)
            {
				Stop(false);
				return;
			}

			this._AnimationStep = 0;
            this._PendingAnimations = _Animations.ToArray();
            this._Animations.Clear();
            this._TimerAnimation.Start();
        }

		public void Stop(bool finishExpectedResult)
		{
            Stop(finishExpectedResult, Enumerable.Empty<LineTransformationAnimation>());
        }

		public void Stop(bool finishExpectedResult, IEnumerable<LineTransformationAnimation> animations)
		{
            if (this._TimerAnimation.Enabled)
			{
                this._TimerAnimation.Stop();
            }
            if (finishExpectedResult && _PendingAnimations != null)
            {
                // A pending animation is skipped when the passed list holds one with the same line
                // and view.
                foreach (LineTransformationAnimation pendingAnimation in _PendingAnimations.Where(pa => !animations.Any(a => a.Line == pa.Line && a.TextView == pa.TextView)))
                {
                    pendingAnimation.DrawLastStep();
                }
            }
            _PendingAnimations = null;
        }

        #region IDisposable Members

        /// <summary>
        /// Stops without finishing pending animations before the timer is released.
        /// </summary>
        public void Dispose()
        {
            Stop(false);
            if (_TimerAnimation != null)
            {
                _TimerAnimation.Dispose();
                _TimerAnimation = null;
            }
        }

        #endregion

        public bool IsActive
        {
            get { return this._TimerAnimation.Enabled; }
        }

		private LineTransformationAnimation CreateBottomSpaceAnimation(TextView textView, int line, LineTransformation destinationTransformation, Action completedCallback)
		{
            return new BottomSpaceLineTransformationAnimation(textView, line, destinationTransformation, this._AnimationStepCount, completedCallback);
        }

        #endregion

	}
}
