/*
 * A plug-in that registers two IDE actions and applies message-log options. The show action opens
 * the MessageWindow tool window. The save action asks for a file and writes the master log's items
 * there as XML. MessageLogOptions.SetAll runs at initialization and again on every options change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;

namespace DX_MessageLog
{
    public class MessageLogPlugIn : StandardPlugIn
    {
        #region fields
        private DevExpress.CodeRush.Core.Action actShowMessageLog;
        private DevExpress.CodeRush.Core.Action actSaveMessageLog;
        #endregion fields

        public MessageLogPlugIn()
        {
            // This call is required by the Visual Component Designer.
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Applying options here and again in the OptionsChanged handler means settings take
            // effect both at load and after each later change.
            MessageLogOptions.SetAll();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region InitializeComponent
        // VSXPERT INITIALIZATION CODE
        private void InitializeComponent()
        {
            this.actShowMessageLog = new DevExpress.CodeRush.Core.Action();
            this.actSaveMessageLog = new DevExpress.CodeRush.Core.Action();
            ((System.ComponentModel.ISupportInitialize)(this.actShowMessageLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSaveMessageLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actShowMessageLog
            // 
            this.actShowMessageLog.ActionName = "ShowMessageLog";
            this.actShowMessageLog.ButtonText = "Show Message Log";
            this.actShowMessageLog.CommonMenu = default(DevExpress.CodeRush.Menus.VsCommonBar);
            this.actShowMessageLog.Description = "Shows the ZenmeRix Message Log, which is useful for diagnostic purposes.";
            this.actShowMessageLog.ImageBackColor = System.Drawing.Color.Empty;
            this.actShowMessageLog.RegisterInVS = true;
            this.actShowMessageLog.ToolbarItem.ButtonIsPressed = false;
            this.actShowMessageLog.ToolbarItem.Image = null;
            this.actShowMessageLog.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowMessageLog_Execute);
            // 
            // actSaveMessageLog
            // 
            this.actSaveMessageLog.ActionName = "SaveMessageLog";
            this.actSaveMessageLog.CommonMenu = default(DevExpress.CodeRush.Menus.VsCommonBar);
            this.actSaveMessageLog.ImageBackColor = System.Drawing.Color.Empty;
            this.actSaveMessageLog.RegisterInVS = true;
            this.actSaveMessageLog.ToolbarItem.ButtonIsPressed = false;
            this.actSaveMessageLog.ToolbarItem.Image = null;
            this.actSaveMessageLog.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSaveMessageLog_Execute);
            // 
            // MessageLogPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MessageLogPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.actShowMessageLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSaveMessageLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion InitializeComponent
        private void MessageLogPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
        {
            MessageLogOptions.SetAll();
        }

        private void actShowMessageLog_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            CodeRush.ToolWindows.Show(typeof(MessageWindow));
        }

        private void actSaveMessageLog_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            using(SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "ZenmeRix Log Files (*.dxlog)|*.dxlog";
                sfd.Title = "Save ZenmeRix Log";
                // Nothing is written unless the user confirms with OK; cancelling or closing the
                // dialog leaves the log unsaved.
                if (sfd.ShowDialog(CodeRush.IDE) == DialogResult.OK)
                {
                    // The path is used as the dialog returned it, and any error from writing is
                    // not caught here.
                    MasterLog.Items.SaveToXmlFile(sfd.FileName);
                }
            }
        }
    }
}
