/*
 * Declares a callback that receives the criteria-updated arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CriteriaUpdatedEventHandler Event Arguments
	public delegate void CriteriaUpdatedEventHandler(CriteriaUpdatedEventArgs ea);
	#endregion
}
