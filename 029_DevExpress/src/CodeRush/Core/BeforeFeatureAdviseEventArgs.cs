/*
 * Declares a callback that takes no parameters and returns nothing.
 */
namespace DevExpress.CodeRush.Core {
	#region BeforeFeatureAdviseEventHandler Event Arguments
	public delegate void BeforeFeatureAdviseEventHandler();
	#endregion
}
