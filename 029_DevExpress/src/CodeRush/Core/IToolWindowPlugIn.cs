/*
 * A plug-in hosted in a tool window. It exposes its Windows Forms UserControl and the EnvDTE
 * Window, can be shown or hidden, and raises WindowShow and WindowHide. It receives ToolWindowArgs
 * through OnProcessArgs and the ProcessArgs event.
 */
using DevExpress.CodeRush.Common;
using EnvDTE;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {

  public interface IToolWindowPlugIn : IPlugIn {
	  [EditorBrowsable(EditorBrowsableState.Never)]
    void OnProcessArgs(ToolWindowArgs args);
    void Hide();
    void Show();
    UserControl PlugInControl { get; }
    Window Window { get; }
		[EditorBrowsable(EditorBrowsableState.Never)]
    event ProcessArgsHandler ProcessArgs;
    event EventHandler WindowHide;
    event EventHandler WindowShow;
  }
}
