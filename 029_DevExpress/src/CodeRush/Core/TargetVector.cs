/*
 * Measures how far a target point lies from a test point and keeps that result with a
 * NavigationTarget and optional payload for later comparison. Both distances are computed once in
 * the constructor as target minus test point.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace DevExpress.CodeRush.Core
{
    public class TargetVector
    {
        /// <summary>
        /// Takes the line and offset gaps separately, not a combined distance. For (10,4) and
        /// (12,7) the result is (2,3).
        /// </summary>
        public static SourcePoint AbsDistanceBetween(SourcePoint first, SourcePoint second)
        {
            return new SourcePoint(Math.Abs(first.Line - second.Line), Math.Abs(first.Offset - second.Offset));
        }

        /// <summary>
        /// The sign shows direction: a negative line means the first point lies above the second.
        /// </summary>
        public static SourcePoint DistanceBetween(SourcePoint first, SourcePoint second)
        {
            return new SourcePoint(first.Line - second.Line, first.Offset - second.Offset);
        }

        private readonly object data;
        private NavigationTarget navigationTarget;
        private SourcePoint absDistance, trueDistance;

        /// <summary>
        /// Example: target (10,4) and testPoint (12,7) give a trueDistance of (-2,-3) and an
        /// absDistance of (2,3).
        /// </summary>
        public TargetVector(NavigationTarget navigationTarget, SourcePoint testPoint, SourcePoint target, object data = null)
        {
            this.data = data;
            absDistance = AbsDistanceBetween(target, testPoint);
            trueDistance = DistanceBetween(target, testPoint);
            this.navigationTarget = navigationTarget;
        }

        public object Data { get { return data; } }
        public NavigationTarget NavigationTarget { get { return navigationTarget; } }
        public SourcePoint AbsDistance { get { return absDistance; } }
        public SourcePoint TrueDistance { get { return trueDistance; } }
    }
}
