/*
 * Declares a callback, given a sender and arguments, that decorates a code issue.
 */
namespace DevExpress.CodeRush.Core {
	#region DecorateCodeIssueEventHandler Event Arguments
	public delegate void DecorateCodeIssueEventHandler(object sender, DecorateCodeIssueEventArgs args);
	#endregion
}
