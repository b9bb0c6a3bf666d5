using System;

using System.ComponentModel;
using System.Xml.Serialization;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

namespace DX_PlugInManager 
{
  public partial class PlugInManager    
  {
    private System.ComponentModel.IContainer components;
    private DevExpress.CodeRush.Core.Action actShowPluginManager;

    public PlugInManager()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    
    #region Component Designer generated code
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            this.actShowPluginManager = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actShowPluginManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actShowPluginManager
            // 
            this.actShowPluginManager.ActionName = "ShowPluginManager";
            this.actShowPluginManager.ButtonText = "Plug-in Manager";
            this.actShowPluginManager.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.MainToolbar;
            this.actShowPluginManager.Description = "Opens Plug-in Manager options page";
            this.actShowPluginManager.ImageBackColor = System.Drawing.Color.Empty;
            this.actShowPluginManager.ImageIndex = 133;
            this.actShowPluginManager.ParentMenu = "Tool &Windows";
            this.actShowPluginManager.Position = 13;
            this.actShowPluginManager.ToolbarItem.ButtonIsPressed = false;
            this.actShowPluginManager.ToolbarItem.Caption = null;
            this.actShowPluginManager.ToolbarItem.Image = null;
            this.actShowPluginManager.UseFeatureUI = false;
            this.actShowPluginManager.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowPluginManager_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actShowPluginManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    #endregion
  }
}
