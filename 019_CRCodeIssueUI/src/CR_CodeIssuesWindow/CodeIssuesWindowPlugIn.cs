/*
 * A CodeRush plug-in that registers a ShowCodeIssues action. Running the action opens the
 * CodeIssuesWindow tool window, and any exception from that is logged rather than passed on to the
 * caller.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace CR_CodeIssuesWindow
{
  public class CodeIssuesWindowPlugIn : StandardPlugIn
  {
    private System.ComponentModel.IContainer components;
    private DevExpress.CodeRush.Core.Action actShowWindow;

    public CodeIssuesWindowPlugIn()
    {
      InitializeComponent();
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    /// <summary>
    /// The catch keeps a failure to open the window inside the handler; the exception goes to the
    /// general log instead of up to CodeRush.
    /// </summary>
    private void actShowWindow_Execute(ExecuteEventArgs ea)
    {
      try
      {
        CodeRush.ToolWindows.Show<CodeIssuesWindow>();
      }
      catch (Exception ex)
      {
        DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendException(ex);
      }
    }

    /// <summary>
    /// The action was created with components as its container, so disposing the container here
    /// also disposes the action.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeIssuesWindowPlugIn));
      this.actShowWindow = new DevExpress.CodeRush.Core.Action(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.actShowWindow)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actShowWindow
      // 
      this.actShowWindow.ActionName = "ShowCodeIssues";
      this.actShowWindow.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actShowWindow.Description = "Shows all code issues in active solution/project/file.";
      this.actShowWindow.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actShowWindow.ToolbarItem.ButtonIsPressed = false;
      this.actShowWindow.ToolbarItem.Caption = null;
      this.actShowWindow.ToolbarItem.Image = null;
      this.actShowWindow.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowWindow_Execute);
      ((System.ComponentModel.ISupportInitialize)(this.actShowWindow)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
  }
}
