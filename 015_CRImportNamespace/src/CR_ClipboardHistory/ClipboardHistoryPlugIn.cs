/*
 * Keeps a history of clipboard text inside CodeRush. On startup it reads its settings and loads
 * the stored history, and on shutdown it saves the history. The Clipboard History action on the
 * Edit menu opens the history window. Clipboard-change events add entries unless that window is
 * closing to paste. When its options page changes, the settings are read again.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using EnvDTE;
using System.Drawing;

namespace CR_ClipboardHistory {
	public class ClipboardHistoryPlugIn : StandardPlugIn {
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.Action actClipboardHistory;

        public ClipboardHistoryPlugIn() {
            InitializeComponent();
        }

        /// <summary>
        /// LoadSettings runs first so that PersistHistory, the grid size and the entries built from
        /// them are set before ClipboardHistory.Load is called.
        /// </summary>
        override public void InitializePlugIn() {
            base.InitializePlugIn();
            LoadSettings();
            ClipboardHistory.Load();
        }

        /// <summary>
        /// The history is saved before the base class finalizes the plug-in.
        /// </summary>
        public override void FinalizePlugIn() {
            ClipboardHistory.Save();
            base.FinalizePlugIn();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.actClipboardHistory = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actClipboardHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actClipboardHistory
            // 
            this.actClipboardHistory.ActionName = "ClipboardHistory";
            this.actClipboardHistory.ButtonText = "Clipboard History";
            this.actClipboardHistory.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actClipboardHistory.Description = "Shows a history of recent clipboard operations.";
            this.actClipboardHistory.ImageBackColor = System.Drawing.Color.Empty;
            this.actClipboardHistory.ImageIndex = 184;
            this.actClipboardHistory.ParentMenu = "Edit";
            this.actClipboardHistory.Position = 15;
            this.actClipboardHistory.RegisterInVS = true;
            this.actClipboardHistory.SyncCRAndVSShortcuts = true;
            this.actClipboardHistory.ToolbarItem.ButtonIsPressed = false;
            this.actClipboardHistory.ToolbarItem.Image = null;
            this.actClipboardHistory.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actClipboardHistory_Execute);
            // 
            // ClipboardHistoryPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.PlugIn1_OptionsChanged);
            this.ClipboardChanged += new DevExpress.CodeRush.Core.ClipboardChangedEventHandler(this.PlugIn1_ClipboardChanged);
            ((System.ComponentModel.ISupportInitialize)(this.actClipboardHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

		#region Actions

        /// <summary>
        /// Runs when the action is invoked from the Edit menu or a shortcut, and opens the history
        /// window.
        /// </summary>
        private void actClipboardHistory_Execute(ExecuteEventArgs ea) {
            FrmClipHistory.ShowClipboardHistory();
		}
        #endregion
        #region Events

        #region ClipboardChanged
        // Other assemblies can raise this event in order to have text added to the clipboard history.
        private void PlugIn1_ClipboardChanged(ClipboardChangedEventArgs ea) {
            // If user pressed V without releasing the ESC key, we don't want to update the clipboard history.
            if (!FrmClipHistory.PasteOnClose) {
                ClipboardHistory.AddEntry(ea.Details);
            }
        }
        #endregion
        #region OptionsChanged
        private void LoadSettings() {
            /***************************
             * Update features
             ***************************/
            using (DecoupledStorage storage = OptClipboardHistory.Storage) {
                ClipboardHistory.PersistHistory = storage.ReadBoolean("Settings", "PersistClipboardHistory", false);
                FrmClipHistory.SelectedBorderColor = storage.ReadColor("Settings", "SelectorColor", Defaults.CursorColor);
                // Both grid dimensions default to 3 when nothing is stored. BuildEntries is called
                // only after both are read, so it sees the new row and column counts together.
                ClipboardHistory.RowCount = storage.ReadInt32("Settings", "RowCount", 3);
                ClipboardHistory.ColumnCount = storage.ReadInt32("Settings", "ColumnCount", 3);
                ClipboardHistory.BuildEntries();
            }
        }
        private void PlugIn1_OptionsChanged(OptionsChangedEventArgs ea) {
            // Settings are read again only when the changed pages include OptClipboardHistory.
            // Changes on other options pages are ignored.
            if (ea.OptionsPages.Contains(typeof(OptClipboardHistory))) {
                LoadSettings();
            }
        }
        #endregion

        #endregion
    }
}
