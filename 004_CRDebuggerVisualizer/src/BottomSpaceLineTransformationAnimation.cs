using System;
using DevExpress.CodeRush.Core;
using Action = System.Action;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Opens or closes the space below a line (where values are shown) step by step; the other
    /// parts of the transformation take their target values at once.
    /// </summary>
    internal class BottomSpaceLineTransformationAnimation : LineTransformationAnimation
    {
        public BottomSpaceLineTransformationAnimation(TextView textView, int line, LineTransformation destination, int stepCount, Action completedCallback)
            : base(textView, line, destination, stepCount, completedCallback)
        {
        }

        protected override LineTransformation Interpolate(LineTransformation start, LineTransformation destination, double progress)
        {
            double bottomSpace = start.BottomSpace + (destination.BottomSpace - start.BottomSpace) * progress;
            return new LineTransformation(destination.TopSpace, bottomSpace, destination.VerticalScale, destination.Right);
        }
    }
}
