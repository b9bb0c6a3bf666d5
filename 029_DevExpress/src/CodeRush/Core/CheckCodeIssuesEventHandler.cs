/*
 * Declares a callback, given a sender and arguments, for checking code issues.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckCodeIssuesEventHandler Event Arguments
	public delegate void CheckCodeIssuesEventHandler(object sender, CheckCodeIssuesEventArgs ea);
	#endregion
}
