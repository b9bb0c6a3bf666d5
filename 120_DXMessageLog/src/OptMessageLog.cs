/*
 * An options page that edits message-log settings through DevExpress editors, filed under a
 * "Diagnostics" category and a "Message Log" page name. When the page is prepared or its storage
 * changes, Reload loads a MessageLogOptions from storage and pushes it into the controls.
 * Committing runs the other way: it copies the controls into the options, saves them, then calls
 * MessageLogOptions.SetAll. Editing a control marks the page Modified, and the enable-logging box
 * enables or disables the other controls. The _Options field is the state these steps share.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DX_MessageLog
{
    [UserLevel(UserLevel.NewUser)]
    public class OptMessageLog : OptionsPage
    {
        private Container components = null;
        private LabelControl lblMaxCount;
        private SpinEdit speMaxItemCount;
        private CheckEdit chkLogVsCommands;
        private CheckEdit chkLogToolWindowEvents;
        private CheckEdit chkLogToDisk;
        private CheckEdit chkEnableLogging;
        private CheckEdit chkLogShortcutCheck;
        private CheckEdit chkLogDebuggerEvents;

        /// <summary>
        /// The options being edited. Reload replaces it, and it is written to storage only on
        /// commit.
        /// </summary>
        MessageLogOptions _Options = new MessageLogOptions();

        public OptMessageLog()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Diagnostics";
        }

        public static string GetPageName() 
        {
            return "Message Log";
        }

        /// <summary>
        /// Built from the same static names that the Category and PageName overrides return, so
        /// static callers reach the same storage as the page.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); 
            }
        }

        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        /// <summary>
        /// The spin edit starts at 2000, steps by 100, allows only whole numbers and caps at
        /// 100,000,000. The page's PreparePage, CommitChanges and RestoreDefaults events are hooked
        /// at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMaxCount = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.speMaxItemCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.chkLogVsCommands = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkLogToolWindowEvents = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkLogToDisk = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkEnableLogging = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkLogShortcutCheck = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkLogDebuggerEvents = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.speMaxItemCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogVsCommands.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogToolWindowEvents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogToDisk.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableLogging.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogShortcutCheck.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogDebuggerEvents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMaxCount
            // 
            this.lblMaxCount.Location = new System.Drawing.Point(16, 47);
            this.lblMaxCount.Name = "lblMaxCount";
            this.lblMaxCount.Size = new System.Drawing.Size(84, 13);
            this.lblMaxCount.TabIndex = 0;
            this.lblMaxCount.Text = "Maximum entries:";
            // 
            // speMaxItemCount
            // 
            this.speMaxItemCount.EditValue = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.speMaxItemCount.Location = new System.Drawing.Point(120, 44);
            this.speMaxItemCount.Name = "speMaxItemCount";
            this.speMaxItemCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.speMaxItemCount.Properties.DisplayFormat.FormatString = "n0";
            this.speMaxItemCount.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.speMaxItemCount.Properties.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.speMaxItemCount.Properties.IsFloatValue = false;
            this.speMaxItemCount.Properties.Mask.EditMask = "n0";
            this.speMaxItemCount.Properties.MaxValue = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
            this.speMaxItemCount.Size = new System.Drawing.Size(96, 20);
            this.speMaxItemCount.TabIndex = 1;
            this.speMaxItemCount.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // chkLogVsCommands
            // 
            this.chkLogVsCommands.Location = new System.Drawing.Point(16, 70);
            this.chkLogVsCommands.Name = "chkLogVsCommands";
            this.chkLogVsCommands.Properties.Caption = " Log Visual Studio commands";
            this.chkLogVsCommands.Size = new System.Drawing.Size(184, 19);
            this.chkLogVsCommands.TabIndex = 2;
            this.chkLogVsCommands.CheckedChanged += new System.EventHandler(this.ValueChanged);
            this.chkLogVsCommands.EnabledChanged += new System.EventHandler(this.ValueChanged);
            // 
            // chkLogToolWindowEvents
            // 
            this.chkLogToolWindowEvents.Location = new System.Drawing.Point(16, 94);
            this.chkLogToolWindowEvents.Name = "chkLogToolWindowEvents";
            this.chkLogToolWindowEvents.Properties.Caption = " Log internal tool window events";
            this.chkLogToolWindowEvents.Size = new System.Drawing.Size(184, 19);
            this.chkLogToolWindowEvents.TabIndex = 3;
            this.chkLogToolWindowEvents.CheckedChanged += new System.EventHandler(this.ValueChanged);
            this.chkLogToolWindowEvents.EnabledChanged += new System.EventHandler(this.ValueChanged);
            // 
            // chkLogToDisk
            // 
            this.chkLogToDisk.Location = new System.Drawing.Point(16, 166);
            this.chkLogToDisk.Name = "chkLogToDisk";
            this.chkLogToDisk.Properties.Caption = " Log messages to disk";
            this.chkLogToDisk.Size = new System.Drawing.Size(285, 19);
            this.chkLogToDisk.TabIndex = 4;
            this.chkLogToDisk.CheckedChanged += new System.EventHandler(this.ValueChanged);
            this.chkLogToDisk.EnabledChanged += new System.EventHandler(this.ValueChanged);
            // 
            // chkEnableLogging
            // 
            this.chkEnableLogging.Location = new System.Drawing.Point(16, 14);
            this.chkEnableLogging.Name = "chkEnableLogging";
            this.chkEnableLogging.Properties.Caption = "Enable logging messages";
            this.chkEnableLogging.Size = new System.Drawing.Size(184, 19);
            this.chkEnableLogging.TabIndex = 5;
            this.chkEnableLogging.CheckedChanged += new System.EventHandler(this.chkEnableLogging_CheckedChanged);
            this.chkEnableLogging.EnabledChanged += new System.EventHandler(this.ValueChanged);
            // 
            // chkLogShortcutCheck
            // 
            this.chkLogShortcutCheck.Location = new System.Drawing.Point(16, 142);
            this.chkLogShortcutCheck.Name = "chkLogShortcutCheck";
            this.chkLogShortcutCheck.Properties.Caption = " Log shortcut check ";
            this.chkLogShortcutCheck.Size = new System.Drawing.Size(184, 19);
            this.chkLogShortcutCheck.TabIndex = 6;
            this.chkLogShortcutCheck.CheckedChanged += new System.EventHandler(this.ValueChanged);
            // 
            // chkLogDebuggerEvents
            // 
            this.chkLogDebuggerEvents.Location = new System.Drawing.Point(16, 118);
            this.chkLogDebuggerEvents.Name = "chkLogDebuggerEvents";
            this.chkLogDebuggerEvents.Properties.Caption = " Log debugger events";
            this.chkLogDebuggerEvents.Size = new System.Drawing.Size(184, 19);
            this.chkLogDebuggerEvents.TabIndex = 7;
            this.chkLogDebuggerEvents.CheckedChanged += new System.EventHandler(this.ValueChanged);
            this.chkLogDebuggerEvents.EnabledChanged += new System.EventHandler(this.ValueChanged);
            // 
            // OptMessageLog
            // 
            this.AutoModify = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkLogDebuggerEvents);
            this.Controls.Add(this.chkLogShortcutCheck);
            this.Controls.Add(this.chkEnableLogging);
            this.Controls.Add(this.chkLogToDisk);
            this.Controls.Add(this.chkLogToolWindowEvents);
            this.Controls.Add(this.chkLogVsCommands);
            this.Controls.Add(this.speMaxItemCount);
            this.Controls.Add(this.lblMaxCount);
            this.Name = "OptMessageLog";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptMessageLog_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptMessageLog_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptMessageLog_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.speMaxItemCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogVsCommands.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogToolWindowEvents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogToDisk.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableLogging.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogShortcutCheck.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogDebuggerEvents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Startup Provider Boilerplate Code
        private void Reload(DecoupledStorage storage)
        {
            _Options = MessageLogOptions.Load(storage);
            OptionsToControls();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            this.Reload(ea.Storage);
        }
        #endregion

        private void OptionsToControls()
        {
            speMaxItemCount.Value = _Options.MaxItemCount;
            chkLogVsCommands.Checked = _Options.LogVsCommands;
            chkLogToolWindowEvents.Checked = _Options.LogToolWindowInfo;
            chkLogToDisk.Checked = _Options.LogToDisk;
            chkEnableLogging.Checked = _Options.EnableLogging;
            chkLogShortcutCheck.Checked = _Options.LogShortcutChecks;
            chkLogDebuggerEvents.Checked = _Options.LogDebuggerInfo;
            // Called directly, so the enabled state matches the loaded value even when assigning
            // Checked did not change the box.
            UpdateControlsState();
        }

        private void ControlsToOptions()
        {
            // The cast drops any fraction. The maximum of 100,000,000 is well under int.MaxValue
            // (2,147,483,647), so it cannot overflow.
            _Options.MaxItemCount = (int)speMaxItemCount.Value;
            _Options.LogVsCommands = chkLogVsCommands.Checked;
            _Options.LogToolWindowInfo = chkLogToolWindowEvents.Checked;
            _Options.LogToDisk = chkLogToDisk.Checked;
            _Options.EnableLogging = chkEnableLogging.Checked;
            _Options.LogShortcutChecks = chkLogShortcutCheck.Checked;
            _Options.LogDebuggerInfo = chkLogDebuggerEvents.Checked;
        }

        private void OptMessageLog_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            // this gets called when the user clicks this option page in the tree.
            this.Reload(ea.Storage);
        }

        private void OptMessageLog_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            // Copying the controls first keeps stale values from being saved, and SetAll runs only
            // after the save.
            this.ControlsToOptions();
            _Options.SaveTo(ea.Storage);
            MessageLogOptions.SetAll();
        }

        private void OptMessageLog_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
        {
            // Resets the options in memory only. Storage stays untouched until CommitChanges.
            _Options.ResetToDefaults();
            OptionsToControls();

        }

        /// <summary>
        /// AutoModify is false, so the page is marked Modified only here. Many editors route
        /// CheckedChanged, ValueChanged and EnabledChanged events to this handler.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            this.Modified = true;
        }

        private void UpdateControlsState()
        {
            // chkEnableLogging is never disabled here, so logging can always be switched back on.
            bool lEnabled = chkEnableLogging.Checked;

            speMaxItemCount.Enabled = lEnabled;
            chkLogVsCommands.Enabled = lEnabled;
            chkLogToolWindowEvents.Enabled = lEnabled;
            chkLogToDisk.Enabled = lEnabled;
            chkLogShortcutCheck.Enabled = lEnabled;
            chkLogDebuggerEvents.Enabled = lEnabled;
            lblMaxCount.Enabled = lEnabled;
        }

        /// <summary>
        /// Even without ValueChanged, this toggle marks the page Modified: disabling the other
        /// check boxes raises their EnabledChanged events, which call ValueChanged.
        /// </summary>
        private void chkEnableLogging_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlsState();
        }
    }
}
