namespace ElmeLix
{
    partial class LinkedIdentifiersPlugIn
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedIdentifiersPlugIn));
            DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter3 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter4 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter5 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter6 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter7 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow9 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.Parameter parameter8 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter9 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter10 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter11 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter12 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter13 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter14 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter15 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter16 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow10 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow11 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow12 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow13 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow14 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow15 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow16 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow17 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.Parameter parameter17 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter18 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            this.clrsNavigationFields = new DevExpress.CodeRush.Core.ColorSetting();
            this.clrsNavigationLinks = new DevExpress.CodeRush.Core.ColorSetting();
            this.txtCmdLink = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.ctxInLinkedIdentifier = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.actBreakLID = new DevExpress.CodeRush.Core.Action(this.components);
            this.actBreakAllLIDs = new DevExpress.CodeRush.Core.Action(this.components);
            this.actSelectNextLID = new DevExpress.CodeRush.Core.Action(this.components);
            this.actSelectPreviousLID = new DevExpress.CodeRush.Core.Action(this.components);
            this.tpLinkedIdentifiers = new DevExpress.CodeRush.Extensions.TestProvider(this.components);
            this.txtCmdTypeLink = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.actToggleNavTextLink = new DevExpress.CodeRush.Core.Action(this.components);
            this.actNavLinkNext = new DevExpress.CodeRush.Core.Action(this.components);
            this.actNavLinkPrevious = new DevExpress.CodeRush.Core.Action(this.components);
            this.actNavLinkAccept = new DevExpress.CodeRush.Core.Action(this.components);
            this.actNavLinkAcceptAll = new DevExpress.CodeRush.Core.Action(this.components);
            this.ctxInNavLink = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.navLinkShortcuts = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.navFieldShortcuts = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.ctxInNavField = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.actNavFieldNext = new DevExpress.CodeRush.Core.Action(this.components);
            this.actNavFieldPrevious = new DevExpress.CodeRush.Core.Action(this.components);
            this.actCommitReferenceNav = new DevExpress.CodeRush.Core.Action(this.components);
            this.actCancelReferenceNav = new DevExpress.CodeRush.Core.Action(this.components);
            this.tmrShortcutsHint = new System.Windows.Forms.Timer(this.components);
            this.txtCmdTextLink = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.txtPrimaryLink = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.actToggleLink = new DevExpress.CodeRush.Core.Action(this.components);
            this.confirmChangesShortcuts = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.txtCmdTagLink = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.clgNavigationFields = new DevExpress.CodeRush.Core.ColorSettingGroupProvider(this.components);
            this.clgNavigationLinks = new DevExpress.CodeRush.Core.ColorSettingGroupProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInLinkedIdentifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actBreakLID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actBreakAllLIDs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectNextLID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectPreviousLID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpLinkedIdentifiers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleNavTextLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkPrevious)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkAccept)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkAcceptAll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNavLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNavField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavFieldNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavFieldPrevious)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCommitReferenceNav)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCancelReferenceNav)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdTextLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPrimaryLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdTagLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clgNavigationFields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clgNavigationLinks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // clrsNavigationFields
            // 
            this.clrsNavigationFields.DefaultBindingColorSetting = null;
            this.clrsNavigationFields.DefaultBindingGroup = null;
            this.clrsNavigationFields.DefaultColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(166)))));
            this.clrsNavigationFields.Description = null;
            this.clrsNavigationFields.DisplayName = "Color";
            this.clrsNavigationFields.HasFixedValue = false;
            this.clrsNavigationFields.Name = "Color";
            // 
            // clrsNavigationLinks
            // 
            this.clrsNavigationLinks.DefaultBindingColorSetting = null;
            this.clrsNavigationLinks.DefaultBindingGroup = null;
            this.clrsNavigationLinks.DefaultColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(217)))), ((int)(((byte)(152)))));
            this.clrsNavigationLinks.Description = null;
            this.clrsNavigationLinks.DisplayName = "Color";
            this.clrsNavigationLinks.HasFixedValue = false;
            this.clrsNavigationLinks.Name = "Color";
            // 
            // txtCmdLink
            // 
            this.txtCmdLink.CommandName = "Link";
            this.txtCmdLink.Description = resources.GetString("txtCmdLink.Description");
            parameter1.DefaultValue = "";
            parameter1.Description = "The identifier to link";
            parameter1.Name = "Identifier";
            parameter1.Optional = false;
            parameter2.DefaultValue = "";
            parameter2.Description = "Name of StringProvider to format text with that is being altered due to a change" +
                " to another link.";
            parameter2.Name = "InProvider";
            parameter2.Optional = true;
            parameter3.DefaultValue = "";
            parameter3.Description = "Name of StringProvider to format text before changing other links.";
            parameter3.Name = "OutProvider";
            parameter3.Optional = true;
            this.txtCmdLink.Parameters.Add(parameter1);
            this.txtCmdLink.Parameters.Add(parameter2);
            this.txtCmdLink.Parameters.Add(parameter3);
            this.txtCmdLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
            this.txtCmdLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
            this.txtCmdLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdLink_Execute);
            // 
            // ctxInLinkedIdentifier
            // 
            this.ctxInLinkedIdentifier.Description = "Satisfied if a linked identifier is active.";
            this.ctxInLinkedIdentifier.ProviderName = "System\\In Linked Identifier";
            this.ctxInLinkedIdentifier.Register = true;
            this.ctxInLinkedIdentifier.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxInLinkedIdentifier_ContextSatisfied);
            // 
            // actBreakLID
            // 
            this.actBreakLID.ActionName = "Break Linked Identifier";
            this.actBreakLID.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actBreakLID.Description = "Removes the currently active linked identifier. When bound to a shorcut, this Action should include the \"System\\In Linked Identifier\" context.";
            this.actBreakLID.ImageBackColor = System.Drawing.Color.Empty;
            this.actBreakLID.ParentMenu = null;
            this.actBreakLID.ToolbarItem.ButtonIsPressed = false;
            this.actBreakLID.ToolbarItem.Caption = null;
            this.actBreakLID.ToolbarItem.Image = null;
            this.actBreakLID.UseFeatureUI = false;
            this.actBreakLID.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actBreakLID_Execute);
            // 
            // actBreakAllLIDs
            // 
            this.actBreakAllLIDs.ActionName = "Break All Linked Identifiers";
            this.actBreakAllLIDs.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actBreakAllLIDs.Description = "Removes all linked identifiers in the currently active list. When bound to a sho" +
                "rcut, this Action should include the \"System\\In Linked Identifier\" context.";
            this.actBreakAllLIDs.ImageBackColor = System.Drawing.Color.Empty;
            this.actBreakAllLIDs.ParentMenu = null;
            this.actBreakAllLIDs.ToolbarItem.ButtonIsPressed = false;
            this.actBreakAllLIDs.ToolbarItem.Caption = null;
            this.actBreakAllLIDs.ToolbarItem.Image = null;
            this.actBreakAllLIDs.UseFeatureUI = false;
            this.actBreakAllLIDs.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actBreakAllLIDs_Execute);
            // 
            // actSelectNextLID
            // 
            this.actSelectNextLID.ActionName = "Select Next Linked Identifier";
            this.actSelectNextLID.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actSelectNextLID.Description = "Selects the next linked identifier in the file.";
            this.actSelectNextLID.ImageBackColor = System.Drawing.Color.Empty;
            this.actSelectNextLID.ToolbarItem.ButtonIsPressed = false;
            this.actSelectNextLID.ToolbarItem.Caption = null;
            this.actSelectNextLID.ToolbarItem.Image = null;
            this.actSelectNextLID.UseFeatureUI = false;
            this.actSelectNextLID.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectNextLID_Execute);
            // 
            // actSelectPreviousLID
            // 
            this.actSelectPreviousLID.ActionName = "Select Previous Linked Identifier";
            this.actSelectPreviousLID.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actSelectPreviousLID.Description = "Selects the previous linked identifier in the file.";
            this.actSelectPreviousLID.ImageBackColor = System.Drawing.Color.Empty;
            this.actSelectPreviousLID.ToolbarItem.ButtonIsPressed = false;
            this.actSelectPreviousLID.ToolbarItem.Caption = null;
            this.actSelectPreviousLID.ToolbarItem.Image = null;
            this.actSelectPreviousLID.UseFeatureUI = false;
            this.actSelectPreviousLID.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectPreviousLID_Execute);
            // 
            // tpLinkedIdentifiers
            // 
            this.tpLinkedIdentifiers.Description = "";
            this.tpLinkedIdentifiers.ProviderName = "Linked Identifiers";
            this.tpLinkedIdentifiers.Register = true;
            this.tpLinkedIdentifiers.Target = this;
            // 
            // txtCmdTypeLink
            // 
            this.txtCmdTypeLink.CommandName = "TypeLink";
            this.txtCmdTypeLink.Description = resources.GetString("txtCmdTypeLink.Description");
            parameter4.DefaultValue = "";
            parameter4.Description = "The type name to link";
            parameter4.Name = "TypeName";
            parameter4.Optional = false;
            parameter5.DefaultValue = "";
            parameter5.Description = "Name of StringProvider to format text with that is being altered due to a change" +
                " to another link.";
            parameter5.Name = "InProvider";
            parameter5.Optional = true;
            parameter6.DefaultValue = "";
            parameter6.Description = "Name of StringProvider to format text before changing other links.";
            parameter6.Name = "OutProvider";
            parameter6.Optional = true;
            this.txtCmdTypeLink.Parameters.Add(parameter4);
            this.txtCmdTypeLink.Parameters.Add(parameter5);
            this.txtCmdTypeLink.Parameters.Add(parameter6);
            this.txtCmdTypeLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
            this.txtCmdTypeLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
            this.txtCmdTypeLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTypeLink_Execute);
            // 
            // actToggleNavTextLink
            // 
            this.actToggleNavTextLink.ActionName = "ToggleNavTextLink";
            this.actToggleNavTextLink.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleNavTextLink.Description = resources.GetString("actToggleNavTextLink.Description");
            this.actToggleNavTextLink.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleNavTextLink.ToolbarItem.ButtonIsPressed = false;
            this.actToggleNavTextLink.ToolbarItem.Caption = null;
            this.actToggleNavTextLink.ToolbarItem.Image = null;
            this.actToggleNavTextLink.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleNavTextLink_Execute);
            // 
            // actNavLinkNext
            // 
            this.actNavLinkNext.ActionName = "NavLinkNext";
            this.actNavLinkNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavLinkNext.Description = "Activates the next Nav Link in the chain.";
            this.actNavLinkNext.ImageBackColor = System.Drawing.Color.Empty;
            this.actNavLinkNext.ToolbarItem.ButtonIsPressed = false;
            this.actNavLinkNext.ToolbarItem.Caption = null;
            this.actNavLinkNext.ToolbarItem.Image = null;
            this.actNavLinkNext.UseFeatureUI = false;
            this.actNavLinkNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavLinkNext_Execute);
            // 
            // actNavLinkPrevious
            // 
            this.actNavLinkPrevious.ActionName = "NavLinkPrevious";
            this.actNavLinkPrevious.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavLinkPrevious.Description = "Activates the previous Nav Link in the chain.";
            this.actNavLinkPrevious.ImageBackColor = System.Drawing.Color.Empty;
            this.actNavLinkPrevious.ToolbarItem.ButtonIsPressed = false;
            this.actNavLinkPrevious.ToolbarItem.Caption = null;
            this.actNavLinkPrevious.ToolbarItem.Image = null;
            this.actNavLinkPrevious.UseFeatureUI = false;
            this.actNavLinkPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavLinkPrevious_Execute);
            // 
            // actNavLinkAccept
            // 
            this.actNavLinkAccept.ActionName = "NavLinkAccept";
            this.actNavLinkAccept.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavLinkAccept.Description = "Accepts the text at the current Nav Link and removes this Nav \r\nLink from the cha" +
                "in. The next Link, if available, is activated.\r\n";
            this.actNavLinkAccept.ImageBackColor = System.Drawing.Color.Empty;
            this.actNavLinkAccept.ToolbarItem.ButtonIsPressed = false;
            this.actNavLinkAccept.ToolbarItem.Caption = null;
            this.actNavLinkAccept.ToolbarItem.Image = null;
            this.actNavLinkAccept.UseFeatureUI = false;
            this.actNavLinkAccept.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavLinkAccept_Execute);
            // 
            // actNavLinkAcceptAll
            // 
            this.actNavLinkAcceptAll.ActionName = "NavLinkAcceptAll";
            this.actNavLinkAcceptAll.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavLinkAcceptAll.Description = "Accepts all Nav Links and Linked Identifiers in the active \r\nchain. All links are " +
                "cleared and the chain is removed.\r\n";
            this.actNavLinkAcceptAll.ImageBackColor = System.Drawing.Color.Empty;
            this.actNavLinkAcceptAll.ToolbarItem.ButtonIsPressed = false;
            this.actNavLinkAcceptAll.ToolbarItem.Caption = null;
            this.actNavLinkAcceptAll.ToolbarItem.Image = null;
            this.actNavLinkAcceptAll.UseFeatureUI = false;
            this.actNavLinkAcceptAll.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavLinkAcceptAll_Execute);
            // 
            // ctxInNavLink
            // 
            this.ctxInNavLink.Description = "Satisfied if a navigation identifier is active.";
            this.ctxInNavLink.ProviderName = "System\\In Nav Link";
            this.ctxInNavLink.Register = true;
            this.ctxInNavLink.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxInNavLink_ContextSatisfied);
            // 
            // navLinkShortcuts
            // 
            this.navLinkShortcuts.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.navLinkShortcuts.Behavior = "Behavior";
            this.navLinkShortcuts.FeatureDetail = "NavLink";
            this.navLinkShortcuts.Key = "Key";
            shortcutsHintRow1.ActionName = "NavLinkAccept";
            shortcutsHintRow1.Behavior = "Accepts this NavLink and activates next one.";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow1.RowName = "NavLinkAccept";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "NavLinkAcceptAll";
            shortcutsHintRow2.Behavior = "Accepts all NavLinks.";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow2.RowName = "NavLinkAcceptAll";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow3.ActionName = "NavLinkNext";
            shortcutsHintRow3.Behavior = "Activates the next NavLink.";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow3.RowName = "NavLinkNext";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "NavLinkPrevious";
            shortcutsHintRow4.Behavior = "Activates the previous NavLink.";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow4.RowName = "NavLinkPrevious";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Last;
            this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow1);
            this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow2);
            this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow3);
            this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow4);
            this.navLinkShortcuts.Title = "Nav Link Active";
            this.navLinkShortcuts.UserGuidePage = null;
            // 
            // navFieldShortcuts
            // 
            this.navFieldShortcuts.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.navFieldShortcuts.Behavior = "Behavior";
            this.navFieldShortcuts.FeatureDetail = "NavField";
            this.navFieldShortcuts.Key = "Key";
            shortcutsHintRow5.ActionName = "NavFieldNext";
            shortcutsHintRow5.Behavior = "Highlights the next reference.";
            shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow5.RowName = "NavFieldNext";
            shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow6.ActionName = "NavFieldPrevious";
            shortcutsHintRow6.Behavior = "Highlights the previous reference.";
            shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow6.RowName = "NavFieldPrevious";
            shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow7.ActionName = "NavFieldCommit";
            shortcutsHintRow7.Behavior = "Closes all NavFields and removes the initial marker.";
            shortcutsHintRow7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow7.RowName = "CommitNavigation";
            shortcutsHintRow7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow8.ActionName = "NavFieldCancel";
            shortcutsHintRow8.Behavior = "Cancels reference navigation and collects the initial marker.";
            shortcutsHintRow8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow8.RowName = "CancelNavigation";
            shortcutsHintRow8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Last;
            this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow5);
            this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow6);
            this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow7);
            this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow8);
            this.navFieldShortcuts.Title = "Nav Field Active";
            this.navFieldShortcuts.UserGuidePage = null;
            // 
            // ctxInNavField
            // 
            this.ctxInNavField.Description = "Satisfied if a navigation field is active.";
            this.ctxInNavField.ProviderName = "System\\In Nav Field";
            this.ctxInNavField.Register = true;
            this.ctxInNavField.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxInNavField_ContextSatisfied);
            // 
            // actNavFieldNext
            // 
            this.actNavFieldNext.ActionName = "NavFieldNext";
            this.actNavFieldNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavFieldNext.Description = "Activates the next Nav Field in the chain.";
            this.actNavFieldNext.ImageBackColor = System.Drawing.Color.Empty;
            this.actNavFieldNext.ToolbarItem.ButtonIsPressed = false;
            this.actNavFieldNext.ToolbarItem.Caption = null;
            this.actNavFieldNext.ToolbarItem.Image = null;
            this.actNavFieldNext.UseFeatureUI = false;
            this.actNavFieldNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavFieldNext_Execute);
            // 
            // actNavFieldPrevious
            // 
            this.actNavFieldPrevious.ActionName = "NavFieldPrevious";
            this.actNavFieldPrevious.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavFieldPrevious.Description = "Activates the previous Nav Field in the chain.";
            this.actNavFieldPrevious.ImageBackColor = System.Drawing.Color.Empty;
            this.actNavFieldPrevious.ToolbarItem.ButtonIsPressed = false;
            this.actNavFieldPrevious.ToolbarItem.Caption = null;
            this.actNavFieldPrevious.ToolbarItem.Image = null;
            this.actNavFieldPrevious.UseFeatureUI = false;
            this.actNavFieldPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavFieldPrevious_Execute);
            // 
            // actCommitReferenceNav
            // 
            this.actCommitReferenceNav.ActionName = "NavFieldCommit";
            this.actCommitReferenceNav.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCommitReferenceNav.Description = "Removes all NavFields.";
            this.actCommitReferenceNav.ImageBackColor = System.Drawing.Color.Empty;
            this.actCommitReferenceNav.ToolbarItem.ButtonIsPressed = false;
            this.actCommitReferenceNav.ToolbarItem.Caption = null;
            this.actCommitReferenceNav.ToolbarItem.Image = null;
            this.actCommitReferenceNav.UseFeatureUI = false;
            this.actCommitReferenceNav.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCommitReferenceNav_Execute);
            // 
            // actCancelReferenceNav
            // 
            this.actCancelReferenceNav.ActionName = "NavFieldCancel";
            this.actCancelReferenceNav.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCancelReferenceNav.Description = "Cancel and return to start.";
            this.actCancelReferenceNav.ImageBackColor = System.Drawing.Color.Empty;
            this.actCancelReferenceNav.ToolbarItem.ButtonIsPressed = false;
            this.actCancelReferenceNav.ToolbarItem.Caption = null;
            this.actCancelReferenceNav.ToolbarItem.Image = null;
            this.actCancelReferenceNav.UseFeatureUI = false;
            this.actCancelReferenceNav.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCancelReferenceNav_Execute);
            this.actCancelReferenceNav.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCancelReferenceNav_CheckAvailability);
            // 
            // tmrShortcutsHint
            // 
            this.tmrShortcutsHint.Interval = 200;
            this.tmrShortcutsHint.Tick += new System.EventHandler(this.tmrShortcutsHint_Tick);
            // 
            // txtCmdTextLink
            // 
            this.txtCmdTextLink.CommandName = "TextLink";
            this.txtCmdTextLink.Description = resources.GetString("txtCmdTextLink.Description");
            parameter7.DefaultValue = "";
            parameter7.Description = "The text to link";
            parameter7.Name = "Text";
            parameter7.Optional = false;
            parameter8.DefaultValue = "";
            parameter8.Description = "Name of StringProvider to format text with that is being altered due to a change" +
                " to another link.";
            parameter8.Name = "InProvider";
            parameter8.Optional = true;
            parameter9.DefaultValue = "";
            parameter9.Description = "Name of StringProvider to format text before changing other links.";
            parameter9.Name = "OutProvider";
            parameter9.Optional = true;
            this.txtCmdTextLink.Parameters.Add(parameter7);
            this.txtCmdTextLink.Parameters.Add(parameter8);
            this.txtCmdTextLink.Parameters.Add(parameter9);
            this.txtCmdTextLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
            this.txtCmdTextLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
            this.txtCmdTextLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTextLink_Execute);
            // 
            // txtPrimaryLink
            // 
            this.txtPrimaryLink.CommandName = "PrimaryLink";
            this.txtPrimaryLink.Description = "";
            parameter10.DefaultValue = "";
            parameter10.Description = "Identifier";
            parameter10.Name = "Identifier";
            parameter10.Optional = false;
            parameter11.DefaultValue = "Identifier";
            parameter11.Description = "LinkType (Identifier, Type or Text)";
            parameter11.Name = "LinkType";
            parameter11.Optional = false;
            parameter12.DefaultValue = "Always";
            parameter12.Description = "Propagation (Always, Weak or Never)";
            parameter12.Name = "Propagation";
            parameter12.Optional = false;
            parameter13.DefaultValue = "";
            parameter13.Description = "PropagationGroup";
            parameter13.Name = "PropagationGroup";
            parameter13.Optional = false;
            parameter14.DefaultValue = "";
            parameter14.Description = "Name of StringProvider to format text with that is being altered due to a change" +
                " to another link.";
            parameter14.Name = "InProvider";
            parameter14.Optional = true;
            parameter15.DefaultValue = "";
            parameter15.Description = "Name of StringProvider to format text before changing other links.";
            parameter15.Name = "OutProvider";
            parameter15.Optional = true;
            this.txtPrimaryLink.Parameters.Add(parameter10);
            this.txtPrimaryLink.Parameters.Add(parameter11);
            this.txtPrimaryLink.Parameters.Add(parameter12);
            this.txtPrimaryLink.Parameters.Add(parameter13);
            this.txtPrimaryLink.Parameters.Add(parameter14);
            this.txtPrimaryLink.Parameters.Add(parameter15);
            this.txtPrimaryLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
            this.txtPrimaryLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
            this.txtPrimaryLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtPrimaryLink_Execute);
            // 
            // actToggleLink
            // 
            this.actToggleLink.ActionName = "Toggle Linked Identifier";
            this.actToggleLink.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleLink.Description = "Switches the link state";
            this.actToggleLink.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleLink.ToolbarItem.ButtonIsPressed = false;
            this.actToggleLink.ToolbarItem.Caption = null;
            this.actToggleLink.ToolbarItem.Image = null;
            this.actToggleLink.UseFeatureUI = false;
            this.actToggleLink.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleLink_Execute);
            this.actToggleLink.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actPreviewLink_CheckAvailability);
            // 
            // confirmChangesShortcuts
            // 
            this.confirmChangesShortcuts.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.confirmChangesShortcuts.Behavior = "Behavior";
            this.confirmChangesShortcuts.FeatureDetail = "NavLink";
            this.confirmChangesShortcuts.Key = "Key";
            shortcutsHintRow9.ActionName = "NavLinkNext";
            shortcutsHintRow9.Behavior = "Activates the next NavLink.";
            shortcutsHintRow9.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow9.RowName = "NavLinkNext";
            shortcutsHintRow9.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow10.ActionName = "NavLinkPrevious";
            shortcutsHintRow10.Behavior = "Activates the previous NavLink.";
            shortcutsHintRow10.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow10.RowName = "NavLinkPrevious";
            shortcutsHintRow10.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow11.ActionName = "NavFieldNext";
            shortcutsHintRow11.Behavior = "Highlights the next reference.";
            shortcutsHintRow11.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow11.RowName = "NavFieldNext";
            shortcutsHintRow11.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow12.ActionName = "NavFieldPrevious";
            shortcutsHintRow12.Behavior = "Highlights the previous reference.";
            shortcutsHintRow12.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow12.RowName = "NavFieldPrevious";
            shortcutsHintRow12.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow13.ActionName = "Confirm Changes Apply";
            shortcutsHintRow13.Behavior = "Commits changes and closes all linked identifiers.";
            shortcutsHintRow13.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow13.RowName = "CommitChanges";
            shortcutsHintRow13.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow14.ActionName = "Confirm Changes Cancel";
            shortcutsHintRow14.Behavior = "Cancels changes and stops references navigation.";
            shortcutsHintRow14.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow14.RowName = "ReplacementsCancel";
            shortcutsHintRow14.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow15.ActionName = "Confirm Changes Hide Preview";
            shortcutsHintRow15.Behavior = "Hold keys down to hide code preview.";
            shortcutsHintRow15.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow15.RowName = "PreviewChanges";
            shortcutsHintRow15.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow16.ActionName = "Toggle Linked Identifier";
            shortcutsHintRow16.Behavior = "Switches the link state.";
            shortcutsHintRow16.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow16.RowName = "ToggleLink";
            shortcutsHintRow16.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow17.ActionName = "Confirm Changes UI Toggle Focus";
            shortcutsHintRow17.Behavior = "Switches the focus from the editor to the Confirm Changes UI and vice versa.";
            shortcutsHintRow17.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Normal;
            shortcutsHintRow17.RowName = "ToggleFocus";
            shortcutsHintRow17.RowStyle = DevExpress.CodeRush.Core.RowStyle.Last;
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow9);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow10);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow11);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow12);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow13);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow14);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow15);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow16);
            this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow17);
            this.confirmChangesShortcuts.Title = STR_ConfirmChangesUIActive;
            this.confirmChangesShortcuts.UserGuidePage = null;
            // 
            // txtCmdTagLink
            // 
            this.txtCmdTagLink.CommandName = "TagLink";
            this.txtCmdTagLink.Description = resources.GetString("txtCmdTagLink.Description");
            parameter16.DefaultValue = "";
            parameter16.Description = null;
            parameter16.Name = "Identifier";
            parameter16.Optional = false;
            parameter17.DefaultValue = "";
            parameter17.Description = null;
            parameter17.Name = "InProvider";
            parameter17.Optional = true;
            parameter18.DefaultValue = "";
            parameter18.Description = null;
            parameter18.Name = "OutProvider";
            parameter18.Optional = true;
            this.txtCmdTagLink.Parameters.Add(parameter16);
            this.txtCmdTagLink.Parameters.Add(parameter17);
            this.txtCmdTagLink.Parameters.Add(parameter18);
            this.txtCmdTagLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
            this.txtCmdTagLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
            this.txtCmdTagLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTagLink_Execute);
            // 
            // clgNavigationFields
            // 
            this.clgNavigationFields.Items.AddRange(new DevExpress.CodeRush.Core.ColorSetting[] {
            this.clrsNavigationFields});
            this.clgNavigationFields.Name = "Navigation Fields";
            this.clgNavigationFields.Changed += new System.EventHandler<DevExpress.CodeRush.Core.ColorSettingsChangedEventArgs>(this.clgNavigationLinks_Changed);
            this.clgNavigationFields.CollectDefaults += new System.EventHandler<DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs>(this.clgNavigationFields_CollectDefaults);
            this.clgNavigationFields.PreparePreviewProvider += new System.EventHandler<DevExpress.CodeRush.Core.PrepareColorSettingPreviewProviderEventArgs>(this.clgNavigationFields_PreparePreviewProvider);
            // 
            // clgNavigationLinks
            // 
            this.clgNavigationLinks.Items.AddRange(new DevExpress.CodeRush.Core.ColorSetting[] {
            this.clrsNavigationLinks});
            this.clgNavigationLinks.Name = "Navigation Links";
            this.clgNavigationLinks.Changed += new System.EventHandler<DevExpress.CodeRush.Core.ColorSettingsChangedEventArgs>(this.clgNavigationLinks_Changed);
            this.clgNavigationLinks.CollectDefaults += new System.EventHandler<DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs>(this.clgNavigationLinks_CollectDefaults);
            this.clgNavigationLinks.PreparePreviewProvider += new System.EventHandler<DevExpress.CodeRush.Core.PrepareColorSettingPreviewProviderEventArgs>(this.clgNavigationLinks_PreparePreviewProvider);
            // 
            // LinkedIdentifiersPlugIn
            // 
            this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler(this.LinkedIdentifiersPlugIn_CommandExecuting);
            this.CommandExecuted += new DevExpress.CodeRush.Core.CommandExecutedEventHandler(this.LinkedIdentifiersPlugIn_CommandExecuted);
            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.LinkedIdentifiersPlugIn_DocumentClosing);
            this.DocumentSaved += new DevExpress.CodeRush.Core.DocumentEventHandler(this.LinkedIdentifiersPlugIn_DocumentSaved);
            this.TextDocumentActivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.LinkedIdentifiersPlugIn_TextDocumentActivated);
            this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.LinkedIdentifiersPlugIn_TextDocumentDeactivated);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.LinkedIdentifiersPlugIn_OptionsChanged);
            this.EditorMouseDown += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.LinkedIdentifiersPlugIn_EditorMouseDown);
            this.EditorMouseUp += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.LinkedIdentifiersPlugIn_EditorMouseUp);
            this.EditorCharacterTyping += new DevExpress.CodeRush.Core.EditorCharacterTypingEventHandler(this.LinkedIdentifiersPlugIn_EditorCharacterTyping);
            this.EditorPaint += new DevExpress.CodeRush.Core.EditorPaintEventHandler(this.LinkedIdentifiersPlugIn_EditorPaint);
            this.EditorValidateClipRegion += new DevExpress.CodeRush.Core.EditorValidateClipRegionEventHandler(this.LinkedIdentifiersPlugIn_EditorValidateClipRegion);
            this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.LinkedIdentifiersPlugIn_TextChanged);
            this.TextViewActivated += new DevExpress.CodeRush.Core.TextViewHandler(this.LinkedIdentifiersPlugIn_TextViewActivated);
            this.TextViewDeactivated += new DevExpress.CodeRush.Core.TextViewHandler(this.LinkedIdentifiersPlugIn_TextViewDeactivated);
            this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.LinkedIdentifiersPlugIn_CaretMoved);
            this.SelectionChanged += new DevExpress.CodeRush.Core.SelectionChangedEventHandler(this.LinkedIdentifiersPlugIn_SelectionChanged);
            this.UndoExecuted += new DevExpress.CodeRush.Core.UndoExecutedEventHandler(this.LinkedIdentifiersPlugIn_UndoExecuted);
            this.RedoExecuted += new DevExpress.CodeRush.Core.RedoExecutedEventHandler(this.LinkedIdentifiersPlugIn_RedoExecuted);
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInLinkedIdentifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actBreakLID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actBreakAllLIDs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectNextLID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectPreviousLID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpLinkedIdentifiers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleNavTextLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkPrevious)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkAccept)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavLinkAcceptAll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNavLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNavField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavFieldNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavFieldPrevious)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCommitReferenceNav)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCancelReferenceNav)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdTextLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPrimaryLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdTagLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clgNavigationFields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clgNavigationLinks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        private DevExpress.CodeRush.Extensions.ContextProvider ctxInLinkedIdentifier;
        private DevExpress.CodeRush.Core.Action actBreakLID;
        private DevExpress.CodeRush.Core.Action actBreakAllLIDs;
        private DevExpress.CodeRush.Core.Action actSelectNextLID;
        private DevExpress.CodeRush.Core.Action actSelectPreviousLID;
        private DevExpress.CodeRush.Extensions.TestProvider tpLinkedIdentifiers;
        private DevExpress.CodeRush.Core.TextCommand txtCmdLink;
        private DevExpress.CodeRush.Core.TextCommand txtCmdTypeLink;
        private DevExpress.CodeRush.Core.Action actToggleNavTextLink;
        private DevExpress.CodeRush.Core.Action actNavLinkNext;
        private DevExpress.CodeRush.Core.Action actNavLinkPrevious;
        private DevExpress.CodeRush.Core.Action actNavLinkAccept;
        private DevExpress.CodeRush.Core.Action actNavLinkAcceptAll;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxInNavLink;
        private DevExpress.CodeRush.Core.ShortcutsHint navLinkShortcuts;
        private DevExpress.CodeRush.Core.ShortcutsHint navFieldShortcuts;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxInNavField;
        private DevExpress.CodeRush.Core.Action actNavFieldNext;
        private DevExpress.CodeRush.Core.Action actNavFieldPrevious;
        private DevExpress.CodeRush.Core.Action actCommitReferenceNav;
        private DevExpress.CodeRush.Core.Action actCancelReferenceNav;
        private System.Windows.Forms.Timer tmrShortcutsHint;
        private DevExpress.CodeRush.Core.TextCommand txtCmdTextLink;
        private DevExpress.CodeRush.Core.TextCommand txtPrimaryLink;
        private DevExpress.CodeRush.Core.Action actToggleLink;
        private DevExpress.CodeRush.Core.ShortcutsHint confirmChangesShortcuts;
        private DevExpress.CodeRush.Core.TextCommand txtCmdTagLink;
        private DevExpress.CodeRush.Core.ColorSettingGroupProvider clgNavigationFields;
        private DevExpress.CodeRush.Core.ColorSetting clrsNavigationFields;
        private DevExpress.CodeRush.Core.ColorSettingGroupProvider clgNavigationLinks;
        private DevExpress.CodeRush.Core.ColorSetting clrsNavigationLinks;
    }
}
