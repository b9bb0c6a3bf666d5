/*
 * Animates the top and bottom space of one editor line, moving it from its current value in a
 * holder toward a destination over a fixed number of steps. The constructor measures the per-step
 * deltas and precomputes the first step. Each DrawStep writes that step into the holder and then
 * precomputes the next one, so a step is always ready before it is drawn. Written values are
 * rounded to whole units, and the rounding error is carried into the following step. When no
 * change is left, or the step limit is reached, the animation snaps to the destination and fires
 * Completed once.
 */
using System;
using Microsoft.VisualStudio.Text.Formatting;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations {
    internal class LineTransformationAnimation {
        readonly double bottomDelta;
        readonly double topDelta;
        /// <summary>
        /// Rounding error left by the last written value (rounded minus exact). It is subtracted
        /// from the next step so the drift does not build up.
        /// </summary>
        double bottomFraction;
        double topFraction;
        readonly LineTransformationAnimationStep nextStep = new LineTransformationAnimationStep();

        public LineTransformationAnimation(
            LineTransformationHolder holder,
            int line,
            LineTransform destinationTransformation,
            int stepsCount) {
            if (holder == null)
                throw new ArgumentNullException(nameof(holder));
            this.Holder = holder;
            this.Line = line;
            this.DestinationTransformation = destinationTransformation;
            this.StepsCount = stepsCount;
            // The deltas are fixed here from the distance measured at construction. A later change
            // to DestinationTransformation moves the clamp target but does not recompute them.
            this.CalculateStepDeltas(out this.bottomDelta, out this.topDelta);
            this.bottomFraction = 0.0d;
            this.topFraction = 0.0d;
            LineTransform transformation = Holder.GetLineTransformation(Line);
            this.CalculateNextStep(transformation, this.nextStep);
        }

        public LineTransform DestinationTransformation { get; set; }
        public LineTransformationHolder Holder { get; }
        public int Line { get; }
        public int StepsCount { get; }

        /// <summary>
        /// True while the precomputed step would still change the line. CompleteAnimation makes it
        /// false by setting both sides of the step to the destination.
        /// </summary>
        public bool Pending {
            get {
                return !nextStep.IsEmpty;
            }
        }

        public event Action Completed;

        public void DrawStep(int step) {
            if (!this.Pending) {
                this.CompleteAnimation();
                return;
            }
            // Reaching StepsCount snaps the line to its destination, so rounding or a changed
            // destination cannot leave it short.
            if (step >= StepsCount) {
                this.DrawLastStep();
                return;
            }
            this.ApplyNextStep();
            LineTransform transformation = this.Holder.GetLineTransformation(this.Line);
            this.CalculateNextStep(transformation, this.nextStep);
        }

        public void DrawLastStep() {
            LineTransform transformation = this.Holder.GetLineTransformation(this.Line);
            this.CalculateLastStep(transformation, this.nextStep);
            this.ApplyNextStep();
            this.CompleteAnimation();
        }

        void ApplyNextStep() {
            // Writes are serialized by locking on the shared holder instance.
            lock (this.Holder)
                this.Holder.SetLineTransformation(this.Line, this.nextStep.NextTransformation);
        }

        void CompleteAnimation() {
            this.nextStep.SetValues(this.DestinationTransformation, this.DestinationTransformation);
            Completed?.Invoke();
            // Subscribers are dropped after one call, so callbacks run once even if
            // CompleteAnimation runs again through a later DrawLastStep.
            this.Completed = null;
        }

        void CalculateStepDeltas(out double bottomDelta, out double topDelta) {
            LineTransform transformation = this.Holder.GetLineTransformation(this.Line);
            bottomDelta = Math.Abs(transformation.BottomSpace - this.DestinationTransformation.BottomSpace) / (double)this.StepsCount;
            topDelta = Math.Abs(transformation.TopSpace - this.DestinationTransformation.TopSpace) / (double)this.StepsCount;
        }

        void CalculateNextStep(LineTransform currentTransformation, LineTransformationAnimationStep nextStep) {
            double bottomSpace = this.CalculateNextBottomSpace(currentTransformation);
            double topSpace = this.CalculateNextTopSpace(currentTransformation);
            this.CalculateNextStepCore(currentTransformation, nextStep, topSpace, bottomSpace);
        }

        double CalculateNextBottomSpace(LineTransform currentTransformation) {
            // Moves one delta toward the destination and clamps at it. Example, 0 to 12 in 5 steps
            // (delta 2.4): 2.4 is written as 2 (fraction -0.4), then 2+2.4+0.4=4.8 is written as
            // 5, then 7.2 as 7, then 9.6 as 10, and 10+2.4-0.4=12 lands exactly. Equal values
            // return the destination.
            if (currentTransformation.BottomSpace < this.DestinationTransformation.BottomSpace)
                return Math.Min(currentTransformation.BottomSpace + this.bottomDelta - this.bottomFraction, this.DestinationTransformation.BottomSpace);
            return currentTransformation.BottomSpace > this.DestinationTransformation.BottomSpace ? Math.Max(currentTransformation.BottomSpace - this.bottomDelta - this.bottomFraction, this.DestinationTransformation.BottomSpace) : this.DestinationTransformation.BottomSpace;
        }

        double CalculateNextTopSpace(LineTransform currentTransformation) {
            if (currentTransformation.TopSpace < this.DestinationTransformation.TopSpace)
                return Math.Min(currentTransformation.TopSpace + this.topDelta - this.topFraction, this.DestinationTransformation.TopSpace);
            return currentTransformation.TopSpace > this.DestinationTransformation.TopSpace ? Math.Max(currentTransformation.TopSpace - this.topDelta - this.topFraction, this.DestinationTransformation.TopSpace) : this.DestinationTransformation.TopSpace;
        }

        void CalculateLastStep(LineTransform currentTransformation, LineTransformationAnimationStep nextStep) {
            double bottomSpace = this.DestinationTransformation.BottomSpace;
            double topSpace = this.DestinationTransformation.TopSpace;
            this.CalculateNextStepCore(currentTransformation, nextStep, topSpace, bottomSpace);
        }

        void CalculateNextStepCore(LineTransform currentTransformation, LineTransformationAnimationStep nextStep, double topSpace, double bottomSpace) {
            // Truncate(x + 0.5) rounds non-negative values to the nearest whole number. The
            // fraction kept is rounded minus exact, so 2.4 gives 2 and -0.4.
            double num1 = Math.Truncate(bottomSpace + 0.5);
            this.bottomFraction = num1 - bottomSpace;
            double num2 = Math.Truncate(topSpace + 0.5);
            this.topFraction = num2 - topSpace;
            // Only top and bottom space animate; vertical scale and right are copied from the
            // current transform.
            LineTransform nextTransformation = new LineTransform(num2, num1, currentTransformation.VerticalScale, currentTransformation.Right);
            nextStep.SetValues(currentTransformation, nextTransformation);
        }

        /// <summary>
        /// Hands this animation's Completed subscribers to a replacement animation for the same
        /// line, so they fire when the replacement finishes instead.
        /// </summary>
        public void AppendCompletedAction(LineTransformationAnimation newAnimation) {
            var completed = Completed;
            if (completed != null)
                newAnimation.Completed += completed;
        }
    }
}
