/*
 * Declares a callback, given a sender and arguments, that collects IntelliSense completions.
 */
namespace DevExpress.CodeRush.Core {
	#region CollectCompletionsEventHandler Event Arguments
	public delegate void CollectCompletionsEventHandler(object sender, IntellisenseCollectingCompletionsEventArgs ea);
	#endregion
}
