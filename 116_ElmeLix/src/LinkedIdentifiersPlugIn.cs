/*
 * Implements the editor's linked identifier engine: typing, pasting, deleting or committing an
 * IntelliSense choice inside an active link is replayed in every linked copy. The plug-in
 * registers itself as the engine, subscribes to editor, command and buffer events, and attaches
 * one LinkedIdentifierStorage to each text document, creating it on first request. Interception
 * handlers cancel the editor's own edit and repeat it through InsertText, DeleteText or
 * ExecuteCommand, which wrap the edit in a parent undo unit and then propagate it. CheckActive
 * runs after caret moves, text changes, undo and redo: it compares the links active before and
 * after, fires activation and commit events, repaints and updates the shortcut hints. Counters for
 * changes, propagation, delete locks and rollback let handlers skip edits the plug-in makes
 * itself, so Begin/End calls have to be balanced.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.CodeRush.Core;

using DevExpress.CodeRush.StructuralParser;
using CRE = DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Localization;

namespace ElmeLix {
	///////////////////////////////////////////////////////////////////
	///																 //
	///		LinkedIdentifiersPlugIn: The Linked Identifiers Engine   //
	///////////////////////////////////////////////////////////////////
	public class LinkedIdentifiersPlugIn : StandardPlugIn,
		ILinkedIdentifierEngine
	{
		/// <summary>
		/// Description given to every parent undo unit opened by PrepareForTextInsertion, so each
		/// intercepted edit and its propagation appear to the user as one undo step.
		/// </summary>
		const string UNDO_DESCRIPTION = "Linked identifier change";
		/// <summary>
		/// Command names matched against CommandExecuting and CommandExecuted. The delete, cut and
		/// case-change commands are rerouted through ExecuteCommand, paste and clipboard cycling
		/// through InsertClipboardContents, and the indent commands bracket line indenting.
		/// </summary>
		const string CMD_EditDelete = "Edit.Delete";
		const string CMD_EditDeleteBackwards = "Edit.DeleteBackwards";
		const string CMD_EditWordDeleteToStart = "Edit.WordDeleteToStart";
		const string CMD_EditWordDeleteToEnd = "Edit.WordDeleteToEnd";
		const string CMD_EditCut = "Edit.Cut";
		const string CMD_EditCopy = "Edit.Copy";
		const string CMD_EditPaste = "Edit.Paste";
		const string CMD_EditCycleClipboardRing = "Edit.CycleClipboardRing";
		const string CMD_EditMakeUppercase = "Edit.MakeUppercase";
		const string CMD_EditMakeLowercase = "Edit.MakeLowercase";
		const string CMD_EditBreakLine = "Edit.BreakLine";
		const string CMD_EditInsertTab = "Edit.InsertTab";
		const string CMD_EditCompleteWord = "Edit.CompleteWord";
		const string CMD_EditIncreaseLineIndent = "Edit.IncreaseLineIndent";

		public LinkedIdentifiersPlugIn()
		{
			// The following call is required by the Component Designer
			InitializeComponent();

			// Custom initialization

			// CAUTION: Do not directly reference CodeRush objects in constructors.
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Overwrites the English descriptions and titles that InitializeComponent put on the
		/// NavLink and NavField hints with localized strings. The keys passed to
		/// ChangeBehaviorDescription are the same strings as the rows' ActionName values, so
		/// renaming an action means changing both places. It runs in the constructor, after the
		/// rows exist.
		/// </summary>
		void LoadUserInterfaceText()
		{
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkAccept", Loc.GetString(412, "Accepts this NavLink and activates next one."));
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkAcceptAll", Loc.GetString(413, "Accepts all NavLinks."));
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkNext", Loc.GetString(414, "Activates the next NavLink."));
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkPrevious", Loc.GetString(415, "Activates the previous NavLink."));

			navLinkShortcuts.Title = Loc.GetString(411, "Nav Link Active");
			navLinkShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
			navLinkShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
			navLinkShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
			navLinkShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;

			navFieldShortcuts.ChangeBehaviorDescription("NavFieldNext", Loc.GetString(407, "Highlights the next reference."));
			navFieldShortcuts.ChangeBehaviorDescription("NavFieldPrevious", Loc.GetString(408, "Highlights the previous reference."));
			navFieldShortcuts.ChangeBehaviorDescription("NavFieldCommit", Loc.GetString(409, "Closes all NavFields and removes the initial marker."));
			navFieldShortcuts.ChangeBehaviorDescription("NavFieldCancel", Loc.GetString(410, "Cancels reference navigation and collects the initial marker."));

			navFieldShortcuts.Title = Loc.GetString(406, "Nav Field Active");
			navFieldShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
			navFieldShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
			navFieldShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
			navFieldShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;
		}

		/// <summary>
		/// The engine is registered and the settings are loaded before any event is hooked, so
		/// handlers that paint or compare settings never see them unloaded.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			DevExpress.CodeRush.Core.CodeRush.Interfaces.RegisterLinkedIdentifierEngine(this);

			LoadSettings();

			DevExpress.CodeRush.Core.EventNexus.BeforeTextExpansion += new CRE.BeforeTextExpansionEventHandler(ehBeforeTextExpansion);
			DevExpress.CodeRush.Core.EventNexus.TemplateUndoContextOpened += new DevExpress.CodeRush.Core.DefaultHandler(ehTemplateUndoContextOpened);
			DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			DevExpress.CodeRush.Core.EventNexus.TextBufferChanging += new TextBufferChangingEventHandler(ehTextBufferChanging);

			// A document that is already open when the plug-in loads gets its storage here instead
			// of waiting for an activation event. When no editor is open, both fields stay null
			// and every handler that checks them does nothing.
			_ActiveTextDocument = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
			if (_ActiveTextDocument == null)
				return;

			_ActiveStorage = GetStorageFromTextDocument(_ActiveTextDocument);
		}

		/// <summary>
		/// Removal with new delegate instances works because delegates compare equal when target
		/// and method match. The engine is unregistered before base finalization.
		/// </summary>
		public override void FinalizePlugIn()
		{
			DevExpress.CodeRush.Core.EventNexus.BeforeTextExpansion -= new CRE.BeforeTextExpansionEventHandler(ehBeforeTextExpansion);
			DevExpress.CodeRush.Core.EventNexus.TemplateUndoContextOpened -= new DevExpress.CodeRush.Core.DefaultHandler(ehTemplateUndoContextOpened);
			DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			DevExpress.CodeRush.Core.EventNexus.TextBufferChanging -= new TextBufferChangingEventHandler(ehTextBufferChanging);

			DevExpress.CodeRush.Core.CodeRush.Interfaces.UnregisterLinkedIdentifierEngine();

			base.FinalizePlugIn();
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer components: actions and text commands exposed to the host, context providers
		/// that bind shortcuts to the kind of link under the caret, shortcut hints, and the hint
		/// debounce timer.
		/// </summary>
		private DevExpress.CodeRush.Core.Action actSelectNextLID;
		private DevExpress.CodeRush.Core.Action actSelectPreviousLID;
		private DevExpress.CodeRush.Core.Action actBreakLID;
		private DevExpress.CodeRush.Core.Action actBreakAllLIDs;
		private DevExpress.CodeRush.Core.Action actNavLinkNext;
		private DevExpress.CodeRush.Core.Action actNavLinkPrevious;
		private DevExpress.CodeRush.Core.Action actNavLinkAccept;
		private DevExpress.CodeRush.Core.Action actNavLinkAcceptAll;
		private DevExpress.CodeRush.Core.Action actToggleNavTextLink;
		private DevExpress.CodeRush.Core.TextCommand txtCmdLink;
		private DevExpress.CodeRush.Core.TextCommand txtCmdTypeLink;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxInLinkedIdentifier;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxInNavLink;
		private DevExpress.CodeRush.Extensions.TestProvider tpLinkedIdentifiers;
		private DevExpress.CodeRush.Core.ShortcutsHint navLinkShortcuts;
		private DevExpress.CodeRush.Core.ShortcutsHint navFieldShortcuts;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxInNavField;
		private DevExpress.CodeRush.Core.Action actNavFieldNext;
		private DevExpress.CodeRush.Core.Action actNavFieldPrevious;
		private DevExpress.CodeRush.Core.Action actCommitReferenceNav;
		private DevExpress.CodeRush.Core.Action actCancelReferenceNav;
		/// <summary>
		/// One-shot debounce timer: UpdateShortcutHints(true) enables it, and its Tick handler
		/// disables it before recomputing the hints, about 200 ms later.
		/// </summary>
		private System.Windows.Forms.Timer tmrShortcutsHint;
		private DevExpress.CodeRush.Core.TextCommand txtCmdTextLink;
		private DevExpress.CodeRush.Core.Action actToggleLink;
		/// <summary>
		/// Hint used when the active link carries replacement info. GetShortcutsHintForLink
		/// rewrites its title and row visibility each time before it is shown.
		/// </summary>
		private DevExpress.CodeRush.Core.ShortcutsHint confirmChangesShortcuts;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Designer code builds the Link, TypeLink and TextLink text commands, each taking a
		/// required value plus optional InProvider and OutProvider string provider names, and
		/// sharing the same BeforeExpand and AfterExpand handlers. It also creates the three
		/// context providers, the actions, three shortcut hints and the timer, then hooks the
		/// plug-in's editor events.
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
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.Parameter parameter7 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter8 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter9 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow9 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow10 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow11 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow12 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow13 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow14 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow15 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow16 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow17 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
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
			this.actToggleLink = new DevExpress.CodeRush.Core.Action(this.components);
			this.confirmChangesShortcuts = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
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
			((System.ComponentModel.ISupportInitialize)(this.actToggleLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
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
			parameter2.Description = "Name of StringProvider to format text with that is being altered due to a change to another link.";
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
			this.actBreakLID.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actBreakAllLIDs.Description = "Removes all linked identifiers in the currently active list. When bound to a shorcut, this Action should include the \"System\\In Linked Identifier\" context.";
			this.actBreakAllLIDs.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actSelectNextLID.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actSelectPreviousLID.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			parameter5.Description = "Name of StringProvider to format text with that is being altered due to a change to another link.";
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
			this.actToggleNavTextLink.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actNavLinkNext.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actNavLinkPrevious.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actNavLinkAccept.Description = "Accepts the text at the current Nav Link and removes this Nav \r\nLink from the chain. The next Link, if available, is activated.\r\n";
			this.actNavLinkAccept.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actNavLinkAcceptAll.Description = "Accepts all Nav Links and Linked Identifiers in the active \r\nchain. All links are cleared and the chain is removed.\r\n";
			this.actNavLinkAcceptAll.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "NavLinkAccept";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "NavLinkAcceptAll";
			shortcutsHintRow2.Behavior = "Accepts all NavLinks.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "NavLinkAcceptAll";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow3.ActionName = "NavLinkNext";
			shortcutsHintRow3.Behavior = "Activates the next NavLink.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow3.RowName = "NavLinkNext";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.EndOfGroup;
			shortcutsHintRow4.ActionName = "NavLinkPrevious";
			shortcutsHintRow4.Behavior = "Activates the previous NavLink.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow4.RowName = "NavLinkPrevious";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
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
			shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow5.RowName = "NavFieldNext";
			shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow6.ActionName = "NavFieldPrevious";
			shortcutsHintRow6.Behavior = "Highlights the previous reference.";
			shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow6.RowName = "NavFieldPrevious";
			shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow7.ActionName = "NavFieldCommit";
			shortcutsHintRow7.Behavior = "Closes all NavFields and removes the initial marker.";
			shortcutsHintRow7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow7.RowName = "CommitNavigation";
			shortcutsHintRow7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow8.ActionName = "NavFieldCancel";
			shortcutsHintRow8.Behavior = "Cancels reference navigation and collects the initial marker.";
			shortcutsHintRow8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow8.RowName = "CancelNavigation";
			shortcutsHintRow8.RowStyle = DevExpress.CodeRush.Core.RowStyle.EndOfGroup;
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
			this.actNavFieldNext.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actNavFieldPrevious.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actCommitReferenceNav.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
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
			this.actCancelReferenceNav.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actCancelReferenceNav.ToolbarItem.ButtonIsPressed = false;
			this.actCancelReferenceNav.ToolbarItem.Caption = null;
			this.actCancelReferenceNav.ToolbarItem.Image = null;
			this.actCancelReferenceNav.UseFeatureUI = false;
			this.actCancelReferenceNav.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCancelReferenceNav_Execute);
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
			parameter8.Description = "Name of StringProvider to format text with that is being altered due to a change to another link.";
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
			// actToggleLink
			// 
			this.actToggleLink.ActionName = "Toggle Linked Identifier";
			this.actToggleLink.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actToggleLink.Description = "Switches the link state";
			this.actToggleLink.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actToggleLink.ToolbarItem.ButtonIsPressed = false;
			this.actToggleLink.ToolbarItem.Caption = null;
			this.actToggleLink.ToolbarItem.Image = null;
			this.actToggleLink.UseFeatureUI = false;
			this.actToggleLink.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleLink_Execute);
			this.actToggleLink.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actToggleLink_CheckAvailability);
			// 
			// confirmChangesShortcuts
			// 
			this.confirmChangesShortcuts.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
			this.confirmChangesShortcuts.Behavior = "Behavior";
			this.confirmChangesShortcuts.FeatureDetail = "NavLink";
			this.confirmChangesShortcuts.Key = "Key";
			shortcutsHintRow9.ActionName = "NavLinkNext";
			shortcutsHintRow9.Behavior = "Activates the next NavLink.";
			shortcutsHintRow9.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow9.RowName = "NavLinkNext";
			shortcutsHintRow9.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow10.ActionName = "NavLinkPrevious";
			shortcutsHintRow10.Behavior = "Activates the previous NavLink.";
			shortcutsHintRow10.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow10.RowName = "NavLinkPrevious";
			shortcutsHintRow10.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow11.ActionName = "NavFieldNext";
			shortcutsHintRow11.Behavior = "Highlights the next reference.";
			shortcutsHintRow11.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow11.RowName = "NavFieldNext";
			shortcutsHintRow11.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow12.ActionName = "NavFieldPrevious";
			shortcutsHintRow12.Behavior = "Highlights the previous reference.";
			shortcutsHintRow12.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow12.RowName = "NavFieldPrevious";
			shortcutsHintRow12.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow13.ActionName = "Confirm Changes Apply";
			shortcutsHintRow13.Behavior = "Commits changes and closes all linked identifiers.";
			shortcutsHintRow13.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow13.RowName = "CommitChanges";
			shortcutsHintRow13.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow14.ActionName = "Confirm Changes Cancel";
			shortcutsHintRow14.Behavior = "Cancels changes and stops references navigation.";
			shortcutsHintRow14.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow14.RowName = "ReplacementsCancel";
			shortcutsHintRow14.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow15.ActionName = "Confirm Changes Hide Preview";
			shortcutsHintRow15.Behavior = "Hold keys down to hide code preview.";
			shortcutsHintRow15.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow15.RowName = "PreviewChanges";
			shortcutsHintRow15.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow16.ActionName = "Toggle Linked Identifier";
			shortcutsHintRow16.Behavior = "Switches the link state.";
			shortcutsHintRow16.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow16.RowName = "ToggleLink";
			shortcutsHintRow16.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow17.ActionName = "Confirm Changes UI Toggle Focus";
			shortcutsHintRow17.Behavior = "Switches the focus from the editor to the Confirm Changes UI and vice versa.";
			shortcutsHintRow17.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow17.RowName = "ToggleFocus";
			shortcutsHintRow17.RowStyle = DevExpress.CodeRush.Core.RowStyle.EndOfGroup;
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow9);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow10);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow11);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow12);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow13);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow14);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow15);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow16);
			this.confirmChangesShortcuts.Shortcuts.Add(shortcutsHintRow17);
			this.confirmChangesShortcuts.Title = "Confirm Changes UI active";
			this.confirmChangesShortcuts.UserGuidePage = null;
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
			this.IntellisenseActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.LinkedIdentifiersPlugIn_IntellisenseActivated);
			this.IntellisenseDeactivated += new DevExpress.CodeRush.Core.DefaultHandler(this.LinkedIdentifiersPlugIn_IntellisenseDeactivated);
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
			((System.ComponentModel.ISupportInitialize)(this.actToggleLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Disposes the designer container, which owns every component created with
		/// this.components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Menus & Shortcuts
		#region Action Handlers
		/// <summary>
		/// Breaks only ordinary links (considerNavLink false) and leaves the selection where it is.
		/// </summary>
		private void actBreakLID_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e)
		{
			BreakCurrentLID(false, false);
			EventNexus.OnFeatureInvoked("Navigation", "Break Active Link");
		}

		/// <summary>
		/// Does nothing while the refactoring menu is open. When the Confirm Changes UI is up and
		/// the active link carries replacement info, the key commits the replacements instead of
		/// breaking links. Otherwise the active propagation group is broken and any active field is
		/// accepted.
		/// </summary>
		private void actBreakAllLIDs_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e)
		{
			if (CodeRush.Refactoring.IsMenuActive)
				return;

			bool confirmChangesModeIsActive = ReplacementModeIsActive();
			if (confirmChangesModeIsActive)
			{
				CommitReplacements();
				return;
			}

			BreakActiveLinkGroup();
			EventNexus.OnFeatureInvoked("Navigation", "Break All Links");
			AcceptActiveField();
		}

		private void actSelectNextLID_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e)
		{
			SelectNextLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Next Link");
		}

		private void actSelectPreviousLID_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e)
		{
			SelectPrevLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Previous Link");
		}

		/// <summary>
		/// Accepts the current nav link: only nav links are broken, the next one is selected, and
		/// the whole container is cleared when none remain.
		/// </summary>
		private void actNavLinkAccept_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			BreakCurrentLID(true, true);
			EventNexus.OnFeatureInvoked("Navigation", "Break Active NavLink");
		}

		/// <summary>
		/// Breaks every active list and its cross-document copies, then accepts an active field so
		/// the template field state ends with the links.
		/// </summary>
		private void actNavLinkAcceptAll_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.IsMenuActive)
				return;

			BreakAllLIDs();
			EventNexus.OnFeatureInvoked("Navigation", "Break All NavLinks");
			AcceptActiveField();
		}

		private void actNavLinkNext_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			SelectNextLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Next NavLink");
		}

		private void actNavLinkPrevious_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			SelectPrevLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Previous NavLink");
		}

		/// <summary>
		/// Flips the propagation state of the active link, re-propagates its text and repaints.
		/// </summary>
		private void actToggleNavTextLink_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			ToggleCurrentLID();
			EventNexus.OnFeatureInvoked("Navigation", "Toggle Active Link");
		}

		private void actNavFieldNext_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			SelectNextLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Next NavField");
		}

		private void actNavFieldPrevious_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			SelectPrevLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Previous NavField");
		}

		/// <summary>
		/// Replacement mode is read before BreakAllLIDs because breaking can leave no active link,
		/// and the check would then return false.
		/// </summary>
		private void actCommitReferenceNav_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.IsMenuActive)
				return;

			bool confirmChangesModeIsActive = ReplacementModeIsActive();
			BreakAllLIDs();
			if (confirmChangesModeIsActive)
				CommitReplacements();
			EventNexus.OnFeatureInvoked("Navigation", "NavFieldCommit");
		}

		/// <summary>
		/// After every link is broken, MarkerCollect is executed so the caret returns to the marker
		/// left where navigation began.
		/// </summary>
		private void actCancelReferenceNav_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.IsMenuActive)
				return;

			BreakAllLIDs();
			EventNexus.OnFeatureInvoked("Navigation", "NavFieldCancel");
			CodeRush.Command.Execute("MarkerCollect");
		}

		/// <summary>
		/// Enables or disables the active link. The Confirm Changes hint text is then refreshed,
		/// because its toggle row reads "include" or "exclude" depending on this state.
		/// </summary>
		private void actToggleLink_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			LinkedIdentifier lid = GetActiveLid();

			if (lid != null)
			{
				if (lid.IsEnabled)
					lid.Disable();
				else
					lid.Enable();

				InvalidateConfirmChangesShortcuts();
			}
		}
		#endregion

		#region Context Sataisfied Handlers
		/// <summary>
		/// The three contexts look at the first active link: ordinary link, nav link or nav field.
		/// Shortcuts bound to one context do not fire in the other two.
		/// </summary>
		private void ctxInLinkedIdentifier_ContextSatisfied(DevExpress.CodeRush.Core.ContextSatisfiedEventArgs e)
		{
			e.Satisfied = Active && LinkedIdentifierIsActive();
		}

		private void ctxInNavLink_ContextSatisfied(DevExpress.CodeRush.Core.ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = Active && NavLinkIsActive();
		}

		private void ctxInNavField_ContextSatisfied(DevExpress.CodeRush.Core.ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = Active && NavFieldIsActive();
		}
		#endregion

		/// <summary>
		/// True only while the Confirm Changes UI is shown and the active link carries replacement
		/// info.
		/// </summary>
		private bool ReplacementModeIsActive()
		{
			if (!CodeRush.ConfirmChanges.UIIsActive)
				return false;
			LinkedIdentifier lid = GetActiveLid();
			return lid != null && lid.HasReplacementInfo();
		}

		/// <summary>
		/// Texts for the toggle row: the exclude text is shown when the active link is enabled, the
		/// include text otherwise.
		/// </summary>
		const string STR_IncludeTheCode = "Includes the code in this refactoring.";
		const string STR_ExcludeTheCode = "Excludes the code from this refactoring.";

		private void CommitReplacements()
		{
			CodeRush.ConfirmChanges.CloseUI(true);
		}

		/// <summary>
		/// Rewrites the toggle row text only when the hint is visible, then redraws the hint form.
		/// </summary>
		private void InvalidateConfirmChangesShortcuts()
		{
			if (!CodeRush.Hints.IsShortcutsHintVisible(confirmChangesShortcuts))
				return;
			ValidateDescriptions(confirmChangesShortcuts);
			CodeRush.Hints.RefreshForm();
		}

		private bool IsActiveLidEnabled()
		{
			LinkedIdentifier lid = GetActiveLid();
			return lid != null && lid.HasReplacementInfo() && lid.IsEnabled;
		}

		/// <summary>
		/// Each call names one of the two texts for the row keyed by actToggleLink.ActionName.
		/// </summary>
		private void ValidateDescriptions(ShortcutsHint hint)
		{
			if (hint == null)
				return;
			if (IsActiveLidEnabled())
				hint.ChangeBehaviorDescription(actToggleLink.ActionName, STR_ExcludeTheCode);
			else
				hint.ChangeBehaviorDescription(actToggleLink.ActionName, STR_IncludeTheCode);
		}

		#region ShortcutsHints
		const string STR_ConfirmChangesUIActive = "Confirm Changes UI active";

		/// <summary>
		/// Converts the link's text range into a screen rectangle and tests it against the hint's
		/// bounds. It returns false for an empty range, a non-GDI view or an unplaced hint.
		/// </summary>
		private bool HintIntersectsRange(SourceRange range)
		{
			if (range.IsEmpty)
				return false;
			IGdiTextView view = CodeRush.Documents.ActiveTextView as IGdiTextView;
			if (view == null)
				return false;
			Rectangle hintBounds = CodeRush.Hints.ShortcutsHintBounds;
			if (hintBounds.IsEmpty)
				return false;
			Rectangle rangeRect = view.GetRectangleFromRange(range);
			rangeRect = ((TextView)view).ToScreenRect(rangeRect);
			return hintBounds.IntersectsWith(rangeRect);
		}

		/// <summary>
		/// Show is skipped when the hint is already visible and does not cover the link. It runs
		/// when the hint is hidden, or when it is visible but overlaps the link's text.
		/// </summary>
		private void ShowShortcutsHint(LinkedIdentifier link)
		{
			if (link == null)
				return;
			ShortcutsHint shortcuts = GetShortcutsHintForLink(link);
			if (shortcuts == null || (CodeRush.Hints.IsShortcutsHintVisible(shortcuts) && !HintIntersectsRange(link.Range)))
				return;
			shortcuts.Show();
		}

		/// <summary>
		/// Replacement info takes priority over the link kind. Its title is the current Confirm
		/// Changes feature name, or the fixed fallback when that name is empty. Otherwise nav
		/// fields get the NavField hint and everything else gets the NavLink hint.
		/// </summary>
		private ShortcutsHint GetShortcutsHintForLink(LinkedIdentifier link)
		{
			if (link == null)
				return null;
			if (link.HasReplacementInfo())
			{
				string confirmTitle = CodeRush.ConfirmChanges.CurrentFeature;
				if (string.IsNullOrEmpty(confirmTitle))
					confirmTitle = STR_ConfirmChangesUIActive;
				confirmChangesShortcuts.Title = confirmTitle;
				ValidateRowsVisibility(confirmChangesShortcuts, link.IsNavField);
				ValidateDescriptions(confirmChangesShortcuts);
				return confirmChangesShortcuts;
			}
			if (link.IsNavField)
				return navFieldShortcuts;
			else
				return navLinkShortcuts;
		}

		/// <summary>
		/// Decides each row in order: an unavailable action hides the row; in nav field mode the
		/// NavLink rows are hidden, otherwise the NavField rows are hidden; anything else is shown.
		/// For example, with isNavField true an available NavLinkNext row is hidden and
		/// NavFieldNext is shown. Rows whose action name is not registered keep their previous
		/// visibility.
		/// </summary>
		private void ValidateRowsVisibility(ShortcutsHint hint, bool isNavField)
		{
			if (hint == null)
				return;

			foreach (ShortcutsHintRow row in hint.Shortcuts)
			{
				if (row == null || string.IsNullOrEmpty(row.ActionName))
					continue;
				DevExpress.CodeRush.Core.Action act = CodeRush.Actions[row.ActionName];
				if (act == null)
					continue;
				if (act.GetAvailability("") == false)
					row.Visible = false;
				else if (isNavField && (STR_NavLinkActions.Contains(row.ActionName)))
					row.Visible = false;
				else if (!isNavField && (STR_NavFieldActions.Contains(row.ActionName)))
					row.Visible = false;
				else
					row.Visible = true;
			}
		}

		/// <summary>
		/// Row action names hidden outside nav field mode; they must match the ActionName values
		/// set in InitializeComponent.
		/// </summary>
		List<string> STR_NavFieldActions = new List<string>(new string[] { "NavFieldNext", "NavFieldPrevious", "NavFieldCommit", "NavFieldCancel" });

		/// <summary>
		/// The Initialized guard avoids touching the hints service when the host is not yet ready.
		/// </summary>
		private void HideShortcutHints()
		{
			if (!CodeRush.Initialized)
				return;
			if (navLinkShortcuts.Visible)
				CodeRush.Hints.HideShortcutsHint(navLinkShortcuts);
			if (navFieldShortcuts.Visible)
				CodeRush.Hints.HideShortcutsHint(navFieldShortcuts);
			if (confirmChangesShortcuts.Visible)
				CodeRush.Hints.HideShortcutsHint(confirmChangesShortcuts);
		}

		/// <summary>
		/// With useDelay the work is left to the timer tick; otherwise the hints are computed from
		/// the current active link at once.
		/// </summary>
		public void UpdateShortcutHints(bool useDelay)
		{
			if (useDelay)
			{
				tmrShortcutsHint.Enabled = true;
				return;
			}

			LinkedIdentifier[] links = GetActiveLids();
			UpdateShortcutHints(links);
		}

		/// <summary>
		/// Hints are hidden when no link is active, or when neither the editor nor the hint has
		/// focus, so clicking into the hint does not close it. Only the first link picks the hint.
		/// </summary>
		private void UpdateShortcutHints(LinkedIdentifier[] links)
		{
			if (!CodeRush.Initialized)
				return;
			if (ArrayIsNullOrEmpty(links))
			{
				HideShortcutHints();
				return;
			}
			if (!CodeRush.Editor.HasFocus && !CodeRush.Hints.ShortcutsHintIsFocused)
			{
				HideShortcutHints();
				return;
			}
			ShowShortcutsHint(links[0]);
		}

		/// <summary>
		/// Row action names hidden in nav field mode.
		/// </summary>
		List<string> STR_NavLinkActions = new List<string>(new string[] { "NavLinkAccept", "NavLinkAcceptAll", "NavLinkNext", "NavLinkPrevious" });
		#endregion ShortcutsHints
		#endregion Menus & Shortcut

		/// <summary>
		/// Finishes a template expansion that happened inside an active link. When the expansion
		/// began exactly at the link start, a point-sized link has its end moved to the end of the
		/// expansion, and a non-empty link has its start moved there. The link's text is then
		/// propagated inside a BeginChanges bracket, so TextChanged treats the edits as the
		/// plug-in's own.
		/// </summary>
		void ehAfterTextExpansion(AfterTextExpansionEventArgs e)
		{
			if (_ExpansionIdentifier == null)
				return;
			if (_ShiftExpansionIdentifier)
			{
				if (_ExpansionIdentifier.Range.IsPoint)
					_ExpansionIdentifier.MoveEnd(e.Range.End);
				else
					_ExpansionIdentifier.MoveStart(e.Range.End);
			}
			BeginChanges();
			try
			{
				_ExpansionIdentifier.PropogateText();
			}
			finally
			{
				EndChanges();
				// Cleared in finally, so a failed propagation does not leave the link attached to
				// the next expansion.
				_ExpansionIdentifier = null;
			}
		}

		/// <summary>
		/// Set by ehBeforeTextExpansion when the expansion point equals the link's start point.
		/// </summary>
		bool _ShiftExpansionIdentifier;

		/// <summary>
		/// Records the link that is active when an expansion starts, using the event's location or,
		/// when that is empty, the caret. GetActiveLids returns at most one link, so the first
		/// non-null entry is the only candidate.
		/// </summary>
		void ehBeforeTextExpansion(BeforeTextExpansionEventArgs e)
		{
			if (_ActiveStorage == null || !_ActiveStorage.Active)
				return;

			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;

			SourcePoint expansionPoint = e.Location.IsEmpty ? view.Caret.SourcePoint : e.Location;
			foreach (LinkedIdentifier lid in GetActiveLids())
			{
				if (lid != null)
				{
					_ShiftExpansionIdentifier = lid.Range.Start == new SourcePoint(expansionPoint.Line, expansionPoint.Offset);
					_ExpansionIdentifier = lid;
					return;
				}
			}
		}

		/// <summary>
		/// Adds a range-restore undo entry for each active link, so undoing a template expansion
		/// also restores the link ranges.
		/// </summary>
		void ehTemplateUndoContextOpened()
		{
			if (!_ActiveStorage.Active)
				return;

			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;

			foreach (LinkedIdentifier lid in GetActiveLids())
				lid.AddRangeRestoreUndo();
		}

		/// <summary>
		/// Context-menu handler added by EditorMouseUp.
		/// </summary>
		void ehRemoveLinkBtn_Click(object sender, DevExpress.CodeRush.Menus.MenuButtonClickEventArgs e)
		{
			BreakCurrentLID(false, false);
		}

		void ehRemoveAllLinksBtn_Click(object sender, DevExpress.CodeRush.Menus.MenuButtonClickEventArgs e)
		{
			BreakAllLIDs();
		}

		#region LinkedIdentifiersPlugIn Event Handlers
		/// <summary>
		/// Order matters: the plug-in's own nested commands are ignored first, then indent commands
		/// are bracketed, even with no active link, and only then is an active storage required.
		/// When ExecuteCommand re-runs a command, Changing is already set, so the nested
		/// CommandExecuting returns at the first check.
		/// </summary>
		private void LinkedIdentifiersPlugIn_CommandExecuting(DevExpress.CodeRush.Core.CommandExecutingEventArgs ea)
		{
			if (Changing || _ActiveTextDocument == null)
				return;

			if (ea.CommandName == CMD_EditIncreaseLineIndent)
			{
				BeginLineIndenting();
				return;
			}

			// A tab over a multi-line selection indents lines, so it is treated like
			// IncreaseLineIndent and paired with EndLineIndenting in CommandExecuted.
			if (ea.CommandName == CMD_EditInsertTab)
			{
				TextView view = CodeRush.TextViews.Active;
				SourceRange range = view.Selection.LogicalRange;
				if (range.Height > 1)
				{
					BeginLineIndenting();
					return;
				}
			}

			if (!_ActiveStorage.Active)
				return;

			LinkedIdentifier[] lids = null;
			// These two numeric command IDs break every link and accept the active field instead
			// of editing.
			if (ea.CommandID == 1550 || ea.CommandID == 452)
			{
				BreakAllLIDs();
				EventNexus.OnFeatureInvoked("Navigation", "Break All Links");
				AcceptActiveField();
				return;
			}
			switch (ea.CommandName)
			{
				case CMD_EditDelete:
				case CMD_EditDeleteBackwards:
				case CMD_EditWordDeleteToStart:
				case CMD_EditWordDeleteToEnd:
				case CMD_EditMakeUppercase:
				case CMD_EditMakeLowercase:
					{
						// The default action is cancelled only when ExecuteCommand actually ran
						// the command itself inside an undo unit and propagated the result; with
						// nav fields or no active link, the editor handles the command.
						ea.CancelDefault = ExecuteCommand(ea.CommandName) == ExecuteCommandResult.Executed;
						break;
					}
				case CMD_EditCut:
					{
						// Cut is split into a clipboard copy plus the delete path, so the removal
						// propagates like an ordinary delete.
						CodeRush.Clipboard.Copy();
						ea.CancelDefault = ExecuteCommand(CMD_EditDelete) == ExecuteCommandResult.Executed;
						break;
					}
				case CMD_EditPaste:
					{
						lids = GetActiveLids();
						// Nav fields leave paste to the editor.
						if (ContainsNavFields(lids))
							break;
						InsertClipboardContents(false);
						ea.CancelDefault = true;
						break;
					}
				case CMD_EditCycleClipboardRing:
					{
						// The ring is cycled first and the new entry is inserted with
						// keepSelection true, so the next cycle replaces the selected text.
						CodeRush.Clipboard.Cycle();

						lids = GetActiveLids();
						if (ContainsNavFields(lids))
							break;
						InsertClipboardContents(true);
						ea.CancelDefault = true;
						break;
					}
				case CMD_EditInsertTab:
					{
						// Tab goes through while IntelliSense is open; with a single-line
						// selection it is swallowed.
						if (CodeRush.Windows.IsIntellisenseActive)
						{
							break;
						}
						if (CodeRush.Selection.Exists)
						{
							ea.CancelDefault = true;
							break;
						}
						SourcePoint point = CodeRush.Caret.SourcePoint;
						// The tab is cancelled unless the caret sits exactly at the end of the
						// active link; at the end it passes through.
						foreach (LinkedIdentifier lid in GetActiveLids())
						{
							if (lid.Range.End != point)
							{
								ea.CancelDefault = true;
								break;
							}
						}
						break;
					}
				case CMD_EditBreakLine:
					{
						// While IntelliSense is open, Enter is turned into the InsertTab command
						// and the original line break is cancelled.
						if (!CodeRush.Windows.IsIntellisenseActive)
							break;
						CodeRush.Command.Execute(CMD_EditInsertTab);
						ea.CancelDefault = true;
						break;
					}
				case CMD_EditCompleteWord:
					{
						// Arms the buffer-change interception, so the next change, the completed
						// word, is propagated.
						_IntellisenseState = IntellisenseState.Active;
						break;
					}
			}
		}

		/// <summary>
		/// Closes the line-indenting brackets opened in CommandExecuting. The InsertTab case
		/// re-reads the selection height after the command has run.
		/// </summary>
		private void LinkedIdentifiersPlugIn_CommandExecuted(DevExpress.CodeRush.Core.CommandExecutedEventArgs ea)
		{
			if (Changing || _ActiveTextDocument == null)
				return;
			if (ea.CommandName == CMD_EditInsertTab)
			{
				if (CodeRush.TextViews.Active.Selection.LogicalRange.Height > 1)
					EndLineIndenting();
				return;
			}
			if (ea.CommandName == CMD_EditIncreaseLineIndent)
				EndLineIndenting();
		}

		/// <summary>
		/// Mouse-driven caret moves, expansions and the plug-in's own edits do not trigger
		/// CheckActive.
		/// </summary>
		private void LinkedIdentifiersPlugIn_CaretMoved(DevExpress.CodeRush.Core.CaretMovedEventArgs ea)
		{
			if (Changing || _IsExpanding)
				return;

			if (ea.Reason == CaretMovedReason.Mouse)
				return;

			if (_ActiveTextDocument == null)
				return;

			CheckActive();
		}

		/// <summary>
		/// The document field is cleared before Deactivate, but _ActiveStorage stays set until
		/// afterwards, because Deactivate reads the previously active links from it and commits
		/// their text.
		/// </summary>
		private void LinkedIdentifiersPlugIn_DocumentClosing(DevExpress.CodeRush.Core.DocumentEventArgs e)
		{
			if (_ActiveTextDocument != e.Document)
				return;
			_ActiveTextDocument = null;
			if (_ActiveStorage != null && _ActiveStorage.Active)
				Deactivate();
			_ActiveStorage = null;
		}

		/// <summary>
		/// Saving commits the active link's changes, raising the committed event if its text
		/// differs from the original.
		/// </summary>
		private void LinkedIdentifiersPlugIn_DocumentSaved(DevExpress.CodeRush.Core.DocumentEventArgs ea)
		{
			if (_ActiveTextDocument != ea.Document)
				return;

			if (_ActiveStorage != null && _ActiveStorage.Active)
				TriggerLinkedIdentifierCommitted(GetActiveLid());
		}

		/// <summary>
		/// Signature for the deferred character insertion posted by EditorCharacterTyping.
		/// </summary>
		delegate void EditorCharacterTypingInvokeCallback(TextView textView, char ch, bool isValidChar);

		/// <summary>
		/// Inserts the typed character through the propagating path. A false isValidChar sends it
		/// through the breaking-text path.
		/// </summary>
		private void EditorCharacterTypingCallback(TextView textView, char ch, bool isValidChar)
		{
			InsertText(textView, ch.ToString(), !isValidChar, false);
		}

		/// <summary>
		/// Cancels the editor's insertion of a printable character inside an active link that is
		/// not a nav field, and reposts it through BeginInvoke, so it is inserted after this event
		/// returns. Any open IntelliSense list is closed first.
		/// </summary>
		private void LinkedIdentifiersPlugIn_EditorCharacterTyping(DevExpress.CodeRush.Core.EditorCharacterTypingEventArgs e)
		{
			IGdiTextView gdiView = e.TextView as IGdiTextView;
			if (_ActiveTextDocument == null || gdiView == null)
				return;

			if (!_ActiveStorage.Active)
				return;

			if (CodeRush.Editor.IncrementalSearchActive)
				return;

			char ch = e.Character;
			if (char.IsControl(ch))
				return;

			LinkedIdentifier lid = GetActiveLid();
			if (lid == null)
				return;

			if (CodeRush.Windows.IsIntellisenseActive)
				CodeRush.Windows.CloseIntellisense(false);

			if (lid.IsNavField == false)
			{
				// The position tested is the caret's offset inside the link: a link starting at
				// offset 10 with the caret at 13 gives 3. The result of IsValidChar is passed on
				// as the callback's isValidChar argument.
				bool isInvalid = lid.IsValidChar(ch, lid.Text, CodeRush.Caret.Offset - lid.Range.Start.Offset);
				gdiView.BeginInvoke(new EditorCharacterTypingInvokeCallback(EditorCharacterTypingCallback), new object[] { gdiView, ch, isInvalid });
				e.Cancel = true;
			}
		}

		delegate void IntellisensePropogationInvokeCallback(LinkedIdentifierStorage storage, LinkedIdentifier link, TextChangeType changeType, SourceRange deletion, string newText);

		/// <summary>
		/// Replays a buffer change captured in ehTextBufferChanging against the one link involved,
		/// through DeleteText and InsertText, so it is propagated. A substitution is a delete
		/// followed by an insert, and the flag exposed through
		/// ILinkedIdentifierEngine.IntellisenseWasPropogated is set afterwards.
		/// </summary>
		private void IntellisensePropogationCallback(LinkedIdentifierStorage storage, LinkedIdentifier link, TextChangeType changeType, SourceRange deletion, string newText)
		{
			if (storage == null || storage.TextDocument == null || link == null)
				return;

			TextDocument document = storage.TextDocument;
			TextView view = document.LastActiveView;

			LinkedIdentifier[] ids = new LinkedIdentifier[] { link };
			switch (changeType)
			{

				case TextChangeType.None:
					return;
				case TextChangeType.Delete:
					DeleteText(document, deletion, ids);
					break;
				case TextChangeType.Substitution:
					DeleteText(document, deletion, ids);
					InsertText(view, newText, false);
					break;
				case TextChangeType.Insert:
					InsertText(view, newText, false);
					break;
			}
			_IntellisenseWasPropogated = true;
		}

		/// <summary>
		/// The link active when the list opens is remembered, so the completed text is applied to
		/// that link even if the active link changes before the buffer change arrives.
		/// </summary>
		private void LinkedIdentifiersPlugIn_IntellisenseActivated()
		{
			_IntellisenseState = IntellisenseState.Active;
			_IntellisenseLink = GetActiveLid();
		}

		private void LinkedIdentifiersPlugIn_IntellisenseDeactivated()
		{
			_IntellisenseState = IntellisenseState.NotActive;
		}

		/// <summary>
		/// Propagation is refused during incremental search, undo, rollback, the plug-in's own
		/// changes, or when a nav field is active.
		/// </summary>
		private bool CanPropagateIntellisense()
		{
			return _ActiveTextDocument != null &&
				_ActiveStorage.Active &&
				CodeRush.Editor.IncrementalSearchActive == false &&
				CodeRush.UndoStack.IsUndoing == false &&
				RollingBackLidChanges == false &&
				Changing == false &&
				NavFieldIsActive() == false;
		}

		/// <summary>
		/// Intercepts the first buffer change after IntelliSense was armed. The state is reset at
		/// once, so only that one change is taken. The new text is trimmed, the original change is
		/// cancelled, and the captured deletion range and text are replayed later through
		/// IntellisensePropogationCallback.
		/// </summary>
		void ehTextBufferChanging(TextBufferChangingEventArgs ea)
		{
			if (_IntellisenseState == IntellisenseState.NotActive)
				return;	// lets discard not interesting cases

			if (CanPropagateIntellisense() == false)
				return;

			IGdiTextView gdiView = _ActiveTextDocument.LastActiveView as IGdiTextView;
			if (gdiView == null)
				return;

			if (_IntellisenseState == IntellisenseState.Active)
			{
				_IntellisenseState = IntellisenseState.NotActive;

				if (CodeRush.Windows.IsIntellisenseActive)
					CodeRush.Windows.CloseIntellisense(false);

				string text = ea.NewText.Trim();

				LinkedIdentifier lid = _IntellisenseLink;
				// Falls back to the current active link when none was recorded at activation.
				if (lid == null)
					lid = GetActiveLid();
				_IntellisenseLink = null;
				gdiView.BeginInvoke(new IntellisensePropogationInvokeCallback(IntellisensePropogationCallback), new object[] {
					_ActiveStorage,
					lid,
					ea.TextChangeType,
					ea.DeletionRange,
					text
			    });
				ea.Cancel = true;
			}
		}

		/// <summary>
		/// Armed by IntelliSense activation or the CompleteWord command; disarmed by deactivation
		/// or by the first intercepted change.
		/// </summary>
		private IntellisenseState _IntellisenseState = IntellisenseState.NotActive;
		private LinkedIdentifier _IntellisenseLink;
		/// <summary>
		/// Set on right mouse down, so the following mouse up rebuilds the text context menu
		/// buttons.
		/// </summary>
		private bool _RightMouseButtonClicked = false;

		private void LinkedIdentifiersPlugIn_EditorMouseDown(DevExpress.CodeRush.Core.EditorMouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Right)
				return;
			_RightMouseButtonClicked = true;
		}

		/// <summary>
		/// Deletes the buttons added on the previous right-click and adds fresh ones only when a
		/// list is active. The flag is reset in finally, so it is cleared even on an early return.
		/// </summary>
		private void LinkedIdentifiersPlugIn_EditorMouseUp(EditorMouseEventArgs ea)
		{
			if (!_RightMouseButtonClicked)
				return;
			try
			{
				if (_RemoveLinkBtn != null)
				{
					_RemoveLinkBtn.Delete();
					_RemoveLinkBtn = null;
				}
				if (_RemoveAllLinksBtn != null)
				{
					_RemoveAllLinksBtn.Delete();
					_RemoveAllLinksBtn = null;
				}
				LinkedIdentifierList[] activeLists = _ActiveStorage.GetActiveLists();
				if (activeLists.Length == 0)
					return;
				DevExpress.CodeRush.Menus.MenuBar popup = DevExpress.CodeRush.Core.CodeRush.Menus.Bars[DevExpress.CodeRush.Menus.VsCommonBar.Text];
				_RemoveLinkBtn = popup.AddButton();
				_RemoveLinkBtn.BeginGroup = true;
				_RemoveLinkBtn.Caption = "Break This Link";
				_RemoveLinkBtn.Click += new DevExpress.CodeRush.Menus.MenuButtonClickEventHandler(ehRemoveLinkBtn_Click);
				_RemoveAllLinksBtn = popup.AddButton();
				_RemoveAllLinksBtn.Caption = "Break All Links";
				_RemoveAllLinksBtn.Click += new DevExpress.CodeRush.Menus.MenuButtonClickEventHandler(ehRemoveAllLinksBtn_Click);
			}
			finally
			{
				_RightMouseButtonClicked = false;
			}
		}

		/// <summary>
		/// Painting is skipped during rollback. Link colors come from the three settings objects,
		/// while "old" links use a fixed gray outline and a translucent light gray fill.
		/// </summary>
		private void LinkedIdentifiersPlugIn_EditorPaint(DevExpress.CodeRush.Core.EditorPaintEventArgs ea)
		{
			if (RollingBackLidChanges)
				return;

			if (_ActiveTextDocument == null)
				return;

			Color fillColor = LinksSettings.FillColor;
			Color borderColor = LinksSettings.BorderColor;
			Color navLinkColor = NavLinksSettings.LineColor;
			Color navFieldColor = NavFieldsSettings.LineColor;
			Color oldColor = Color.Gray;
			Color oldFillColor = Color.FromArgb(37, Color.LightGray);

			_ActiveStorage.Paint(ea, borderColor, fillColor, oldColor, oldFillColor, navLinkColor, navFieldColor);
		}

		private void LinkedIdentifiersPlugIn_EditorValidateClipRegion(DevExpress.CodeRush.Core.EditorValidateClipRegionEventArgs ea)
		{
		}

		/// <summary>
		/// Any change to one of the three option pages reloads all settings and repaints the views,
		/// so new colors appear at once.
		/// </summary>
		private void LinkedIdentifiersPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptLinkedIdentifiers)) ||
				ea.OptionsPages.Contains(typeof(OptNavLinks)) ||
				ea.OptionsPages.Contains(typeof(OptNavFields)))
			{
				LoadSettings();
				if (_ActiveTextDocument != null)
					_ActiveTextDocument.RefreshViews();
			}
		}

		/// <summary>
		/// Same guards as CaretMoved: mouse-driven selections and the plug-in's own edits do not
		/// trigger CheckActive.
		/// </summary>
		private void LinkedIdentifiersPlugIn_SelectionChanged(DevExpress.CodeRush.Core.SelectionChangedEventArgs ea)
		{
			if (Changing || _IsExpanding)
				return;
			if (ea.Reason == SelectionChangedReason.Mouse)
				return;
			if (_ActiveTextDocument == null)
				return;
			CheckActive();
		}

		/// <summary>
		/// Edits made by rollback or by PropogateText are ignored, so propagated copies are not
		/// handled as new user edits. The storage belongs to the document that changed, not
		/// necessarily the active one.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextChanged(DevExpress.CodeRush.Core.TextChangedEventArgs ea)
		{
			if (RollingBackLidChanges || Propogating)
				return;

			LinkedIdentifierStorage storage = null;
			if (_ActiveTextDocument != null && _ActiveTextDocument == ea.TextDocument)
				storage = _ActiveStorage;
			else
				if (ea.TextDocument != null)
					storage = GetStorageFromTextDocument(ea.TextDocument);

			LinkedIdentifier lid = GetActiveLid();
			bool isNavField = lid != null && lid.IsNavField;
			// Typing while a nav field is active clears the active set through clearOnTyping,
			// which deactivates every previously active link.
			if (isNavField)
			{
				CheckActive(isNavField, true);
				return;
			}

			// During the plug-in's own changes, only the cached recent ranges of the touched links
			// are invalidated; ranges are handled by the code making the change.
			if (Changing)
			{
				InvalidateLinksAfterChanges(storage, ea.Insertion, ea.Deletion);
				return;
			}

			if (storage == null)
				return;

			switch (ea.ChangeType)
			{
				case TextChangeType.Substitution:
				case TextChangeType.Delete:
					{
						// Delete locks are held while a commit inserts affixes, so those deletions
						// do not trim link ranges. The second argument is false during undo.
						if (DeleteLocked)
							return;
						storage.DeleteRange(ea.Deletion, !CodeRush.UndoStack.IsUndoing);
						break;
					}
				case TextChangeType.Insert:
					{
						// Insertions during a template expansion are left to ehAfterTextExpansion.
						if (CodeRush.TextExpansions.IsExpanding)
							return;

						LinkedIdentifier[] recentIds = GetActiveLids(storage);
						for (int i = 0; i < recentIds.Length; i++)
						{
							// Text inserted exactly at a link's recent start is kept outside the
							// link: a link recently starting at (5,10) with an insertion from
							// (5,10) to (5,13) gets its start moved to (5,13).
							if (recentIds[i].RecentRange.Start == ea.Insertion.Start)
								recentIds[i].MoveStart(ea.Insertion.End);
						}
						break;
					}
			}
			CheckActive();
		}

		/// <summary>
		/// Switches to the new document's storage and re-checks without hints. Activate runs only
		/// when links were active before the check and still are, so activation events are raised
		/// again for the restored link.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextDocumentActivated(DevExpress.CodeRush.Core.TextDocumentEventArgs e)
		{
			_ActiveTextDocument = e.TextDocument;
			if (_ActiveTextDocument == null)
				return;
			_ActiveStorage = GetStorageFromTextDocument(e.TextDocument);
			bool wasActive = _ActiveStorage.Active;
			CheckActive(false, false);
			if (wasActive && _ActiveStorage.Active)
				Activate();
		}

		private void LinkedIdentifiersPlugIn_TextDocumentDeactivated(DevExpress.CodeRush.Core.TextDocumentEventArgs e)
		{
		}

		/// <summary>
		/// Hints are updated through the timer, so the view has settled before the link is
		/// measured.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextViewActivated(DevExpress.CodeRush.Core.TextViewEventArgs ea)
		{
			if (_ActiveStorage == null)
				return;
			UpdateShortcutHints(true);
		}

		/// <summary>
		/// Hints stay visible when focus moved into the hint itself.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextViewDeactivated(DevExpress.CodeRush.Core.TextViewEventArgs ea)
		{
			if (CodeRush.Hints.ShortcutsHintIsFocused == false)
				HideShortcutHints();
		}

		/// <summary>
		/// Disabling first makes the timer one-shot. Exceptions are logged, so a failing update
		/// does not escape the timer callback.
		/// </summary>
		private void tmrShortcutsHint_Tick(object sender, System.EventArgs e)
		{
			try
			{
				tmrShortcutsHint.Enabled = false;
				UpdateShortcutHints(false);
			}
			catch (System.Exception exc)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(exc);
			}
		}

		private void LinkedIdentifiersPlugIn_UndoExecuted(DevExpress.CodeRush.Core.UndoExecutedEventArgs ea)
		{
			CheckActive();
		}

		private void LinkedIdentifiersPlugIn_RedoExecuted(DevExpress.CodeRush.Core.RedoExecutedEventArgs ea)
		{
			CheckActive();
		}
		#endregion

		#region Link Command Event Handlers
		/// <summary>
		/// The expansion bracket ends here: the name-to-list map is dropped, and CaretMoved and
		/// SelectionChanged resume checking.
		/// </summary>
		private void txtCmdLink_AfterExpand(DevExpress.CodeRush.Core.AfterTextExpansionEventArgs ea)
		{
			_AllExpansionLists = null;
			_IsExpanding = false;
		}

		/// <summary>
		/// Every Link, TypeLink or TextLink command in one template expansion shares this map, so
		/// commands with the same text join the same list.
		/// </summary>
		private void txtCmdLink_BeforeExpand(BeforeTextExpansionEventArgs ea)
		{
			_IsExpanding = true;
			_AllExpansionLists = new Hashtable();
		}

		/// <summary>
		/// Inserts the identifier at the expansion point, after running it through the InProvider
		/// string provider when one is named, and records the inserted range in the list for that
		/// identifier. For example, two Link commands naming Count in one template give two ranges
		/// in one list. An empty identifier inserts nothing.
		/// </summary>
		private void txtCmdLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			string text = txtCmdLink.Parameters.GetString("Identifier");
			string formatIn = txtCmdLink.Parameters["InProvider"].Value as string;
			string formatOut = txtCmdLink.Parameters["OutProvider"].Value as string;

			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return;
			ILinkedIdentifierList list = GetExpansionList(text);
			if (list == null)
				return;

			if (formatIn != null && formatIn != string.Empty)
				text = CodeRush.Strings.Get(formatIn, text);
			SourcePoint start = ea.InsertionPoint.ToSourcePoint();
			ea.InsertionPoint.Insert(text);
			SourcePoint end = ea.InsertionPoint.ToSourcePoint();

			list.Add(new SourceRange(start, end), formatIn, formatOut);
		}

		/// <summary>
		/// TypeLink and TextLink differ from Link only in the language client attached to the new
		/// link.
		/// </summary>
		private void txtCmdTypeLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			string typeName = txtCmdTypeLink.Parameters.GetString("TypeName");
			string formatIn = txtCmdTypeLink.Parameters["InProvider"].Value as string;
			string formatOut = txtCmdTypeLink.Parameters["OutProvider"].Value as string;
			AdvancedLinkCmdExecute(ea, typeName, LinkType.Type, formatIn, formatOut);
		}

		private void txtCmdTextLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			string text = txtCmdTextLink.Parameters.GetString("Text");
			string formatIn = txtCmdTextLink.Parameters["InProvider"].Value as string;
			string formatOut = txtCmdTextLink.Parameters["OutProvider"].Value as string;
			AdvancedLinkCmdExecute(ea, text, LinkType.Text, formatIn, formatOut);
		}

		/// <summary>
		/// The list is looked up by the raw text before formatting, so differently formatted copies
		/// of one name still share a list. Text links get the language's text-link client, and type
		/// links its type-link client.
		/// </summary>
		void AdvancedLinkCmdExecute(ExecuteTextCommandEventArgs ea, string text, LinkType linkType, string formatIn, string formatOut)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return;
			LinkedIdentifierList list = GetExpansionList(text);
			if (formatIn != null && formatIn != string.Empty)
				text = CodeRush.Strings.Get(formatIn, text);
			SourcePoint start = ea.InsertionPoint.ToSourcePoint();
			ea.InsertionPoint.Insert(text);
			SourcePoint end = ea.InsertionPoint.ToSourcePoint();

			SourceRange range = new SourceRange(start, end);
			if (linkType == LinkType.Text)
			{
				list.Add(range, CodeRush.Language.GetTextLinkClient(), formatIn, formatOut, true);
				return;
			}
			if (linkType == LinkType.Type)
				list.Add(range, CodeRush.Language.GetTypeLinkClient(), formatIn, formatOut, true);
			else if (linkType == LinkType.Regular)
				list.Add(range, DevExpress.CodeRush.Core.LinkType.Regular, Propagation.Multifile, true, formatIn, formatOut, true);
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// An ordinary link is one that is neither a nav link nor a nav field.
		/// </summary>
		private bool LinkedIdentifierIsActive()
		{
			LinkedIdentifier lid = GetActiveLid();

			return lid != null && lid.IsNavLink == false && lid.IsNavField == false;
		}

		private bool NavLinkIsActive()
		{
			return GetActiveLid() != null && GetActiveLid().IsNavLink;
		}

		private bool NavFieldIsActive()
		{
			return GetActiveLid() != null && GetActiveLid().IsNavField;
		}

		private bool ArrayIsNullOrEmpty(System.Array array)
		{
			return array == null || array.Length == 0;
		}

		/// <summary>
		/// Accepts the template field left active in the active document, if any.
		/// </summary>
		private void AcceptActiveField()
		{
			DevExpress.CodeRush.Core.TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument != null && textDocument.LastActiveField != null)
				CodeRush.Command.Execute("FieldAccept");
		}

		/// <summary>
		/// Opens a source update that Deactivate closes with EndUpdate. The first link's text
		/// becomes the baseline compared at commit, unless ILinkedIdentifierEngine.SetOriginalText
		/// has overridden it.
		/// </summary>
		private void Activate()
		{
			DevExpress.CodeRush.Core.CodeRush.Source.BeginUpdate();
			LinkedIdentifier[] lids = GetActiveLids();
			if (lids.Length == 0)
				return;
			if (!_OriginalTextOverriden)
				_OriginalText = lids[0].Text;
			for (int i = 0; i < lids.Length; i++)
				EventNexus.OnLinkedIdentifierActivated(new LinkedIdentifierEventArgs(lids[i]));
		}

		private void Deactivate(LinkedIdentifier[] deactivatedLIDs)
		{
			HandleDeactivatedLids(deactivatedLIDs);
			DevExpress.CodeRush.Core.CodeRush.Source.EndUpdate();
		}

		private void Deactivate()
		{
			Deactivate(GetPreviouslyActiveIdentifiers());
		}

		/// <summary>
		/// Commits through the first link that is not disposing or disposed; when every link is
		/// disposed, the commit is skipped because the argument is null. Deactivation events are
		/// still raised for every link in the array.
		/// </summary>
		private void HandleDeactivatedLids(LinkedIdentifier[] deactivatedLIDs)
		{
			if (ArrayIsNullOrEmpty(deactivatedLIDs))
				return;

			LinkedIdentifier lid = null;
			foreach (LinkedIdentifier linkedIdentifier in deactivatedLIDs)
			{
				if (linkedIdentifier.IsDisposing || linkedIdentifier.IsDisposed)
					continue;

				lid = linkedIdentifier;
				break;
			}

			TriggerLinkedIdentifierCommitted(lid);

			for (int i = 0; i < deactivatedLIDs.Length; i++)
				EventNexus.OnLinkedIdentifierDeactivated(new LinkedIdentifierEventArgs(deactivatedLIDs[i]));
		}

		internal void CheckActive()
		{
			CheckActive(false, true);
		}

		/// <summary>
		/// Snapshots the lists, links and active link before asking the storage to recompute, then
		/// diffs the two states. clearOnTyping forces a state change and empties the new set, so
		/// every previous link counts as deactivated. On a state change the old lists are repainted
		/// and Deactivate and Activate keep their update bracket paired. Without one, moving to
		/// another propagation group or onto a disabled link commits the old link. Finally the
		/// hints are updated and nav fields are cleared in containers left without an active link.
		/// </summary>
		internal void CheckActive(bool clearOnTyping, bool updateHints)
		{
			if (_ActiveStorage == null)
				return;

			LinkedIdentifier oldActiveLink = null;
			LinkedIdentifier newActiveLink = null;
			LinkedIdentifierList[] prevActiveLists = _ActiveStorage.GetActiveLists();
			LinkedIdentifier[] prevActiveLids = GetPreviouslyActiveIdentifiers(prevActiveLists);
			if (prevActiveLists != null && prevActiveLists.Length != 0)
			{
				LinkedIdentifierList prevList = prevActiveLists[0];
				if (prevList != null && prevList.Count > 0)
					oldActiveLink = prevList.ActiveLink;
			}

			bool activeStateChanged = (_ActiveStorage.CheckActive() == CheckActiveResult.ActiveStateChanged) | clearOnTyping;
			LinkedIdentifier[] activeLids = GetActiveLids();
			if (clearOnTyping)
				activeLids = new LinkedIdentifier[0];

			LinkedIdentifierList[] activeLists = _ActiveStorage.GetActiveLists();
			if (activeLists != null && activeLists.Length != 0)
			{
				LinkedIdentifierList activeList = activeLists[0];
				if (activeList != null && activeList.Count > 0)
					newActiveLink = activeList.ActiveLink;
			}

			LinkedIdentifier[] deactivated = GetDeactivatedIdentifiers(activeLids, prevActiveLids);
			LinkedIdentifier[] activated = GetActivatedIdentifiers(activeLids, prevActiveLids);
			CheckActiveLink(deactivated, activated);

			if (activeStateChanged)
			{
				RefreshIdentifiers(prevActiveLists);
				if (_ActiveStorage.Active)
				{
					// Deactivate runs only when something was active before, so switching lists
					// closes the previous update bracket before Activate opens a new one.
					if (prevActiveLists.Length != 0)
						Deactivate(deactivated);
					Activate();
				}
				else
					Deactivate(deactivated);
				RefreshActiveIdentifiers();
			}
			else if (!CodeRush.UndoStack.IsUndoing && !CodeRush.UndoStack.IsRedoing)
			{
				if (PropagationGroupWasChanged(oldActiveLink, newActiveLink) || (newActiveLink != null && !newActiveLink.IsEnabled))
				{
					TriggerLinkedIdentifierCommitted(oldActiveLink);
					RefreshActiveIdentifiers();
				}
			}

			if (updateHints)
				UpdateShortcutHints(activeLids);

			MultiDocumentLidContainer[] deactivatedContainers = GetDeactivatedContainers(deactivated, activated);
			ClearDeactivatedContainersIfNeeded(deactivatedContainers);
		}

		/// <summary>
		/// Raises item events, marks newly activated links as visited, and invalidates both groups
		/// with Invalidate(true), so the frames repaint.
		/// </summary>
		internal void CheckActiveLink(LinkedIdentifier[] deactivatedLinks, LinkedIdentifier[] activatedLinks)
		{
			if (deactivatedLinks != null)
			{
				for (int i = 0; i < deactivatedLinks.Length; i++)
				{
					EventNexus.OnLinkedIdentifierItemDeactivated(new LinkedIdentifierEventArgs(deactivatedLinks[i]));
					deactivatedLinks[i].Invalidate(true);
				}
			}
			if (activatedLinks != null)
			{
				for (int i = 0; i < activatedLinks.Length; i++)
				{
					EventNexus.OnLinkedIdentifierItemActivated(new LinkedIdentifierEventArgs(activatedLinks[i]));
					VisitLink(activatedLinks[i]);
					activatedLinks[i].Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Set difference: links active now but not before, with disposed ones dropped. For
		/// example, active {B,C} and previous {A,B} give activated {C}; GetDeactivatedIdentifiers
		/// gives {A}.
		/// </summary>
		internal LinkedIdentifier[] GetActivatedIdentifiers(LinkedIdentifier[] activeLinks, LinkedIdentifier[] prevActiveLinks)
		{
			ArrayList result = new ArrayList(activeLinks);
			for (int i = 0; i < prevActiveLinks.Length; i++)
			{
				int index = result.IndexOf(prevActiveLinks[i]);
				if (index >= 0)
					result.RemoveAt(index);
			}
			for (int i = result.Count - 1; i >= 0; i--)
			{
				if (((LinkedIdentifier)result[i]).IsDisposed)
					result.RemoveAt(i);
			}
			return (LinkedIdentifier[])result.ToArray(typeof(LinkedIdentifier));
		}

		internal LinkedIdentifier[] GetDeactivatedIdentifiers(LinkedIdentifier[] activeLinks, LinkedIdentifier[] prevActiveLinks)
		{
			ArrayList result = new ArrayList(prevActiveLinks);
			for (int i = 0; i < activeLinks.Length; i++)
			{
				int index = result.IndexOf(activeLinks[i]);
				if (index >= 0)
					result.RemoveAt(index);
			}
			for (int i = result.Count - 1; i >= 0; i--)
			{
				if (((LinkedIdentifier)result[i]).IsDisposed)
					result.RemoveAt(i);
			}
			return (LinkedIdentifier[])result.ToArray(typeof(LinkedIdentifier));
		}

		/// <summary>
		/// Returns null for a link with no list, or a list outside a multi-document container.
		/// </summary>
		private MultiDocumentLidContainer GetContainer(LinkedIdentifier lid)
		{
			if (lid == null)
				return null;
			LinkedIdentifierList list = lid.List as LinkedIdentifierList;
			if (list == null)
				return null;
			return list.MultiDocumentContainer as MultiDocumentLidContainer;
		}

		/// <summary>
		/// Collects each container once, in first-seen order; returns null for a null or empty
		/// array.
		/// </summary>
		private MultiDocumentLidContainer[] GetContainers(LinkedIdentifier[] lids)
		{
			if (lids == null || lids.Length == 0)
				return null;
			ArrayList containers = new ArrayList();
			for (int i = 0; i < lids.Length; i++)
			{
				MultiDocumentLidContainer container = GetContainer(lids[i]);
				if (container != null && !containers.Contains(container))
					containers.Add(container);
			}
			return (MultiDocumentLidContainer[])containers.ToArray(typeof(MultiDocumentLidContainer));
		}

		/// <summary>
		/// Containers of deactivated links, minus those still holding an activated link. Moving
		/// between two links of one container therefore clears nothing.
		/// </summary>
		private MultiDocumentLidContainer[] GetDeactivatedContainers(LinkedIdentifier[] deactivated, LinkedIdentifier[] activated)
		{
			MultiDocumentLidContainer[] deactivatedContainers = GetContainers(deactivated);
			if (deactivatedContainers == null || deactivatedContainers.Length == 0)
				return null;
			MultiDocumentLidContainer[] activatedContainers = GetContainers(activated);
			ArrayList result = new ArrayList(deactivatedContainers);
			if (activatedContainers != null && activatedContainers.Length != 0)
			{
				for (int i = 0; i < activatedContainers.Length; i++)
				{
					if (result.Contains(activatedContainers[i]))
						result.Remove(activatedContainers[i]);
				}
			}
			return (MultiDocumentLidContainer[])result.ToArray(typeof(MultiDocumentLidContainer));
		}

		/// <summary>
		/// Nav fields are kept while the Confirm Changes UI is active.
		/// </summary>
		private void ClearDeactivatedContainersIfNeeded(MultiDocumentLidContainer[] containers)
		{
			if (containers == null)
				return;
			int count = containers.Length;
			if (!CodeRush.ConfirmChanges.UIIsActive)
			{
				for (int i = 0; i < count; i++)
					containers[i].ClearNavFields();
			}
		}

		/// <summary>
		/// Two empty group names count as the same group, a missing link or a single empty name
		/// counts as a change, and otherwise the names are compared case-sensitively. For example,
		/// "a" to "b" is a change, and an empty name to an empty name is not.
		/// </summary>
		private bool PropagationGroupWasChanged(LinkedIdentifier oldLink, LinkedIdentifier newLink)
		{
			if (oldLink == null && newLink == null)
				return false;
			if (oldLink != null && newLink != null && string.IsNullOrEmpty(oldLink.PropagationGroup) && string.IsNullOrEmpty(newLink.PropagationGroup))
				return false;
			if (oldLink == null || newLink == null || string.IsNullOrEmpty(oldLink.PropagationGroup) || string.IsNullOrEmpty(newLink.PropagationGroup))
				return true;
			return string.Compare(oldLink.PropagationGroup, newLink.PropagationGroup) != 0;
		}

		/// <summary>
		/// Re-entry guard: inserting affixes edits text, which can lead back here.
		/// </summary>
		bool _IsCommiting;
		/// <summary>
		/// Commits only an enabled link whose text differs from the baseline, and not during the
		/// plug-in's own changes. Deletes are locked while affixes are inserted. The committed
		/// event carries the old and new text, and the new text becomes the baseline.
		/// </summary>
		private void TriggerLinkedIdentifierCommitted(LinkedIdentifier lid)
		{
			if (lid == null || !lid.IsEnabled || lid.Text == _OriginalText)
				return;
			if (_IsCommiting || Changing)
				return;
			_IsCommiting = true;
			LockDelete();
			try
			{
				InsertAffix(lid);
				string text = lid.GetLinkOutText();
				EventNexus.OnLinkedIdentifierCommitted(new LinkedIdentifierCommittedEventArgs(lid, _OriginalText, text));
				_OriginalText = text;
				_OriginalTextOverriden = false;
			}
			finally
			{
				UnlockDelete();
				_IsCommiting = false;
			}
		}

		/// <summary>
		/// Skipped during undo and redo. The edits go into one multi-file compound action, so they
		/// undo together. The multi-document plug-in is tried first; when it handles the affix, the
		/// return still passes through finally, which closes the action. Exceptions are logged and
		/// not rethrown.
		/// </summary>
		private void InsertAffix(LinkedIdentifier id)
		{
			if (id == null)
				return;
			bool isUndoing = CodeRush.UndoStack.IsUndoing;
			bool isRedoing = CodeRush.UndoStack.IsRedoing;
			if (isUndoing || isRedoing)
				return;

			MultiDocumentLidEnginePlugIn plugin = MultiDocumentLidEnginePlugIn.Instance;

			ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction("Insert LID Affix on Commit");
			try
			{
                if(plugin != null && plugin.InsertAffix(id))
                    return;
			    LinkedIdentifierList list = id.List as LinkedIdentifierList;
			    list.InsertAffix();
			}
			catch (Exception e)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException("Exception occured while adding affix text on commit", e);
			}
			finally
			{
				action.Close();
			}
		}

		private void MakeLinkVisible(ILinkedIdentifierInfo lid)
		{
			MakeLinkVisible(lid, null);
		}

		/// <summary>
		/// isNewView is computed before the file is activated: true when the given view is focused
		/// and shows a different file. After activation, the active view scrolls to and selects the
		/// link, and focus is moved only when files changed. If activation throws, finally still
		/// acts on whichever view was last assigned.
		/// </summary>
		private void MakeLinkVisible(ILinkedIdentifierInfo lid, TextView view)
		{
			if (lid == null)
				return;
			bool isNewView = false;
			SourceRange range = lid.Range;
			try
			{
				isNewView = view != null && view.IsFocused && view.FileNode.Name != lid.File.Name;
				CodeRush.File.Activate(lid.File.Name);
				view = CodeRush.Documents.ActiveTextView;
			}
			finally
			{
				if (view != null)
				{
					view.MakeVisible(range);
					view.Selection.Set(range);
					if (isNewView && !view.IsFocused)
						view.SetFocus();
				}
			}
		}

		/// <summary>
		/// Returns the first link at the caret position in that position's document, or null.
		/// </summary>
		private ILinkedIdentifier FindLink(CaretPosition position)
		{
			if (position == null || position.TextDocument == null)
				return null;

			LinkedIdentifierStorage storage = GetStorageFromTextDocument(position.TextDocument);
			if (storage == null)
				return null;

			ILinkedIdentifier[] links = storage.GetLinksAtPoint(position.SourcePoint);
			if (ArrayIsNullOrEmpty(links))
				return null;

			return links[0];
		}

		private void VisitLink(CaretPosition pos)
		{
			VisitLink(FindLink(pos) as LinkedIdentifier);
		}

		/// <summary>
		/// Visiting is skipped during the plug-in's own changes.
		/// </summary>
		private void VisitLink(LinkedIdentifier link)
		{
			if (Changing || link == null)
				return;

			link.Visit();
		}

		/// <summary>
		/// Repaints both links when the caret moved from one link to another; nothing happens when
		/// both positions find the same link or none.
		/// </summary>
		private void InvalidateActiveLink(CaretPosition oldPosition, CaretPosition newPosition)
		{
			ILinkedIdentifier linkOld = FindLink(oldPosition);
			ILinkedIdentifier linkNew = FindLink(newPosition);

			if (linkOld == linkNew)
				return;

			if (linkOld != null)
				linkOld.Invalidate();

			if (linkNew != null)
				linkNew.Invalidate();
		}

		/// <summary>
		/// Finds or creates the expansion list for a name, keyed in the per-expansion map. A
		/// missing storage is logged and yields null.
		/// </summary>
		private LinkedIdentifierList GetExpansionList(string name)
		{
			if (_ActiveStorage == null)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarning("LinkedIdentifiersPlugIn ActiveStorage is null!"); return null;
			}
			LinkedIdentifierList list = _AllExpansionLists[name] as LinkedIdentifierList;
			if (list == null)
			{
				list = (LinkedIdentifierList)_ActiveStorage.NewList();
				_AllExpansionLists.Add(name, list);
			}
			return list;
		}

		/// <summary>
		/// Searches the first active link's list for the next link after the caret and selects it.
		/// SelectPrevLID mirrors this backwards.
		/// </summary>
		private void SelectNextLID()
		{
			if (_ActiveStorage == null)
				return;

			ILinkedIdentifier[] activeLids = GetActiveLids();
			if (ArrayIsNullOrEmpty(activeLids))
				return;

			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;

			ILinkedIdentifier link = ((LinkedIdentifierList)activeLids[0].List).GetNextIdentifier(view.Caret.SourcePoint);
			if (link == null)
				return;

			MakeLinkVisible(link, view);
		}

		private void SelectPrevLID()
		{
			if (_ActiveStorage == null)
				return;

			ILinkedIdentifier[] activeLids = GetActiveLids();
			if (ArrayIsNullOrEmpty(activeLids))
				return;

			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;

			ILinkedIdentifier link = ((LinkedIdentifierList)activeLids[0].List).GetPreviousIdentifier(view.Caret.SourcePoint);
			if (link == null)
				return;

			MakeLinkVisible(link, view);
		}

		/// <summary>
		/// Zero-based position of a link in its own list, by enumeration; -1 when the link is
		/// missing or has no list.
		/// </summary>
		private int GetLinkIndex(LinkedIdentifier link)
		{
			if (link == null || link.List == null)
				return -1;

			int index = -1;
			foreach (ILinkedIdentifier linkedId in link.List)
			{
				index++;
				if (linkedId == link)
					return index;
			}
			return -1;
		}

		/// <summary>
		/// Indexes are taken before the links are broken, while the links are still enumerated by
		/// their lists.
		/// </summary>
		private int[] GetLinkIndexes(LinkedIdentifier[] links)
		{
			if (links == null || links.Length == 0)
				return null;
			int[] indexes = new int[links.Length];
			for (int i = 0; i < links.Length; i++)
				indexes[i] = GetLinkIndex(links[i]);
			return indexes;
		}

		/// <summary>
		/// Breaks every link held by the multi-document containers of these lists, so copies in
		/// other documents go too.
		/// </summary>
		private void BreakCrossDocumentLinks(LinkedIdentifierList[] lists)
		{
			if (lists == null)
				return;
			for (int i = 0; i < lists.Length; i++)
			{
				LinkedIdentifierList list = lists[i];
				if (list.MultiDocumentContainer == null)
					continue;
				list.MultiDocumentContainer.BreakAllLinks();
			}
		}

		/// <summary>
		/// Passes each link's recorded index to its container; -1 when no index was recorded.
		/// </summary>
		private void BreakCrossDocumentLinks(LinkedIdentifier[] links, int[] indexes)
		{
			if (links == null)
				return;

			for (int i = 0; i < links.Length; i++)
			{
				LinkedIdentifier link = links[i];
				ILinkedIdentifierList list = link.List;
				if (list == null || list.MultiDocumentContainer == null)
					continue;
				int index = -1;
				if (indexes != null && i < indexes.Length)
					index = indexes[i];
				list.MultiDocumentContainer.BreakLink(link, index);
			}
		}

		private void ToggleCurrentLID()
		{
			LinkedIdentifier lid = GetActiveLid();
			if (lid == null)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarning("Attempted to toggle current linked identifier but none was active.");
				return;
			}
			lid.TogglePropagationState();
			PropagateLidChanges(lid);
			RefreshActiveIdentifiers();
		}

		/// <summary>
		/// Keeps only links whose nav-link flag equals isNavLink.
		/// </summary>
		private LinkedIdentifier[] FilterLinks(LinkedIdentifier[] links, bool isNavLink)
		{
			if (ArrayIsNullOrEmpty(links))
				return new LinkedIdentifier[0];

			ArrayList list = new ArrayList();
			for (int i = 0; i < links.Length; i++)
			{
				if (links[i].IsNavLink == isNavLink)
					list.Add(links[i]);
			}
			return (LinkedIdentifier[])list.ToArray(typeof(LinkedIdentifier));
		}

		private void BreakAllLIDs()
		{
			if (_ActiveStorage == null)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarning("Attempted to break all linked identifiers but active linked identifiers storage is null.");
				return;
			}
			LinkedIdentifierList[] lists = _ActiveStorage.GetActiveLists();
			if (lists.Length == 0)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarning("Attempted to break all linked identifiers but none were active.");
				return;
			}
			BreakLIDsOrLIDLists(lists);
			BreakCrossDocumentLinks(lists);
		}

		/// <summary>
		/// Returns the links sharing this link's propagation group, across every document when the
		/// list has a multi-document container. A link without a list is its own group.
		/// </summary>
		private ILinkedIdentifierInfo[] GetLidsInGroup(LinkedIdentifier link, out string groupName)
		{
			groupName = string.Empty;
			if (link == null)
				return new ILinkedIdentifierInfo[0];
			groupName = link.PropagationGroup;
			LinkedIdentifierList list = link.List as LinkedIdentifierList;
			if (list == null)
				return new ILinkedIdentifierInfo[] { link };
			IMultiDocumentLinkedIdentifierContainter container = list.MultiDocumentContainer;
			if (container != null)
				return container.GetLinksInGroup(groupName);
			return list.GetLinksInGroup(groupName);
		}

		/// <summary>
		/// Gathers a list's links, or all links of its container, sorted with
		/// LinkedIdentifierInfoComparer.
		/// </summary>
		private ILinkedIdentifierInfo[] GetAllLinks(LinkedIdentifierList list)
		{
			if (list == null)
				return new ILinkedIdentifierInfo[0];

			List<ILinkedIdentifierInfo> all = new List<ILinkedIdentifierInfo>();
			if (list.MultiDocumentContainer == null)
			{
				foreach (LinkedIdentifier link in list)
					all.Add(link);
			}
			else
			{
				MultiDocumentLidContainer container = list.MultiDocumentContainer as MultiDocumentLidContainer;
				if (container != null)
					all.AddRange(container.GetAllLinks());
			}
			all.Sort(new LinkedIdentifierInfoComparer());
			return all.ToArray();
		}

		/// <summary>
		/// Removes the group's links from the sorted list and returns the link now at the smallest
		/// removed index, wrapping to the first. For example, [A1,B1,A2,B2] with group A gives
		/// firstIndex 0 and remaining [B1,B2], so B1; [A1,A2,B1,B2] with group B gives index 2,
		/// past the end of [A1,A2], so A1. It returns null when nothing lies outside the group.
		/// </summary>
		private ILinkedIdentifierInfo GetNextLinkFromOppsiteGroup(LinkedIdentifierList list, ILinkedIdentifierInfo[] links)
		{
			if (list == null || links == null || links.Length == 0)
				return null;

			ILinkedIdentifierInfo[] allLinks = GetAllLinks(list);
			if (allLinks == null || allLinks.Length == 0)
				return null;

			List<ILinkedIdentifierInfo> all = new List<ILinkedIdentifierInfo>(allLinks);
			int firstIndex = -1;
			foreach (ILinkedIdentifierInfo link in links)
			{
				int i = all.IndexOf(link);
				if (i >= 0)
				{
					if (firstIndex < 0 || i < firstIndex)
						firstIndex = i;
					all.RemoveAt(i);
				}
			}

			if (all.Count == 0)
				return null;

			int foundIndex = firstIndex;
			if (foundIndex < 0 || foundIndex > all.Count - 1)
				foundIndex = 0;
			return all[foundIndex];
		}

		/// <summary>
		/// Orders links of the same file, with file names compared case-insensitively, by start
		/// point. A null argument, a missing file name or two different files yield -1.
		/// </summary>
		class LinkedIdentifierInfoComparer : IComparer<ILinkedIdentifierInfo>
		{
			#region IComparer<ILinkedIdentifier> Members

			public int Compare(ILinkedIdentifierInfo first, ILinkedIdentifierInfo second)
			{
				if (first == null || second == null)
					return -1;
				if (first.File == null || string.IsNullOrEmpty(first.File.Name))
					return -1;
				if (second.File == null || string.IsNullOrEmpty(second.File.Name))
					return -1;
				if (string.Compare(first.File.Name, second.File.Name, true) != 0)
					return -1;
				SourcePoint f = first.Range.Start;
				SourcePoint s = second.Range.Start;
				if (f < s)
					return -1;
				if (f > s)
					return 1;
				return 0;
			}

			#endregion
		}

		/// <summary>
		/// Breaks only the active link's propagation group and moves to the next link outside it.
		/// Nav fields, links without a group name, and groups with nothing outside them fall back
		/// to breaking every link.
		/// </summary>
		private void BreakActiveLinkGroup()
		{
			LinkedIdentifier lid = GetActiveLid();
			if (lid != null && lid.IsNavField)
			{
				BreakAllLIDs();
				return;
			}
			string groupName;
			ILinkedIdentifierInfo[] group = GetLidsInGroup(lid, out groupName);
			if (group == null || group.Length == 0 || string.IsNullOrEmpty(groupName))
			{
				BreakAllLIDs();
				return;
			}

			// first we have to calculate where to go if the last one has to be deleted
			LinkedIdentifierList list = lid.List as LinkedIdentifierList;
			ILinkedIdentifierInfo nextLinkOutsideGroup = GetNextLinkFromOppsiteGroup(list, group);
			if (nextLinkOutsideGroup == null)
			{
				BreakAllLIDs();
				return;
			}
			BreakLIDsOrLIDLists(group);
			MakeLinkVisible(nextLinkOutsideGroup);
		}

		/// <summary>
		/// Removes every link held by the container.
		/// </summary>
		private void BreakAllLIDs(MultiDocumentLidContainer container)
		{
			if (container == null)
				return;
			container.Clear();
		}

		/// <summary>
		/// Breaks the active links of the requested kind. The list, next file path, container and
		/// indexes are captured first, because breaking disposes the links. Afterwards the next
		/// link after the caret is chosen, or the first one in the next file. When nav links leave
		/// no successor, the whole container is cleared; selectNextLink controls whether the
		/// successor is selected.
		/// </summary>
		private void BreakCurrentLID(bool considerNavLink, bool selectNextLink)
		{
			LinkedIdentifier[] lids = GetActiveLids();
			if (lids.Length == 0)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarning("Attempted to break current linked identifier but none was active.");
				return;
			}
			if (considerNavLink)
				lids = FilterLinks(lids, true);
			else
				lids = FilterLinks(lids, false);

			if (lids.Length == 0)
				return;
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			LinkedIdentifierList list = (LinkedIdentifierList)lids[0].List;
			string filePath = list.GetNextFilePath();
			MultiDocumentLidContainer container = list.MultiDocumentContainer as MultiDocumentLidContainer;
			int[] indexes = GetLinkIndexes(lids);
			BreakLIDsOrLIDLists(lids);
			BreakCrossDocumentLinks(lids, indexes);
			ILinkedIdentifier link = null;
			if (list != null)
				link = list.GetNextIdentifier(view.Caret.SourcePoint, true);
			if (link == null)
				link = list.GetFirstIdentifier(filePath, true);
			if (considerNavLink && link == null)
			{
				BreakAllLIDs(container);
				return;
			}
			if (link != null && selectNextLink)
				MakeLinkVisible(link);
		}

		/// <summary>
		/// Commits the active link while it is still alive, and captures the frames of all active
		/// links in every view before disposing. The elements are disposed last-to-first, then the
		/// captured rectangles are invalidated so the old frames are erased, and CheckActive
		/// recomputes.
		/// </summary>
		private void BreakLIDsOrLIDLists(IDisposable[] lids)
		{
			if (ArrayIsNullOrEmpty(lids))
				return;

			HandleDeactivatedLids(GetActiveLids());

			DevExpress.CodeRush.Core.TextView[] views = _ActiveTextDocument.GetTextViews(false);
			Rectangle[][] deletedRects = GetAllActiveRects(views);
			for (int i = lids.Length - 1; i >= 0; i--)
				lids[i].Dispose();
			for (int i = 0; i < deletedRects.Length; i++)
			{
				IGdiTextView view = views[i] as IGdiTextView;
				if (view != null)
					for (int j = 0; j < deletedRects[i].Length; j++)
						view.Invalidate(deletedRects[i][j]);
			}
			CheckActive();
		}

		private LinkedIdentifier GetActiveLid()
		{
			LinkedIdentifier[] lids = GetActiveLids();
			if (ArrayIsNullOrEmpty(lids))
				return null;
			return lids[0];
		}

		private LinkedIdentifier[] GetActiveLids()
		{
			return GetActiveLids(_ActiveStorage);
		}

		/// <summary>
		/// Wraps the storage's single active link in an array; the result is empty when there is no
		/// storage or no active link.
		/// </summary>
		private LinkedIdentifier[] GetActiveLids(LinkedIdentifierStorage storage)
		{
			LinkedIdentifier[] links = new LinkedIdentifier[0];
			if (storage == null)
				return links;
			LinkedIdentifier link = storage.GetActiveLink();
			if (link == null)
				return links;
			return new LinkedIdentifier[] { link };
		}

		/// <summary>
		/// Concatenates each list's previously active links, in list order.
		/// </summary>
		private LinkedIdentifier[] GetPreviouslyActiveIdentifiers(LinkedIdentifierList[] lists)
		{
			if (ArrayIsNullOrEmpty(lists))
				return new LinkedIdentifier[0];
			ArrayList identifiers = new ArrayList();

			for (int i = 0; i < lists.Length; i++)
				identifiers.AddRange(lists[i].GetPreviouslyActiveIdentifiers());

			return (LinkedIdentifier[])identifiers.ToArray(typeof(LinkedIdentifier));
		}

		private LinkedIdentifier[] GetPreviouslyActiveIdentifiers()
		{
			if (_ActiveStorage == null)
				return new LinkedIdentifier[0];

			return GetPreviouslyActiveIdentifiers(_ActiveStorage.GetActiveLists());
		}

		/// <summary>
		/// Builds one rectangle array per view, aligned with the views array, holding the frames of
		/// active links whose start line is visible. The temporary list is copied and cleared for
		/// each view.
		/// </summary>
		private Rectangle[][] GetAllActiveRects(TextView[] views)
		{
			LinkedIdentifierList[] lists = _ActiveStorage.GetActiveLists();
			Rectangle[][] rects = new Rectangle[views.Length][];

			ArrayList temp = new ArrayList();

			for (int i = 0; i < views.Length; i++)
			{
				for (int j = 0; j < lists.Length; j++)
				{
					TextView view = views[i];
					foreach (LinkedIdentifier link in lists[j])
					{
						if (view.Lines.IsVisible(link.Range.Start.Line))
						{
							Rectangle rect = link.GetRect(view, true);
							temp.Add(rect);
						}
					}
				}
				rects[i] = new Rectangle[temp.Count];
				temp.CopyTo(rects[i]);
				temp.Clear();
			}
			return rects;
		}

		/// <summary>
		/// Creates the storage on first request and attaches it to the document under a fixed key,
		/// so later calls and other plug-ins get the same instance. A null document throws.
		/// </summary>
		private LinkedIdentifierStorage GetStorageFromTextDocument(DevExpress.CodeRush.Core.TextDocument textDoc)
		{
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");

			LinkedIdentifierStorage storage;
			if (textDoc.Storage.Contains("#CR.LinkedIdentifiers#"))
				storage = (LinkedIdentifierStorage)textDoc.Storage["#CR.LinkedIdentifiers#"];
			else
			{
				storage = new LinkedIdentifierStorage(textDoc);
				textDoc.Storage.AttachObject("#CR.LinkedIdentifiers#", storage);
			}
			return storage;
		}

		/// <summary>
		/// Pastes through the breaking-text path when the clipboard text contains a character the
		/// active link can't hold at the caret.
		/// </summary>
		private void InsertClipboardContents(bool keepSelection)
		{
			string text = CodeRush.Clipboard.AsString;
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return;
			InsertText(CodeRush.TextViews.Active, text, GetFirstBreakingCharIndex(text) >= 0, keepSelection);
		}

		private LinkedIdentifier[] GetLids(ITextBuffer textBuffer)
		{
			TextDocument document = textBuffer as TextDocument;
			if (document == null)
				return new LinkedIdentifier[0];
			return GetStorageFromTextDocument(document).GetLids();
		}

		/// <summary>
		/// Inserts text the link can't absorb. The links are deactivated first, between EndChanges
		/// and BeginChanges, because TriggerLinkedIdentifierCommitted returns while Changing is
		/// set. Pre-change ranges are pushed as undo units, the text is set, and each link is moved
		/// so the inserted text falls outside it.
		/// </summary>
		private void InsertBreakingText(TextView textView, string text, bool keepSelection)
		{
			if (textView == null)
				return;
			if (text == null || text.Length == 0)
				return;
			BeginChanges();
			try
			{
				TextViewSelection selection = textView.Selection;
				SourceRange range = selection.LogicalRange;
				SourcePoint caretPoint = textView.Caret.SourcePoint;
				bool hadSelection = selection.Exists;
				LinkedIdentifier[] lids = GetActiveLids();
				int count = lids.Length;
				bool[] onEnd = new bool[count];
				bool[] onStart = new bool[count];
				if (!hadSelection)
				{
					for (int i = 0; i < count; i++)
					{
						SourceRange temp = lids[i].Range;
						if (temp.End == caretPoint)
							onEnd[i] = true;
						if (temp.Start == caretPoint)
							onStart[i] = true;
					}
				}
				SourceRange[] preChangeRanges = new SourceRange[lids.Length];
				for (int i = 0; i < lids.Length; i++)
					preChangeRanges[i] = lids[i].Range;
				EndChanges();
				try
				{
					Deactivate(lids);
				}
				finally
				{
					BeginChanges();
				}
				IParentUndoUnit undoUnit = PrepareForTextInsertion();
				try
				{
					for (int i = 0; i < lids.Length; i++)
						CodeRush.UndoStack.Add(new RangeRestoreUndoUnit(lids[i], preChangeRanges[i]));
					SourcePoint start = range.Start;
					// With overtype on, one extra character is replaced, capped at line length:
					// caret at offset 4 of a 10-character line replaces 4 to 5, and at offset 10
					// it replaces nothing.
					if (CodeRush.VSSettings.OverType)
					{
						SourcePoint end = range.End;
						range = new SourceRange(
							start.Line,
							start.Offset,
							end.Line,
							Math.Min(end.Offset + 1, textView.LengthOfLine(end.Line)));
					}
					int caretStartPos;
					if (hadSelection)
						caretStartPos = selection.StartPosition;
					else
						caretStartPos = textView.Caret.Position;
					SourceRange textInsertionRange = _ActiveTextDocument.SetText(range, text);
					int insertedTextLength = text.Length;
					// avoid firing events here
					textView.Caret.MoveTo(caretStartPos + insertedTextLength);
					if (keepSelection)
					{
						if (!hadSelection)
							selection.Set(textInsertionRange);
					}
					else
					{
						if (hadSelection)
						{
							if (selection.AnchorIsAtEnd)
								selection.SwapPoints();
							selection.Clear();
						}
					}
					// end of text
					for (int i = 0; i < count; i++)
					{
						if (onEnd[i])
							lids[i].MoveEnd(insertedTextLength);
					}
					// start and middle of text
					for (int i = 0; i < count; i++)
					{
						LinkedIdentifier lid = lids[i];
						if (!onEnd[i] && !onStart[i])
							lid.MoveStart(start.Offset - lid._Start.Offset + insertedTextLength);
						else if (onEnd[i])
							lid.MoveEnd(-insertedTextLength);
						else
							lid.MoveStart(insertedTextLength);
					}

					CheckActive();
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Inserts text inside the active link and propagates it. The undo unit is given the
		/// affected lists, and range-restore entries are pushed, so undo also restores the linked
		/// copies. Overtype, caret and selection are handled as in InsertBreakingText.
		/// </summary>
		private void InsertText(TextView textView, string text, bool keepSelection)
		{
			if (textView == null)
				return;
			if (text == null || text.Length == 0)
				return;
			LinkedIdentifier[] lids = GetActiveLids();
			if (ArrayIsNullOrEmpty(lids))
				return;
			BeginChanges();
			try
			{
				TextViewSelection selection = textView.Selection;
				SourceRange range = selection.LogicalRange;
				SourcePoint caretPoint = textView.Caret.SourcePoint;
				bool hadSelection = selection.Exists;
				int count = lids.Length;
				bool[] onEnd = new bool[count];
				bool[] onStart = new bool[count];
				if (!hadSelection)
				{
					for (int i = 0; i < count; i++)
					{
						SourceRange temp = lids[i].Range;
						if (temp.End == caretPoint)
							onEnd[i] = true;
						if (temp.Start == caretPoint)
							onStart[i] = true;
					}
				}
				IParentUndoUnit undoUnit = PrepareForTextInsertion(lids);
				try
				{
					AddLidRangeRestoreUndo(lids);
					SourcePoint start = range.Start;
					if (CodeRush.VSSettings.OverType)
					{
						SourcePoint end = range.End;
						range = new SourceRange(start.Line, start.Offset, end.Line, Math.Min(end.Offset + 1, textView.LengthOfLine(end.Line)));
					}
					int caretStartPos;
					if (hadSelection)
						caretStartPos = selection.StartPosition;
					else
						caretStartPos = textView.Caret.Position;
					SourceRange textInsertionRange = _ActiveTextDocument.SetText(range, text);
					int insertedTextLength = text.Length;
					// avoid firing events here
					textView.Caret.MoveTo(caretStartPos + insertedTextLength);
					if (keepSelection)
					{
						if (!hadSelection)
							selection.Set(textInsertionRange);
					}
					else
					{
						if (hadSelection)
						{
							if (selection.AnchorIsAtEnd)
								selection.SwapPoints();
							selection.Clear();
						}
					}
					// end of text
					for (int i = 0; i < count; i++)
					{
						// A link ending at the caret is extended by the inserted length, so
						// characters typed at its end become part of it.
						if (onEnd[i])
							lids[i].MoveEnd(insertedTextLength);
					}

					PropogateLidChanges(lids);
					CheckActive();
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		private void InsertText(TextView textView, string text, bool breakingtext, bool keepSelection)
		{
			if (!breakingtext)
			{
				InsertText(textView, text, keepSelection);
				return;
			}
			InsertBreakingText(textView, text, keepSelection);
		}

		/// <summary>
		/// Deletes a range and propagates the result to the given links, with the same undo and
		/// change brackets as InsertText.
		/// </summary>
		private void DeleteText(TextDocument document, SourceRange deletion, LinkedIdentifier[] lids)
		{
			if (document == null || deletion.IsEmpty)
				return;
			BeginChanges();
			try
			{
				IParentUndoUnit undoUnit = PrepareForTextInsertion(lids);
				try
				{
					AddLidRangeRestoreUndo(lids);
					document.DeleteText(deletion);
					PropogateLidChanges(lids);
					CheckActive();
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Each options storage is disposed in finally, even when loading throws.
		/// </summary>
		void LoadSettings()
		{
			DecoupledStorage storage = OptLinkedIdentifiers.Storage;
			try
			{
				LinksSettings.Load(storage);
			}
			finally
			{
				storage.Dispose();
			}

			DecoupledStorage navLinksStorage = OptNavLinks.Storage;
			try
			{
				NavLinksSettings.Load(navLinksStorage);
			}
			finally
			{
				navLinksStorage.Dispose();
			}

			DecoupledStorage navFieldsStorage = OptNavFields.Storage;
			try
			{
				NavFieldsSettings.Load(navFieldsStorage);
			}
			finally
			{
				navFieldsStorage.Dispose();
			}
		}

		/// <summary>
		/// Invalidates the frame of every visible link of the given lists in every view of the
		/// active document.
		/// </summary>
		private void RefreshIdentifiers(LinkedIdentifierList[] lists)
		{
			if (lists.Length == 0)
				return;

			TextView[] textViews = _ActiveTextDocument.GetTextViews(false);
			for (int j = 0; j < lists.Length; j++)
			{
				foreach (LinkedIdentifier lid in lists[j])
				{
					for (int i = 0; i < textViews.Length; i++)
					{
						IGdiTextView view = textViews[i] as IGdiTextView;
						if (view == null || !lid.IsVisible)
							continue;

						view.Invalidate(lid.GetRect(textViews[i], true));
					}
				}
			}
		}

		private void RefreshActiveIdentifiers()
		{
			LinkedIdentifierList[] lists = this._ActiveStorage.GetActiveLists();
			RefreshIdentifiers(lists);
		}

		/// <summary>
		/// Maps a command's GUID and ID to its English canonical name; empty for a null command or
		/// a failed HRESULT.
		/// </summary>
		string GetCommandName(EnvDTE.Command command)
		{
			if (command == null)
				return string.Empty;
			Guid guid = new Guid(command.Guid);
			uint commandID = (uint)command.ID;
			string commandName;
            int retVal = DevExpress.CodeRush.Interop.Services.VsCmdNameMapping.MapGUIDIDToName(ref guid, commandID, Microsoft.VisualStudio.Shell.Interop.VSCMDNAMEOPTS.CNO_GETENU, out commandName);
            if (!DevExpress.CodeRush.Win32.HRESULT.Succeeded(retVal))
				return string.Empty;
			return commandName;
		}

		private bool ContainsNavFields(LinkedIdentifier[] lids)
		{
			if (lids == null)
				return false;

			for (int i = 0; i < lids.Length; i++)
				if (lids[i].IsNavField)
					return true;

			return false;
		}

		enum ExecuteCommandResult { Executed, NotExecuted }

		/// <summary>
		/// Runs the named editor command inside a BeginChanges bracket and an undo unit, then
		/// propagates and re-checks. It refuses when no link is active or any active link is a nav
		/// field, so the caller leaves the command to the editor.
		/// </summary>
		private ExecuteCommandResult ExecuteCommand(string commandName)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(commandName))
				return ExecuteCommandResult.NotExecuted;
			LinkedIdentifier[] lids = GetActiveLids();
			if (ArrayIsNullOrEmpty(lids))
				return ExecuteCommandResult.NotExecuted;
			if (ContainsNavFields(lids))
				return ExecuteCommandResult.NotExecuted;
			BeginChanges();
			try
			{
				IParentUndoUnit undoUnit = PrepareForTextInsertion(lids);
				try
				{
					AddLidRangeRestoreUndo(lids);
					CodeRush.Command.Execute(commandName);
					PropogateLidChanges(lids);
					CheckActive();
					return ExecuteCommandResult.Executed;
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Splices the text into the link's text at the caret, asks for the first invalid index in
		/// the result, and shifts it back by the caret's offset. For example, link "abc" at offset
		/// 10 with the caret at 12 gives offset 2, and an invalid index of 4 gives 2, the pasted
		/// text's third character. A negative result is treated as no breaking character.
		/// </summary>
		private int GetFirstBreakingCharIndex(string text)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return -1;
			LinkedIdentifier lid = GetActiveLid();
			if (lid == null)
				return -1;
			int caretOffse = CodeRush.Caret.Offset;
			int offset = caretOffse - lid.Range.Start.Offset;
			string lidText = lid.Text;
			text = lidText.Substring(0, offset) + text + lidText.Substring(offset);
			return lid.GetFirstInvaldCharIndex(text) - offset;
		}

		#region Action Helpers
		private void AddLidRangeRestoreUndo(LinkedIdentifier lid)
		{
			if (lid == null)
				return;
			lid.AddRangeRestoreUndo();
		}

		private void AddLidRangeRestoreUndo(LinkedIdentifier[] lids)
		{
			if (lids == null || lids.Length == 0)
				return;
			foreach (LinkedIdentifier lid in lids)
				AddLidRangeRestoreUndo(lid);
		}

		/// <summary>
		/// With the option on, the list gets a warning hint when the first link's text declares a
		/// local or a member, and loses it otherwise. Callers must pass a non-empty array.
		/// </summary>
		private void AddLidWarningIfNecessary(LinkedIdentifier[] lids)
		{
			if (LinksSettings.CheckForDeclaredMembers == false)
				return;
			LinkedIdentifier lid = lids[0];
			string text = lid.Text;
			bool isDeclLoc = CodeRush.Source.DeclaresLocal(text);
			if (!isDeclLoc)
				isDeclLoc = CodeRush.Source.DeclaresMember(text);
			if (isDeclLoc == true)
				lid.List.Hint = new LidWarningHint();
			else
				lid.List.Hint = null;
		}

		/// <summary>
		/// Resets the link's text and raises the changed event. The copy runs inside the
		/// propagation bracket, so TextChanged ignores the edits it makes.
		/// </summary>
		private void PropagateLidChanges(LinkedIdentifier lid)
		{
			if (lid == null)
				return;
			lid.ResetText();
			EventNexus.OnLinkedIdentifierChanged(new LinkedIdentifierEventArgs(lid));

			BeginPropogation();
			try
			{
				lid.PropogateText();
			}
			finally
			{
				EndPropogation();
			}
		}

		private void PropogateLidChanges(LinkedIdentifier[] lids)
		{
			if (lids == null || lids.Length == 0)
				return;
			AddLidWarningIfNecessary(lids);
			foreach (LinkedIdentifier lid in lids)
				PropagateLidChanges(lid);
		}

		/// <summary>
		/// Distinct non-null lists of the links, in first-seen order.
		/// </summary>
		private ILinkedIdentifierList[] GetLinkedIdentifierLists(ILinkedIdentifier[] links)
		{
			if (links == null)
				return null;
			Hashtable used = new Hashtable();
			ArrayList listsArray = new ArrayList();
			foreach (ILinkedIdentifier link in links)
			{
				ILinkedIdentifierList list = link.List;
				if (list != null && !used.ContainsKey(list))
				{
					used.Add(list, list);
					listsArray.Add(list);
				}
			}
			return (ILinkedIdentifierList[])listsArray.ToArray(typeof(ILinkedIdentifierList));
		}

		/// <summary>
		/// Suppresses VB pretty listing, so the editor doesn't reformat mid-edit, and opens a
		/// parent undo unit that knows the lists. WrapupTextInsertion has to be called in finally.
		/// </summary>
		private IParentUndoUnit PrepareForTextInsertion(LinkedIdentifier[] activeLids)
		{
			CodeRush.VSSettings.SuppressVBPrettyListing();

			ILinkedIdentifierList[] lists = GetLinkedIdentifierLists(activeLids);

			IParentUndoUnit undoUnit = new PropogatingLidChangeUndoUnit(this, lists, UNDO_DESCRIPTION);
			CodeRush.UndoStack.OpenParentUnit(undoUnit);
			return undoUnit;
		}

		/// <summary>
		/// Undo unit without lists, used by InsertBreakingText after the links have been
		/// deactivated.
		/// </summary>
		private IParentUndoUnit PrepareForTextInsertion()
		{
			CodeRush.VSSettings.SuppressVBPrettyListing();
			IParentUndoUnit undoUnit = new SimpleLidChangeUndoUnit(this, UNDO_DESCRIPTION);
			CodeRush.UndoStack.OpenParentUnit(undoUnit);
			return undoUnit;
		}

		/// <summary>
		/// Commits the parent unit and restores pretty listing in the reverse order of
		/// PrepareForTextInsertion.
		/// </summary>
		private void WrapupTextInsertion(IParentUndoUnit undoUnit)
		{
			if (undoUnit != null)
				CodeRush.UndoStack.CommitParentUnit(undoUnit);
			CodeRush.VSSettings.RestoreVBPrettyListing();
		}

		/// <summary>
		/// Links of the active lists whose recent range matches the change; null when nothing is
		/// active.
		/// </summary>
		private LinkedIdentifier[] GetRecentIdentifiers(LinkedIdentifierStorage storage, SourceRange range)
		{
			if (storage == null || range.IsEmpty)
				return null;
			LinkedIdentifierList[] actvLists = storage.GetActiveLists();
			if (ArrayIsNullOrEmpty(actvLists))
				return null;
			ArrayList itemArray = new ArrayList();
			for (int indx = 0, max = actvLists.Length; indx < max; indx++)
			{
				LinkedIdentifier[] foundItems = actvLists[indx].FindRecentLinks(range);
				if (foundItems != null)
					itemArray.AddRange(foundItems);
			}
			return (LinkedIdentifier[])itemArray.ToArray(typeof(LinkedIdentifier));
		}

		/// <summary>
		/// Uses the insertion range, or the deletion range when nothing was inserted.
		/// </summary>
		private void InvalidateLinksAfterChanges(LinkedIdentifierStorage storage, SourceRange insertion, SourceRange deletion)
		{
			if (storage == null)
				return;

			SourceRange range = insertion;
			if (range.IsEmpty || range.IsPoint)
				range = deletion;

			LinkedIdentifier[] recentIds = GetRecentIdentifiers(storage, range);
			if (ArrayIsNullOrEmpty(recentIds))
				return;
			for (int i = recentIds.Length, j = 0; j < i; j++)
				recentIds[j].InvalidateRecentRange(true);
		}

		/// <summary>
		/// Nesting counters; the Begin call returns true at the outermost level and the End call
		/// returns true when the last level closes.
		/// </summary>
		private bool BeginPropogation()
		{
			_PropogationsCount++;
			return _PropogationsCount == 1;
		}

		private bool EndPropogation()
		{
			_PropogationsCount--;
			return _PropogationsCount == 0;
		}

		/// <summary>
		/// The first nesting level makes every link pushable, so indenting shifts links with their
		/// lines; the last level restores their state.
		/// </summary>
		private bool BeginLineIndenting()
		{
			if (_IndentingsCount == 0)
				MakeLinksPushable();
			_IndentingsCount++;
			return _IndentingsCount == 1;
		}

		private bool EndLineIndenting()
		{
			_IndentingsCount--;
			if (_IndentingsCount == 0)
				RestoreLinksPushableState();
			return _IndentingsCount == 0;
		}

		private void MakeLinksPushable()
		{
			if (_ActiveStorage == null)
				return;
			LinkedIdentifier[] lids = _ActiveStorage.GetLids();
			if (lids == null)
				return;
			for (int i = 0; i < lids.Length; i++)
			{
				if (lids[i] != null)
					lids[i].MakePushable();
			}
		}

		private void RestoreLinksPushableState()
		{
			if (_ActiveStorage == null)
				return;
			LinkedIdentifier[] lids = _ActiveStorage.GetLids();
			if (lids == null)
				return;
			for (int i = 0; i < lids.Length; i++)
			{
				if (lids[i] != null)
					lids[i].RestorePushableState();
			}
		}
		#endregion
		#endregion Private Methods

		#region Local Variables and Properties

		LinkedIdentifierStorage _ActiveStorage;
		DevExpress.CodeRush.Core.TextDocument _ActiveTextDocument;
		bool _IsExpanding;
		/// <summary>
		/// Exists only between BeforeExpand and AfterExpand of a link text command, mapping link
		/// text to its list.
		/// </summary>
		Hashtable _AllExpansionLists;
		DevExpress.CodeRush.Menus.IMenuButton _RemoveLinkBtn;
		DevExpress.CodeRush.Menus.IMenuButton _RemoveAllLinksBtn;
		LinkedIdentifier _ExpansionIdentifier;
		bool _IntellisenseWasPropogated;
		/// <summary>
		/// Baseline text compared at commit, to decide whether a link changed.
		/// </summary>
		string _OriginalText;
		/// <summary>
		/// Set by SetOriginalText, so Activate keeps that baseline; cleared after a commit.
		/// </summary>
		bool _OriginalTextOverriden;
		int _PropogationsCount = 0;
		int _IndentingsCount = 0;

		/// <summary>
		/// Nesting depth of BeginChanges/EndChanges; while positive, handlers treat text and caret
		/// events as the plug-in's own.
		/// </summary>
		int _ChangesCount = 0;
		bool Changing { get { return _ChangesCount > 0; } }
		bool Propogating { get { return _PropogationsCount > 0; } }
		LinkedIdentifierSettings _LinksSettings;
		NavLinksSettings _NavLinksSettings;
		NavFieldsSettings _NavFieldsSettings;

		/// <summary>
		/// Settings objects are created on first access and filled by LoadSettings.
		/// </summary>
		LinkedIdentifierSettings LinksSettings { get { if (_LinksSettings == null) _LinksSettings = new LinkedIdentifierSettings(); return _LinksSettings; } }
		NavLinksSettings NavLinksSettings { get { if (_NavLinksSettings == null) _NavLinksSettings = new NavLinksSettings(); return _NavLinksSettings; } }
		NavFieldsSettings NavFieldsSettings { get { if (_NavFieldsSettings == null) _NavFieldsSettings = new NavFieldsSettings(); return _NavFieldsSettings; } }
		#endregion

		enum IntellisenseState { NotActive, Active }

		#region ILinkedIdentifierEngine Implementation

		public ILinkedIdentifierStorage ActiveStorage { get { return _ActiveStorage; } }
		public DevExpress.CodeRush.Core.TextDocument ActiveTextDocument { get { return _ActiveTextDocument; } }

		/// <summary>
		/// Looks up links in a range of any document, creating its storage if needed; a null
		/// document throws.
		/// </summary>
		public ILinkedIdentifier[] Find(DevExpress.CodeRush.Core.TextDocument textDoc, SourceRange range, LinkedIdentifierFindOptions options)
		{
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");

			ILinkedIdentifierStorage storage = GetStorageFromTextDocument(textDoc);
			if (storage == null)
				return new ILinkedIdentifier[0];
			return storage.Find(range, options);
		}

		public ILinkedIdentifier[] Find(DevExpress.CodeRush.Core.TextDocument textDoc, SourceRange range)
		{
			return Find(textDoc, range, LinkedIdentifierFindOptions.None);
		}

		public ILinkedIdentifierStorage GetStorage(DevExpress.CodeRush.Core.TextDocument textDoc)
		{
			return GetStorageFromTextDocument(textDoc);
		}

		/// <summary>
		/// Only the active document is re-checked.
		/// </summary>
		public void Invalidate(DevExpress.CodeRush.Core.TextDocument textDoc)
		{
			if (textDoc != _ActiveTextDocument)
				return;
			CheckActive();
		}

		/// <summary>
		/// Nesting counter; while positive, TextChanged does not trim links on deletion.
		/// </summary>
		public void LockDelete()
		{
			_DeleteLockCount++;
		}

		public void UnlockDelete()
		{
			_DeleteLockCount--;
		}

		public bool Active { get { return _ActiveTextDocument != null && _ActiveStorage != null && _ActiveStorage.Active; } }
		public bool DeleteLocked { get { return _DeleteLockCount > 0; } }

		public void BreakAllLinks()
		{
			BreakAllLIDs();
		}

		/// <summary>
		/// Breaks links in the range of any document, then re-checks the active document.
		/// </summary>
		public void BreakAllLinksInRange(DevExpress.CodeRush.Core.TextDocument document, DevExpress.CodeRush.StructuralParser.SourceRange range)
		{
			LinkedIdentifierStorage storage = GetStorageFromTextDocument(document);
			if (storage != null)
				storage.BreakLinksInRange(range);
			CheckActive();
		}

		/// <summary>
		/// Regroups the links found in the ranges by text: each distinct text gets a new list with
		/// the options of the first link's list, and the old links are disposed. For example, links
		/// reading x, y, x end up as two lists.
		/// </summary>
		public void ConsolidateLinks(DevExpress.CodeRush.Core.TextDocument document, params DevExpress.CodeRush.StructuralParser.SourceRange[] ranges)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (ranges == null)
				throw new ArgumentNullException("ranges");
			ILinkedIdentifierStorage storage = GetStorage(document);
			if (storage == null)
				return;
			ArrayList ids = new ArrayList();
			for (int i = 0; i < ranges.Length; i++)
				ids.AddRange(Find(document, ranges[i]));
			Hashtable texts = new Hashtable();
			foreach (ILinkedIdentifier lid in ids)
			{
				string text = lid.Text;
				if (!texts.ContainsKey(text))
					texts.Add(text, storage.NewList(lid.List.Options));
				ILinkedIdentifierList newList = (ILinkedIdentifierList)texts[text];
				newList.Add(lid.Range);
			}
			foreach (LinkedIdentifier lid in ids)
				if (lid.IsDisposed == false && lid.IsDisposing == false)
					lid.Dispose();
			CheckActive();
		}

		/// <summary>
		/// The overridden baseline survives the next Activate and is replaced at the next commit.
		/// </summary>
		void ILinkedIdentifierEngine.SetOriginalText(string text)
		{
			_OriginalText = text;
			_OriginalTextOverriden = true;
		}

		int m_RollingBackLidChangesCount;
		/// <summary>
		/// Only the outermost Begin suspends the idle timer, view subclassing, navigation
		/// monitoring and source updates. The outermost End resumes them in reverse order; an End
		/// without a Begin is logged and ignored.
		/// </summary>
		void ILinkedIdentifierEngine.BeginLidChangeRollback()
		{
			m_RollingBackLidChangesCount++;
			if (m_RollingBackLidChangesCount == 1)
			{
				CodeRush.DisableIdleTimer();
				CodeRush.TextViews.DisableSubClasses();
				CodeRush.DisableNavigationMonitor();
				CodeRush.Source.BeginUpdate();
			}
		}

		void ILinkedIdentifierEngine.EndLidChangeRollback()
		{
			if (m_RollingBackLidChangesCount == 0)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarningWithStackTrace("Unbalanced call to ILinkedIdentifierEngine.BeginLidChangesRollback()/EndLidChangesRollback()");
				return;
			}
			m_RollingBackLidChangesCount--;
			if (m_RollingBackLidChangesCount == 0)
			{
				CodeRush.Source.EndUpdate();
				CodeRush.EnableNavigationMonitor();
				CodeRush.TextViews.EnableSubClasses();
				CodeRush.ResumeIdleTimer();
			}
		}
		/// <summary>
		/// Painting and TextChanged stand down while a rollback is in progress.
		/// </summary>
		public bool RollingBackLidChanges { get { return m_RollingBackLidChangesCount > 0; } }


		public ILinkedIdentifierInfo ActiveLink { get { return GetActiveLid(); } }

		bool ILinkedIdentifierEngine.IntellisenseWasPropogated { get { return _IntellisenseWasPropogated; } set { _IntellisenseWasPropogated = value; } }
		bool ILinkedIdentifierEngine.Changing { get { return Changing; } }

		/// <summary>
		/// Public change bracket; other code can use it to make edits that the handlers skip. It
		/// returns true when the outermost level opens.
		/// </summary>
		public bool BeginChanges()
		{
			_ChangesCount++;
			return (_ChangesCount == 1);
		}

		public bool EndChanges()
		{
			_ChangesCount--;
			return (_ChangesCount == 0);
		}

		public void CancelSelectionRestoring()
		{

		}
		#endregion ILinkedIdentifierEngine Implementation

		int _DeleteLockCount = 0;

		/// <summary>
		/// Available only for links carrying replacement info. ValidateRowsVisibility asks for this
		/// availability, so the toggle row is hidden otherwise.
		/// </summary>
		private void actToggleLink_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			LinkedIdentifier lid = GetActiveLid();
			ea.Available = (lid != null) && lid.HasReplacementInfo();
		}
	}

}
