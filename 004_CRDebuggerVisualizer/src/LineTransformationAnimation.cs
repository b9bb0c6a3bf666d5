using System;
using DevExpress.CodeRush.Core;
using Action = System.Action;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Moves one line of a view from the transformation it has now to a target one in a fixed
    /// number of steps; the last step sets the target and calls the completion callback once.
    /// </summary>
    internal abstract class LineTransformationAnimation
    {
        private readonly LineTransformation _Start;
        private readonly LineTransformation _Destination;
        private readonly int _StepCount;
        private readonly Action _CompletedCallback;
        private bool _Completed;

        protected LineTransformationAnimation(TextView textView, int line, LineTransformation destination, int stepCount, Action completedCallback)
        {
            TextView = textView;
            Line = line;
            _Start = textView.GetLineTransformation(line);
            _Destination = destination;
            _StepCount = Math.Max(1, stepCount);
            _CompletedCallback = completedCallback;
        }

        public TextView TextView { get; private set; }
        public int Line { get; private set; }

        /// <summary>The transformation shown at the given part (0 to 1) of the way.</summary>
        protected abstract LineTransformation Interpolate(LineTransformation start, LineTransformation destination, double progress);

        public void DrawStep(int step)
        {
            if (step >= _StepCount)
            {
                DrawLastStep();
                return;
            }
            TextView.SetLineTransformation(Line, Interpolate(_Start, _Destination, (double)step / _StepCount), false);
        }

        public void DrawLastStep()
        {
            TextView.SetLineTransformation(Line, _Destination, false);
            if (_Completed)
                return;
            _Completed = true;
            _CompletedCallback?.Invoke();
        }
    }
}
