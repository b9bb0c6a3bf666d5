/*
 * Declares an obsolete callback that is hidden from completion lists; its attribute directs
 * callers to the executing-command handler instead.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region BeforeExecuteEventHandler Event Arguments
	[Obsolete("Use CommandExecutingEventHandler event")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void BeforeExecuteEventHandler(BeforeCommandExecuteEventArgs ea);
	#endregion
}
