/*
 * Drives the line-space animations for one view and holder. Callers queue per-line animations with
 * AddTopSpaceAnimation or AddBottomSpaceAnimation. Start then moves the queue into the running set
 * and starts the driver. Each DrawNextStep call advances every running animation one step and lays
 * out the view again around AnchorLine. Queued and running animations are kept apart, so lines
 * added during a run wait for the next Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Foundation.LineTransformations;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.VisualStudio.Text.Formatting;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations {
    class WpfTextViewVerticalAnimation : IDisposable, ILineTransformationAnimation, IAnimation {
        int animationStep;
        IAnimationDriver driver;
        List<LineTransformationAnimation> animations;
        LineTransformationAnimation[] pendingAnimations;

        public int StepCount { get; set; } = 5;

        public WpfTextViewVerticalAnimation(ITextView view, LineTransformationHolder holder, IAnimationDriver driver = null) {
            this.view = view;
            this.holder = holder;
            this.animations = new List<LineTransformationAnimation>();
            this.animationStep = 0;
            this.driver = driver ?? new DispatcherTimerAnimationDriver(this);
        }

        public int AnchorLine { get; set; }

        /// <summary>
        /// With StepCount 5, calls 1 to 5 draw steps, and the fifth snaps each line to its
        /// destination. Call 6 stops the run and completes whatever is still pending.
        /// </summary>
        public void DrawNextStep() {
            // A closed view stops without completing, which leaves lines at their last drawn
            // values.
            if (view.IsClosed) {
                Stop(false);
                this.animationStep = 0;
                return;
            }

            this.animationStep++;
            if (this.animationStep > StepCount || !this.IsPending) {
                Stop(true);
                this.animationStep = 0;
                return;
            }

            foreach (LineTransformationAnimation animation in this.pendingAnimations)
                animation.DrawStep(this.animationStep);

            if (pendingAnimations.Any())
                view.DoLayout(AnchorLine);
        }

        public void AddBottomSpaceAnimation(int line, double destinationBottomSpace, Action completedCallback) {
            // A line that is already queued is merged: the callback is added and only the bottom
            // side of its destination changes. Its deltas stay as they were measured when the line
            // was first queued.
            LineTransformationAnimation animation = animations.FirstOrDefault(a => a.Line == line);
            if (animation != null) {
                if (completedCallback != null)
                    animation.Completed += completedCallback;
                animation.DestinationTransformation = new LineTransform(animation.DestinationTransformation.TopSpace, destinationBottomSpace, animation.DestinationTransformation.VerticalScale, animation.DestinationTransformation.Right);
                return;
            }
            // A new line's destination has no top space, scale 1 and right 0. Its starting point
            // and step size are read from the holder now, not at Start.
            LineTransform destinationTransformation = new LineTransform(0.0d, destinationBottomSpace, 1.0d, 0.0d);
            animation = new LineTransformationAnimation(holder, line, destinationTransformation, this.StepCount);
            if (completedCallback != null)
                animation.Completed += completedCallback;
            this.animations.Add(animation);
        }

        /// <summary>
        /// Same as AddBottomSpaceAnimation, but for the top side; here the callback is optional.
        /// </summary>
        public void AddTopSpaceAnimation(int line, double destinationTopSpace, Action completedCallback = null) {
            LineTransformationAnimation animation = animations.FirstOrDefault(a => a.Line == line);
            if (animation != null) {
                if (completedCallback != null)
                    animation.Completed += completedCallback;
                animation.DestinationTransformation = new LineTransform(destinationTopSpace, animation.DestinationTransformation.BottomSpace, animation.DestinationTransformation.VerticalScale, animation.DestinationTransformation.Right);
                return;
            }
            LineTransform destinationTransformation = new LineTransform(destinationTopSpace, 0.0d, 1.0d, 0.0d);
            animation = new LineTransformationAnimation(holder, line, destinationTransformation, this.StepCount);
            if (completedCallback != null)
                animation.Completed += completedCallback;
            this.animations.Add(animation);
        }

        public void Start() {
            // A run still in progress is finished first. Lines that are queued again are handed
            // over with their callbacks, and the other lines snap to their destinations.
            if (IsPending)
                Stop(true, this.animations);

            // With nothing queued, the run is only stopped and pending lines are not completed.
            if (this.animations == null || this.animations.Count == 0) {
                Stop(false);
                return;
            }

            this.animationStep = 0;
            this.pendingAnimations = this.animations.ToArray();
            this.animations.Clear();
            driver.Start();
        }
        public void Stop(bool immediatelyCompletePendingAnimations) {
            Stop(immediatelyCompletePendingAnimations, Enumerable.Empty<LineTransformationAnimation>());
        }
        /// <summary>
        /// Matching is by line and holder. A matched old animation is not drawn to its end;
        /// instead, its Completed subscribers move to the new one.
        /// </summary>
        public void Stop(bool immediatelyCompletePendingAnimations, IEnumerable<LineTransformationAnimation> animations) {
            if(driver.IsRunning)
                driver.Stop();
            if (immediatelyCompletePendingAnimations && pendingAnimations != null) {

                foreach (var animation in this.pendingAnimations) {
                    var newAnimation = animations.FirstOrDefault(a => a.Line == animation.Line && a.Holder == animation.Holder);
                    if(newAnimation == null)
                        animation.DrawLastStep();
                    else
                        animation.AppendCompletedAction(newAnimation);
                }
            }

            pendingAnimations = null;
        }

        public void Dispose() {
            // Disposal drops running animations without DrawLastStep, so the holder keeps the last
            // applied values.
            Stop(immediatelyCompletePendingAnimations: false);
        }

        /// <summary>
        /// False once the driver stops, even if some animations never reached their targets.
        /// </summary>
        public bool IsPending {
            get {
                if (driver.IsRunning && pendingAnimations != null)
                    return pendingAnimations.Any(a => a.Pending);

                return false;
            }
        }

        #region Members
        ITextView view;
        LineTransformationHolder holder;
        #endregion
    }
}
