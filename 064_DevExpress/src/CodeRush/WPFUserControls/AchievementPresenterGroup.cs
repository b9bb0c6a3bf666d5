/*
 * Keeps presenters in registration order, ignoring duplicates, and sets or clears each one's Group
 * back-reference as it joins or leaves. Neighbor lookups and the achieved-prefix queries all work
 * on that order, so the order in which callers register items defines the progression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace DevExpress.CodeRush.WPFUserControls {
    public class AchievementPresenterGroup {
        private List<AchievementPresenter> _Achievements;
        public AchievementPresenterGroup() {
            _Achievements = new List<AchievementPresenter>();
        }

        public void RegisterAchievement(AchievementPresenter ach) {
            if(Contains(ach))
                return;
            _Achievements.Add(ach);
            ach.Group = this;
        }
        public void UnregisterAchievement(AchievementPresenter ach) {
            if(!Contains(ach))
                return;
            _Achievements.Remove(ach);
            ach.Group = null;
        }
        public bool Contains(AchievementPresenter ach) {
            return _Achievements.Contains(ach);
        }
        /// <summary>
        /// Null when the item is not registered or is the last one; with three items, index 2 is
        /// not below Count - 1 = 2.
        /// </summary>
        public AchievementPresenter GetNext(AchievementPresenter ach) {
            var index = _Achievements.IndexOf(ach);
            if(index < 0 || index >= _Achievements.Count - 1)
                return null;
            return _Achievements[index + 1];
        }
        /// <summary>
        /// Null for unregistered items (index -1) and for the first item.
        /// </summary>
        public AchievementPresenter GetPrev(AchievementPresenter ach) {
            var index = _Achievements.IndexOf(ach);
            if(index <= 0)
                return null;
            return _Achievements[index - 1];
        }
        /// <summary>
        /// Scans from the start and stops at the first locked item, so only the leading achieved
        /// run counts: for achieved, achieved, locked, achieved it returns the second item. It is
        /// null when the first item is locked or the list is empty.
        /// </summary>
        public AchievementPresenter GetLastOpened() {
            AchievementPresenter result = null;
            foreach(AchievementPresenter ach in _Achievements) {
                if(!ach.IsAchieved)
                    break;
                result = ach;
            }
            return result;
        }
        /// <summary>
        /// The item after the unlocked run. When the first item is locked, it is the first item.
        /// It is null when everything is achieved.
        /// </summary>
        public AchievementPresenter GetNearestClosed() {
            var lastOpened = GetLastOpened();
            if(lastOpened == null)
                return _Achievements.FirstOrDefault();
            return GetNext(lastOpened);
        }

        #region props
        public IEnumerable<AchievementPresenter> Achievements {
            get { return _Achievements; }
        }
        #endregion
    }
}
