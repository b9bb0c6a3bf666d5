/*
 * Declares a callback that returns a bool answer, given a sender and plain EventArgs.
 */
using System;

namespace DevExpress.CodeRush.Core {
	#region CanShowInContextMenuEventHandler Event Arguments
	public delegate bool CanShowInContextMenuEventHandler(object sender, System.EventArgs ea);
	#endregion
}
