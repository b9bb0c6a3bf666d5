/*
 * A hidden callback type with the same CacheElementUpdateEventArgs signature as
 * ProjectItemLoadedEventHandler.
 */
using System.ComponentModel;
namespace DevExpress.CodeRush.Core {
  [EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void ProjectItemParsedEventHandler(CacheElementUpdateEventArgs ea);
}
