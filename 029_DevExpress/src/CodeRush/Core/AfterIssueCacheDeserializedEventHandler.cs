/*
 * Declares a callback, given a sender and arguments, for the notice that follows issue-cache
 * deserialization.
 */
namespace DevExpress.CodeRush.Core {
	#region AfterIssueCacheDeserializedEventHandler Event Arguments
	public delegate void AfterIssueCacheDeserializedEventHandler(object sender, AfterIssueCacheDeserializedEventArgs ea);
	#endregion
}
