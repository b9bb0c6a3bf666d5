/*
 * Declares ProjectItemLoadedEventHandler, a void callback that takes one
 * CacheElementUpdateEventArgs argument.
 */
namespace DevExpress.CodeRush.Core{
	public delegate void ProjectItemLoadedEventHandler(CacheElementUpdateEventArgs ea);
}
