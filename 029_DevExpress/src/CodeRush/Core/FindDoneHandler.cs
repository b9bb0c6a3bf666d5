/*
 * Declares a callback given an EnvDTE find result and whether the search was cancelled.
 */
namespace DevExpress.CodeRush.Core {
	#region FindDoneHandler
	public delegate void FindDoneHandler(EnvDTE.vsFindResult result, bool cancelled);
	#endregion
}
