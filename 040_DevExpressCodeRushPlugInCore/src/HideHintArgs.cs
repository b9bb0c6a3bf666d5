using System;

namespace DevExpress.CodeRush.PlugInCore
{
	/// <summary>
	/// Arguments of StuckHintHidingEventHandler, raised when a hint stuck to a view is hidden.
	/// </summary>
	public class HideHintArgs : EventArgs
	{
	}
}
