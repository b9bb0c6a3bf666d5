/*
 * Counts progress toward a maximum and marks the achievement achieved once progress reaches it. It
 * announces each counted step through the event hub, and it saves and restores progress under the
 * achievement's section alongside the base data.
 */
using System;


using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements {
	#region ProgressAchievement
	public class ProgressAchievement : Achievement, IHasProgress {
		const string
			STR_Progress = "progress";
		/// <summary>
		/// Defaults to a maximum of 1 and 1 point, so a single Step achieves it.
		/// </summary>
		public ProgressAchievement(string name)
			: this(name, 1) { }
		public ProgressAchievement(string name, int maximum)
			: this(name, maximum, 1) { }
		public ProgressAchievement(string name, int maximum, int points)
			: base(name, points) {
			Maximum = maximum;
		}
		public void Step() {
			Step(1);
		}
		/// <summary>
		/// Steps taken after the achievement is reached are ignored entirely. The change is
		/// announced even on the step that achieves; for example, with a maximum of 3 and progress
		/// at 2, Step(1) makes progress 3, calls Achieve, and then announces.
		/// </summary>
		public void Step(int value) {
			if (IsAchieved) return;
			Progress += value;
			if (Progress >= Maximum) Achieve();
			EventNexus.OnAchievementChanged(new AchievementChangedEventArgs(this));
		}
		public override void Load(DecoupledStorage storage) {
			string sectionName = GetSectionName();
			Progress = storage.ReadInt32(sectionName, STR_Progress, 0);
			base.Load(storage);
		}
		public override void Save(DecoupledStorage storage) {
			string sectionName = GetSectionName();
			storage.WriteInt32(sectionName, STR_Progress, Progress);
			base.Save(storage);
		}
		#region IHasProgress Members
		public int Maximum { get; private set; }
		public int Progress { get; private set; }
		public double ProgressPercent {
			get {
				if (Maximum == 0)
					return 100;
				// Integer division happens before the result widens to double, so progress 1 of 3
				// gives 33, not 33.33. A zero maximum counts as 100.
				return (Progress * 100) / Maximum;
			}
		}
		public string LevelName { get; set; }
		#endregion
	}
	#endregion
}
