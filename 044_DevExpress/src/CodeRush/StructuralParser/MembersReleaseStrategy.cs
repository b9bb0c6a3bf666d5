/*
 * Tracks when members were last used and decides from that whether they may be released.
 * MembersAccessPriority stores the last access as UTC ticks and refreshes it to now on
 * UpdatePriority and ResetToDefault. Each MembersReleaseLogic predicate casts the priority to
 * MembersAccessPriority and compares the idle time against a threshold; currentTime must be on the
 * same UTC tick scale.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
    public class MembersAccessPriority : IPriority {
        long _LastAccessTime;

        public MembersAccessPriority() {
            _LastAccessTime = DateTime.UtcNow.Ticks;
        }

        public MembersAccessPriority(long lastAccessTime) {
            _LastAccessTime = lastAccessTime;
        }

        public void UpdatePriority() {
            this._LastAccessTime = DateTime.UtcNow.Ticks;
        }

        public void ResetToDefault() {//same as UpdatePriority
            _LastAccessTime = DateTime.UtcNow.Ticks;
        }

        public long LastAccessTime {
            get { return _LastAccessTime; }
        }


        public static IPriority StartPriority() {
            MembersAccessPriority result = new MembersAccessPriority(DateTime.UtcNow.Ticks);
            return result;
        }
    }
    public class MembersReleaseLogic
    {
        const long FrequentAccess = TimeSpan.TicksPerSecond * 10; //10s
        const long AverageAccess = TimeSpan.TicksPerSecond * 15; // 15s

        /// <summary>
        /// Example: last access at t and currentTime t + 12 s gives true here, while the 15-second
        /// predicates still give false; exactly 10 s is false because the test is strict.
        /// </summary>
        public static bool ReleaseAllLogic(IPriority priority, long currentTime) {
            MembersAccessPriority accessPriority = (MembersAccessPriority)priority;
            return (currentTime - accessPriority.LastAccessTime) > FrequentAccess;
        }

        public static bool ReleaseUnusedLogic(IPriority priority, long currentTime) {
            MembersAccessPriority accessPriority = (MembersAccessPriority)priority;
            return (currentTime - accessPriority.LastAccessTime) > AverageAccess;
        }

        public static bool ReleaseNotOftenUsedLogic(IPriority priority, long currentTime) {
            MembersAccessPriority accessPriority = (MembersAccessPriority)priority;
            return (currentTime - accessPriority.LastAccessTime) > AverageAccess;
        }

        public static bool ReleaseAllExceptMostPopularLogic(IPriority priority, long currentTime) {
            MembersAccessPriority accessPriority = (MembersAccessPriority)priority;
            return (currentTime - accessPriority.LastAccessTime) > FrequentAccess;
        }

        /// <summary>
        /// Releases regardless of the priority, which is never cast or read.
        /// </summary>
        public static bool ReleaseAllMembers(IPriority priority, long currentTime) {
            return true;
        }
    }
}
