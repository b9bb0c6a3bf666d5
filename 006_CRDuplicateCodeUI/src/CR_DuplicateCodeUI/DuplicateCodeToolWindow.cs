/*
 * Hosts the duplicate code control inside a CodeRush tool window and serves as that control's
 * owner window. The constructor passes the control this window and whichever engine is registered
 * with DuplicateCodeService at that moment. Options load and save through OptDuplicateCode; they
 * are saved when the plug-in finalizes and when the window closes. The remaining members forward
 * progress, suppression, option changes, link drawing and focus requests to the control.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using System.Runtime.InteropServices;
using CR_DuplicateCodeUI;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.CodeRush.Common;

namespace CR_DuplicateCodeUI {
    [Guid("0508d38d-1e10-481a-8c27-bce65c12263f")]
    [Title("Duplicate Code")]
    public partial class DuplicateCodeToolWindow : ToolWindowPlugIn, IDuplicateCodeOwnerWindow {
        public DuplicateCodeToolWindow() {
            InitializeComponent();
            // The engine is read only here, so one registered after construction never reaches the
            // control.
            duplicateCodeUIControl1.SetServices(this, DuplicateCodeService.GetAnalysisEngine());
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            duplicateCodeUIControl1.SaveOptions();
            base.FinalizePlugIn();
        }
        /// <summary>
        /// Saves the control's options before hiding, so settings survive the window closing.
        /// </summary>
        public void Close() {
            duplicateCodeUIControl1.SaveOptions();
            CodeRush.ToolWindows.Hide<DuplicateCodeToolWindow>();
        }

        #region IDuplicateCodeOwnerWindow Members

        bool IDuplicateCodeOwnerWindow.IsVisible {
            get { return this.Visible; }
        }

        DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode.DuplicateCodeOptions IDuplicateCodeOwnerWindow.LoadOptions() {
            return OptDuplicateCode.LoadOptions();
        }

        void IDuplicateCodeOwnerWindow.SaveOptions(DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode.DuplicateCodeOptions options) {
            OptDuplicateCode.SaveOptions(options);
        }

        /// <summary>
        /// Handles arguments passed to the tool window by selecting the matching focused node in
        /// the control.
        /// </summary>
        private void DuplicateCodeToolWindow_ProcessArgs(ToolWindowArgs args) {
            this.duplicateCodeUIControl1.SelectFocusedNode(args);
        }

        #endregion
        /// <summary>
        /// The control itself reports task progress.
        /// </summary>
        public DevExpress.CodeRush.StructuralParser.CodeAnalysis.ITaskProgress GetTaskProgress() {
            return this.duplicateCodeUIControl1;
        }

        public void RemoveSuppressedItems(CodeIssueProvider provider) {
            this.duplicateCodeUIControl1.RemoveSuppressedItems(provider);
        }

        public void OptionsChanged(DuplicateCodeOptions oldOptions, DuplicateCodeOptions newOptions) {
            this.duplicateCodeUIControl1.OptionsChanged(oldOptions, newOptions);
        }

        /// <summary>
        /// Reads false and ignores writes while the control is null.
        /// </summary>
        public bool DrawLinks {
            get { 
                if(this.duplicateCodeUIControl1 == null)
                    return false;
                return this.duplicateCodeUIControl1.DrawLinks;
            }
            set {
                if(this.duplicateCodeUIControl1 == null)
                    return;
                this.duplicateCodeUIControl1.DrawLinks = value;
            }
        }
        /// <summary>
        /// Shows or hides the window by the Guid on this class, which identifies it to CodeRush.
        /// </summary>
        public static EnvDTE.Window ShowWindow() {
            return CodeRush.ToolWindows.Show(typeof(DuplicateCodeToolWindow).GUID);
        }

        public static EnvDTE.Window HideWindow() {
            return CodeRush.ToolWindows.Hide(typeof(DuplicateCodeToolWindow).GUID);
        }
    }
}
