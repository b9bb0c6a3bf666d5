/*
 * Raises editor mouse-down and mouse-wheel events to subscribers and logs any exception a handler
 * throws.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32;
namespace DevExpress.CodeRush.VisualStudio
{
	[Export("Editor", typeof(IMouseEvents))]
	[Export(typeof(EditorMouseEvents))]
	public class EditorMouseEvents : IMouseEvents
	{
		internal void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				MouseDown?.Invoke(e);
			}
			catch (Exception ex)
			{
				// A handler that throws leaves the event uncancelled, and handlers later in the
				// invocation list do not run for this event.
				e.Cancel = false;
				Log.SendException(ex);
			}
		}
		internal void OnMouseWheel(MouseEventArgs e)
		{
			try
			{
				MouseWheel?.Invoke(e);
			}
			catch (Exception ex)
			{
				e.Cancel = false;
				Log.SendException(ex);
			}
		}
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseWheel;
	}
}
