/*
 * Exposes a fixed release interval of twenty seconds, expressed in TimeSpan ticks.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
    internal sealed class AccessTimeInfoHelper {
        static long _ReleaseInterval = TimeSpan.TicksPerSecond * 20;

        public static long ReleaseInterval {
            get { return _ReleaseInterval; }
        }
    }
}
