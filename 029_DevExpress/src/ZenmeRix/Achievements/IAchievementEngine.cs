/*
 * Lists achievements, all or those a predicate accepts, and reports whether enabled.
 */
using System;

namespace DevExpress.ZenmeRix.Achievements {
    public interface IAchievementEngine {
        Achievement[] GetAchievements();
        bool IsEnabled { get; }
        Achievement[] GetAchievements(Predicate<Achievement> check);
    }
}
