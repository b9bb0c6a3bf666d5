/*
 * Declares a callback that takes no parameters and returns nothing.
 */
namespace DevExpress.CodeRush.Core {
	#region AfterFeatureAdviseEventHandler Event Arguments
	public delegate void AfterFeatureAdviseEventHandler();
	#endregion
}
