/*
 * Event data that gathers achievements from handlers: each handler appends single items or ranges
 * to one list, and the raiser reads the combined list back through Achievements, which returns the
 * list itself rather than a copy.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Achievements;

namespace DevExpress.CodeRush.Core {
	public class CheckAchievementsEventArgs : EventArgs {
		List<Achievement> _Achievements;
		public CheckAchievementsEventArgs()
			: base() {
			_Achievements = new List<Achievement>();
		}
		public void AddAchievement(Achievement ach) {
			_Achievements.Add(ach);
		}
		public void AddRangeAchievements(IEnumerable<Achievement> lst) {
			_Achievements.AddRange(lst);
		}
		public IEnumerable<Achievement> Achievements {
			get { return _Achievements; }
		}
	}
}
