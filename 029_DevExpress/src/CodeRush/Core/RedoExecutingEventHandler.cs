/*
 * Handler for the redo-executing event, taking its RedoExecutingEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void RedoExecutingEventHandler(RedoExecutingEventArgs ea);
}
