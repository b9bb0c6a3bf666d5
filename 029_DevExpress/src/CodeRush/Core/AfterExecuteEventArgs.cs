using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region AfterExecuteEventHandler Event Arguments
	/// <summary>
	/// Obsolete and hidden; new code should use CommandExecutedEventHandler.
	/// </summary>
	[Obsolete("Use CommandExecutedEventHandler event")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void AfterExecuteEventHandler(AfterCommandExecuteEventArgs ea);
	#endregion
}
