/*
 * Handler for events carrying SetNewOptionPageEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void SetNewOptionPageEventHandler(SetNewOptionPageEventArgs ea);
}
