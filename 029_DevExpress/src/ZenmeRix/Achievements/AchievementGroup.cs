/*
 * Keeps a list of achievements and keeps each one's Group back-reference in step with membership:
 * registering adds it and points Group here, and unregistering removes it and clears Group.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements
{
    public class AchievementGroup
    {
        private List<Achievement> _Achievements;

        public AchievementGroup()
        {
            _Achievements = new List<Achievement>();
        }

        /// <summary>
        /// There is no duplicate check, so registering the same achievement twice lists it twice.
        /// </summary>
        public void RegisterAchievement(Achievement ach)
        {
            _Achievements.Add(ach);
            ach.Group = this;
        }

        public void UnregisterAchievement(Achievement ach)
        {
            _Achievements.Remove(ach);
            ach.Group = null;
        }

        public IEnumerable<Achievement> Achievements
        {
            get
            {
                return _Achievements;
            }
        }
    }
}
