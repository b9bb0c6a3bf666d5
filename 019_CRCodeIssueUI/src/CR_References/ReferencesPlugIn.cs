/*
 * Registers a plug-in with two commands and a context for the references window. One command shows
 * references for the active item, the other toggles the window between live sync and on-command
 * modes, and the context is satisfied while the window is visible. Both commands open the window
 * first and then act on its single instance only if one exists.
 */
namespace CR_References
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using CR_References;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.General;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Extensions;
    using DevExpress.CodeRush.Menus;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    public class ReferencesPlugin : StandardPlugIn
    {
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        public ReferencesPlugin() { InitializeComponent(); }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.actShowReferences = new DevExpress.CodeRush.Core.Action(this.components);
            this.actReferencesToggleLiveSync = new DevExpress.CodeRush.Core.Action(this.components);
            this.ctxReferencesWindowIsActive = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actShowReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actReferencesToggleLiveSync)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxReferencesWindowIsActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // actShowReferences
            //
            this.actShowReferences.ActionName = "ShowReferences";
            this.actShowReferences.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actShowReferences.Description = "Shows all references for the active item.";
            this.actShowReferences.ImageBackColor = System.Drawing.Color.Empty;
            this.actShowReferences.ToolbarItem.ButtonIsPressed = false;
            this.actShowReferences.ToolbarItem.Image = null;
            this.actShowReferences.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowReferences_Execute);
            //
            // actReferencesToggleLiveSync
            //
            this.actReferencesToggleLiveSync.ActionName = "ReferencesToggleLiveSync";
            this.actReferencesToggleLiveSync.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actReferencesToggleLiveSync.Description = "Toggles the References window between Live Sync and On Command modes. When in the On Command mode, you can show all references by invoking the \"ShowReferences\" action.";
            this.actReferencesToggleLiveSync.ImageBackColor = System.Drawing.Color.Empty;
            this.actReferencesToggleLiveSync.ToolbarItem.ButtonIsPressed = false;
            this.actReferencesToggleLiveSync.ToolbarItem.Image = null;
            this.actReferencesToggleLiveSync.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actReferencesToggleLiveSync_Execute);
            //
            // ctxReferencesWindowIsActive
            //
            this.ctxReferencesWindowIsActive.Description = "Satisfied when the references window is active.";
            this.ctxReferencesWindowIsActive.ProviderName = "System\\References Window is active";
            this.ctxReferencesWindowIsActive.Register = true;
            this.ctxReferencesWindowIsActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxReferencesWindowIsActive_ContextSatisfied);
            ((System.ComponentModel.ISupportInitialize)(this.actShowReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actReferencesToggleLiveSync)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxReferencesWindowIsActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private void actShowReferences_Execute(ExecuteEventArgs ea)
        {
            // The static flag is raised only for the length of this call; the finally block lowers
            // it even when showing references fails.
            ReferencesWindow.ShowingReferencesByCommand = true;
            try
            {
                ReferencesWindow.ShowWindow();
                ReferencesWindow references = ReferencesWindow.Instance;
                if (references != null)
                {
                    references.ShowReferences();
                    // The references window didn't focus on anything, likely there were no references at all.
                    if (references.ReferenceCount <= 0)
                    {
                        // Focus goes back to the active text document so the editor is not left
                        // behind an empty window.
                        TextDocument document = CodeRush.Documents.ActiveTextDocument;
                        if (document != null)
                            document.Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure does not escape the
                // command.
                Log.SendException(ex);
            }
            finally
            {
                ReferencesWindow.ShowingReferencesByCommand = false;
            }
        }

        private void actReferencesToggleLiveSync_Execute(ExecuteEventArgs ea)
        {
            ReferencesWindow.ShowWindow();
            ReferencesWindow references = ReferencesWindow.Instance;
            if (references != null)
                references.ToggleLiveSync();
        }

        private void ctxReferencesWindowIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Satisfied exactly while the window is visible, whether or not it holds references.
            ea.Satisfied = ReferencesWindow.IsVisible;
        }

        private DevExpress.CodeRush.Core.Action actShowReferences;
        private DevExpress.CodeRush.Core.Action actReferencesToggleLiveSync;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxReferencesWindowIsActive;
        private System.ComponentModel.IContainer components;
    }
}
