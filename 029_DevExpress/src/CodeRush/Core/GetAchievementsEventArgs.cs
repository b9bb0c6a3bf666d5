/*
 * Declares a callback that receives the check-achievements arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region GetAchievementsEventHandler Event Arguments
	public delegate void GetAchievementsEventHandler(CheckAchievementsEventArgs ea);
	#endregion
}
