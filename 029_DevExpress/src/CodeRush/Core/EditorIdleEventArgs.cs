/*
 * Reports editor idle time: milliseconds idle, a repeat count and the time since the mouse last
 * moved. SetValues sets all three together, so one instance can be refilled.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public class EditorIdleEventArgs : EventArgs
    {
        private Int32 _MillisecondsIdle;

        private Int32 _RepeatCount;

        private TimeSpan _TimeSinceLastMouseMove;

        internal EditorIdleEventArgs()
        {
            // The default mouse time is TimeSpan.MinValue, not zero, so a default instance reports
            // a negative span.
            SetValues(0, 0, TimeSpan.MinValue);
        }

        internal EditorIdleEventArgs(Int32 millisecondsIdle, Int32 repeatCount, TimeSpan timeSinceLastMouseMove)
        {
            SetValues(millisecondsIdle, repeatCount, timeSinceLastMouseMove);
        }

        internal void SetValues(Int32 millisecondsIdle, Int32 repeatCount, TimeSpan timeSinceLastMouseMove)
        {
            _MillisecondsIdle = millisecondsIdle;
            _RepeatCount = repeatCount;
            _TimeSinceLastMouseMove = timeSinceLastMouseMove;
        }

        public override String ToString()
        {
            // Example: 500 ms idle with repeat count 2 gives {MillisecondsIdle = 500, RepeatCount
            // = 2}; the mouse time is left out.
            return @"{" + String.Format("MillisecondsIdle = {0}, RepeatCount = {1}", MillisecondsIdle, RepeatCount) + @"}";
        }

        public Int32 MillisecondsIdle { get { return _MillisecondsIdle; } }

        public Int32 RepeatCount { get { return _RepeatCount; } }

        public TimeSpan TimeSinceLastMouseMove { get { return _TimeSinceLastMouseMove; } }
    }
}
