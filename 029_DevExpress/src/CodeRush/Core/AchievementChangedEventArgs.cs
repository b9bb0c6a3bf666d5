/*
 * Declares the achievement-changed callback and the arguments object it receives, which holds one
 * achievement that is fixed at construction.
 */
namespace DevExpress.CodeRush.Core {
	#region AchievementChangedEventHandler Event Arguments
	public delegate void AchievementChangedEventHandler(AchievementChangedEventArgs ea);
	#endregion

	/// <summary>
	/// Tells which achievement moved on.
	/// </summary>
	public class AchievementChangedEventArgs : System.EventArgs {
		private readonly DevExpress.ZenmeRix.Achievements.Achievement _Achievement;

		/// <summary>
		/// The achievement is stored as given, and null is not rejected.
		/// </summary>
		public AchievementChangedEventArgs(DevExpress.ZenmeRix.Achievements.Achievement achievement) {
			_Achievement = achievement;
		}

		public DevExpress.ZenmeRix.Achievements.Achievement Achievement {
			get { return _Achievement; }
		}
	}
}
