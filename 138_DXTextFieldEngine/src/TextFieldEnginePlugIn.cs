/*
 * Manages text fields in the editor: marked ranges that a template leaves behind for the user to
 * fill in, plus the target points the caret jumps to once every field is accepted. Template text
 * commands (Field, FieldStart/FieldEnd, Target, FinalTarget, FinalTargetStart/FinalTargetEnd,
 * ClearFields) build TextField and TextFieldTarget objects on the TextDocument during expansion.
 * Actions then accept, break, escape or cycle through those fields. Editor events (caret moves,
 * text changes, view activation, idle, timers) all lead to FieldActivationCheck, which compares
 * the field under the caret with the document's LastActiveField, raises activation events and
 * shows or hides the shortcuts hint and the description window. When no field is left to move to,
 * ActivateTarget moves on to the Target and then to the FinalTarget; GDI views get borders and
 * target arrows painted directly, while other views get adornments.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Menus;

using DevExpress.CodeRush.Diagnostics;

using DevExpress.CodeRush.Interop.OLE.Helpers;

using DevExpress.CodeRush.Win32;

using DevExpress.CodeRush.VSTools;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.Adornments;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using RECT = DevExpress.CodeRush.Win32.Structs.RECT;
using POINT = DevExpress.CodeRush.Win32.Structs.POINT;
using Timer = System.Windows.Forms.Timer;

namespace DX_TextFieldEngine {
	public partial class TextFieldEnginePlugIn : StandardPlugIn, ITextFieldEngine, IDXSpaceReservationAgent {
		/// <summary>
		/// Set by the constructor and cleared in FinalizePlugIn; read through the Instance
		/// property.
		/// </summary>
		private static TextFieldEnginePlugIn _Instance;
		/// <summary>
		/// Both format strings are overwritten with localized text in LoadUserInterfaceText; {0}
		/// receives the accept key names built in ShowTipForField.
		/// </summary>
		static string STR_PressKeyToAccept = "(press {0} to accept this value)";
		static string STR_KeysOrKey = "{0} or {1}";
		/// <summary>
		/// IDE command names. CommandExecuting intercepts BreakLine and Rename, and can issue
		/// InsertTab in place of a BreakLine.
		/// </summary>
		const string CMD_EditBreakLine = "Edit.BreakLine";
		const string CMD_EditInsertTab = "Edit.InsertTab";
		const string CMD_EditCompleteWord = "Edit.CompleteWord";
		const string CMD_RenameVS = "EditorContextMenus.CodeWindow.Rename";
		/// <summary>
		/// These keys serve as the command names of the FinalTargetStart/FinalTargetEnd text
		/// commands and as the names of the expansion positions they store, which
		/// txtFinalTargetEnd_AfterExpand reads back.
		/// </summary>
		const string STR_FinalTargetStart = "FinalTargetStart";
		const string STR_FinalTargetEnd = "FinalTargetEnd";
		/// <summary>
		/// After this many tips have carried the accept-key reminder, ShowTipForField drops it; the
		/// counter below is shared by all fields for the life of the plug-in.
		/// </summary>
		const int INT_MaxAcceptKeysMessageCount = 9;
		int _NumTimesAcceptKeysMessageShown = 0;
		/// <summary>
		/// Created lazily by the ColorInfo property; LoadSettings does nothing while this is still
		/// null.
		/// </summary>
		FieldColorInfo _ColorInfo;
		/// <summary>
		/// Set by TextChanged for line or multi-character deletions; EditorIdle or
		/// EditorValidateClipRegion clears it and then runs the postponed FieldActivationCheck.
		/// </summary>
		bool _JustPerformedADeleteOperation = false;
		/// <summary>
		/// True when the last deletion removed exactly one character on one line; while set,
		/// CaretMoved and DeleteFieldsInRange skip their activation checks, and EditorIdle resets
		/// it.
		/// </summary>
		bool _DeletedOneSymbol = false;

		/// <summary>
		/// Later hides tips through the 200 ms tmrHideShortcutsHint timer; Now hides them at once
		/// and may raise a deactivation event for the field just left.
		/// </summary>
		private enum HideTipTime {
			Later,
			Now
		}

		#region Constructor and Plugin Mechanism
		/// <summary>
		/// Static, so it is shared by every instance. ChangeUndoState sets it; the Undo/Redo
		/// handlers act only when it holds the matching state, then reset it to None.
		/// </summary>
		private static UndoState g_UndoState = UndoState.None;

		/// <summary>
		/// InitializeComponent must run before LoadUserInterfaceText, because the latter writes
		/// into the actions and hints created there. ModalDialogActivated is subscribed here rather
		/// than in InitializePlugIn, and FinalizePlugIn detaches it.
		/// </summary>
		public TextFieldEnginePlugIn() : base() {
			_Instance = this;
			InitializeComponent();
			LoadUserInterfaceText();
			EventNexus.ModalDialogActivated += new SimpleEventHandler(EventNexus_ModalDialogActivated);
		}
		/// <summary>
		/// Replaces the designer's English texts with localized strings looked up by numeric id,
		/// each with the English text as fallback.
		/// </summary>
		void LoadUserInterfaceText() {
			STR_PressKeyToAccept = Loc.GetString(586, "(press {0} to accept this value)");
			STR_KeysOrKey = Loc.GetString(587, "{0} or {1}");

			actFieldAccept.Description = Loc.GetString(568, "Accepts the contents of the current field and activates the next field if one exists in the current file.");
			actFieldNext.Description = Loc.GetString(569, "Activates the next field in the document, or the first field if there are no more fields after the caret in the current file.");
			actFieldPrevious.Description = Loc.GetString(570, "Activates the previous field in the document, or the first field if there are no more fields after the caret in the current file.");
			actFieldAcceptAll.Description = Loc.GetString(571, "Accepts the contents of all TextFields in the current file.");

			#region Shortcuts Hint
			// The hint's column headers and "or" text come from the shared shortcut-hint
			// resources, so both hints match other hints in the UI.
			fieldShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
			fieldShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
			fieldShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;
			fieldShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
			fieldShortcuts.Title = Loc.GetString(578, "Text Field Active");

			// The keys passed to ChangeBehaviorDescription must equal the RowName values given to
			// the hint rows in InitializeComponent.
			fieldShortcuts.ChangeBehaviorDescription("FieldAccept", Loc.GetString(572, "Accepts this field and activates the next."));
			fieldShortcuts.ChangeBehaviorDescription("FieldBreak", Loc.GetString(573, "Accepts this field without moving the caret."));
			fieldShortcuts.ChangeBehaviorDescription("FieldAcceptAll", Loc.GetString(574, "Accepts all fields."));
			fieldShortcuts.ChangeBehaviorDescription("FieldEscape", Loc.GetString(575, "Cancels the active field."));
			fieldShortcuts.ChangeBehaviorDescription("FieldNext", Loc.GetString(576, "Activates the next text field."));
			fieldShortcuts.ChangeBehaviorDescription("FieldPrevious", Loc.GetString(577, "Activates the previous text field."));

			actFieldEscape.Description = Loc.GetString(579, "Moves the caret to the right of the Field and deactivates the field. This allows characters to be added to the right of the Field without expanding it.");
			actFieldBreak.Description = Loc.GetString(580, "Removes the active field without changing the caret or selection.");
			actFieldBreakAllBefore.Description = Loc.GetString(581, "Breaks all text fields before a specified line and character-offset in the current document.");

			lastActiveFieldShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
			lastActiveFieldShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
			lastActiveFieldShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;
			lastActiveFieldShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
			lastActiveFieldShortcuts.Title = Loc.GetString(585, "Last Text Field Active");

			lastActiveFieldShortcuts.ChangeBehaviorDescription("FieldAccept", Loc.GetString(582, "Accepts this field and activates the target."));
			lastActiveFieldShortcuts.ChangeBehaviorDescription("FieldBreak", Loc.GetString(583, "Accepts this field without moving the caret."));
			lastActiveFieldShortcuts.ChangeBehaviorDescription("FieldEscape", Loc.GetString(584, "Cancels the active field."));
			#endregion
		}
		/// <summary>
		/// Registers this object as the engine the host uses for text fields. LoadSettings has an
		/// effect here only if ColorInfo was already read.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CodeRush.Interfaces.RegisterTextFieldEngine(this);
			EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
			EventNexus.TextBufferChanging += new DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
			LoadSettings();
		}
		/// <summary>
		/// Raises Invalidated before detaching the handlers. Unsubscribing with new delegate
		/// instances works because delegates with the same target and method compare equal.
		/// </summary>
		public override void FinalizePlugIn() {
			Invalidate();
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
			EventNexus.TextBufferChanging -= new DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
			EventNexus.ModalDialogActivated -= new SimpleEventHandler(EventNexus_ModalDialogActivated);
			CodeRush.Interfaces.UnregisterTextFieldEngine();
			_Instance = null;
			base.FinalizePlugIn();
		}

		private DevExpress.CodeRush.Core.TextCommand txtCmdField;
		private DevExpress.CodeRush.Core.Action actFieldAccept;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxFieldActive;
		private DevExpress.CodeRush.Core.Action actFieldNext;
		private DevExpress.CodeRush.Core.Action actFieldPrevious;
		private DevExpress.CodeRush.Core.Action actFieldAcceptAll;
		private DevExpress.CodeRush.Core.Action actFieldBreak;
		private DevExpress.CodeRush.Core.TextCommand txtCmdTarget;
		private DevExpress.CodeRush.Core.ShortcutsHint fieldShortcuts;
		private DevExpress.CodeRush.Core.TextCommand txtCmdFieldStart;
		private DevExpress.CodeRush.Core.TextCommand txtFieldEnd;
		/// <summary>
		/// Started by HideTipSoon; its Tick disables it again, so it fires once per start.
		/// </summary>
		private System.Windows.Forms.Timer tmrHideShortcutsHint;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxCanActivateNextField;
		private DevExpress.CodeRush.Core.Action actFieldEscape;
		private DevExpress.CodeRush.Core.TextCommand txtCmdClearFields;
		private DevExpress.CodeRush.Core.Action actFieldBreakAllBefore;
		private DevExpress.CodeRush.Core.TextCommand txtCmdFinalTarget;
		private DevExpress.CodeRush.Core.ShortcutsHint lastActiveFieldShortcuts;
		private DevExpress.CodeRush.Core.TextCommand txtFinalTargetStart;
		private DevExpress.CodeRush.Core.TextCommand txtFinalTargetEnd;

		#region InitializeComponent
		/// <summary>
		/// Designer-style setup that creates every text command, action, context provider, hint
		/// row, the hide timer and the color settings, then wires their handlers. The order in
		/// which parameters are added fixes their positions in template calls, e.g. Field takes
		/// Text, Description, ClearOnFirstActivation. FieldStart reuses txtCmdField_AfterExpand as
		/// its AfterExpand handler. The BeginInit/EndInit calls bracket all property assignments.
		/// </summary>
		void InitializeComponent() {
			DevExpress.CodeRush.Core.Parameter param0 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter5 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter8 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextFieldEnginePlugIn));
			clsBorderColor = new DevExpress.CodeRush.Core.ColorSetting();
			clsFillColor = new DevExpress.CodeRush.Core.ColorSetting();
			this.txtCmdField = new DevExpress.CodeRush.Core.TextCommand();
			this.actFieldAccept = new DevExpress.CodeRush.Core.Action();
			this.ctxFieldActive = new DevExpress.CodeRush.Extensions.ContextProvider();
			this.actFieldNext = new DevExpress.CodeRush.Core.Action();
			this.actFieldPrevious = new DevExpress.CodeRush.Core.Action();
			this.actFieldAcceptAll = new DevExpress.CodeRush.Core.Action();
			this.txtCmdTarget = new DevExpress.CodeRush.Core.TextCommand();
			this.fieldShortcuts = new DevExpress.CodeRush.Core.ShortcutsHint();
			this.txtCmdFieldStart = new DevExpress.CodeRush.Core.TextCommand();
			this.txtFieldEnd = new DevExpress.CodeRush.Core.TextCommand();
			this.tmrHideShortcutsHint = new System.Windows.Forms.Timer();
			this.ctxCanActivateNextField = new DevExpress.CodeRush.Extensions.ContextProvider();
			this.actFieldEscape = new DevExpress.CodeRush.Core.Action();
			this.txtCmdClearFields = new DevExpress.CodeRush.Core.TextCommand();
			this.actFieldBreak = new DevExpress.CodeRush.Core.Action();
			this.actFieldBreakAllBefore = new DevExpress.CodeRush.Core.Action();
			this.txtCmdFinalTarget = new DevExpress.CodeRush.Core.TextCommand();
			this.lastActiveFieldShortcuts = new DevExpress.CodeRush.Core.ShortcutsHint();
			this.txtFinalTargetStart = new DevExpress.CodeRush.Core.TextCommand();
			this.txtFinalTargetEnd = new DevExpress.CodeRush.Core.TextCommand();
			this.clgTextFields = new DevExpress.CodeRush.Core.ColorSettingGroupProvider();
			#region Parameters
			DevExpress.CodeRush.Core.Parameter parameter0 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
			DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter3 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter4 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter6 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
			DevExpress.CodeRush.Core.Parameter parameter7 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
			DevExpress.CodeRush.Core.Parameter parameter9 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter parameter10 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			#endregion
			#region Shortcut Rows
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow9 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			#endregion
			((System.ComponentModel.ISupportInitialize)(this.txtCmdField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxFieldActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldAcceptAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdTarget)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdFieldStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFieldEnd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCanActivateNextField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldEscape)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdClearFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldBreak)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldBreakAllBefore)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdFinalTarget)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetEnd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clgTextFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// clsBorderColor
			// 
			this.clsBorderColor.DefaultBindingColorSetting = null;
			this.clsBorderColor.DefaultBindingGroup = null;
			this.clsBorderColor.DefaultColor = System.Drawing.Color.FromArgb(((int)(((byte)(249)))), ((int)(((byte)(143)))), ((int)(((byte)(0)))));
			this.clsBorderColor.Description = null;
			this.clsBorderColor.DisplayName = "Border Color";
			this.clsBorderColor.HasFixedValue = false;
			this.clsBorderColor.Name = "Border Color";
			// 
			// clsFillColor
			// 
			this.clsFillColor.DefaultBindingColorSetting = null;
			this.clsFillColor.DefaultBindingGroup = null;
			this.clsFillColor.DefaultColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(204)))), ((int)(((byte)(134)))));
			this.clsFillColor.Description = null;
			this.clsFillColor.DisplayName = "Fill Color";
			this.clsFillColor.HasFixedValue = false;
			this.clsFillColor.Name = "Fill Color";
			// 
			// txtCmdField
			// 
			this.txtCmdField.CommandName = "Field";
			this.txtCmdField.Description = "Adds a field to a text expansion.";
			#region txtCmdField parameters
			param0.DefaultValue = "";
			param0.Description = "The text of the field.";
			param0.Name = "Text";
			param0.Optional = false;
			parameter5.DefaultValue = "";
			parameter5.Description = "An optional description for the field, which will appear in a tool tip when the field is entered.";
			parameter5.Name = "Description";
			parameter5.Optional = true;
			parameter8.DefaultValue = false;
			parameter8.Description = "Clears the contents of the text field when it is first activated";
			parameter8.Name = "ClearOnFirstActivation";
			parameter8.Optional = true;
			this.txtCmdField.Parameters.Add(param0);
			this.txtCmdField.Parameters.Add(parameter5);
			this.txtCmdField.Parameters.Add(parameter8);
			#endregion
			this.txtCmdField.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdField_BeforeExpand);
			this.txtCmdField.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdField_AfterExpand);
			this.txtCmdField.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdField_Execute);
			// 
			// actFieldAccept
			// 
			this.actFieldAccept.ActionName = "FieldAccept";
			this.actFieldAccept.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldAccept.Description = "Accepts the contents of the current field and activates the next field if one exi" +
				"sts in the current file.";
			this.actFieldAccept.ImageBackColor = System.Drawing.Color.Empty;
			this.actFieldAccept.ToolbarItem.ButtonIsPressed = false;
			this.actFieldAccept.ToolbarItem.Image = null;
			this.actFieldAccept.UseFeatureUI = false;
			this.actFieldAccept.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldAccept_Execute);
			// 
			// ctxFieldActive
			// 
            this.ctxFieldActive.Description = "Satisfied if a Field is active. You can add fields to a text expansion using the" +
				" Field TextCommand.";
			this.ctxFieldActive.ProviderName = "System\\In TextField";
			this.ctxFieldActive.Register = true;
			this.ctxFieldActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxFieldActive_ContextSatisfied);
			// 
			// actFieldNext
			// 
			this.actFieldNext.ActionName = "FieldNext";
			this.actFieldNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldNext.Description = "Activates the next field in the document, or the first field if there are no mor" +
				"e fields after the caret in the current file.";
			this.actFieldNext.ImageBackColor = System.Drawing.Color.Empty;
			this.actFieldNext.ToolbarItem.ButtonIsPressed = false;
			this.actFieldNext.ToolbarItem.Image = null;
			this.actFieldNext.UseFeatureUI = false;
			this.actFieldNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldNext_Execute);
			// 
			// actFieldPrevious
			// 
			this.actFieldPrevious.ActionName = "FieldPrevious";
			this.actFieldPrevious.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldPrevious.Description = "Activates the previous field in the document, or the first field if there are no" +
				" more fields after the caret in the current file.";
			this.actFieldPrevious.ImageBackColor = System.Drawing.Color.Empty;
			this.actFieldPrevious.ToolbarItem.ButtonIsPressed = false;
			this.actFieldPrevious.ToolbarItem.Image = null;
			this.actFieldPrevious.UseFeatureUI = false;
			this.actFieldPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldPrevious_Execute);
			// 
			// actFieldAcceptAll
			// 
			this.actFieldAcceptAll.ActionName = "FieldAcceptAll";
			this.actFieldAcceptAll.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldAcceptAll.Description = "Accepts the contents of all TextFields in the current file.";
			this.actFieldAcceptAll.ImageBackColor = System.Drawing.Color.Empty;
			this.actFieldAcceptAll.ToolbarItem.ButtonIsPressed = false;
			this.actFieldAcceptAll.ToolbarItem.Image = null;
			this.actFieldAcceptAll.UseFeatureUI = false;
			this.actFieldAcceptAll.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldAcceptAll_Execute);
			// 
			// txtCmdTarget
			// 
			this.txtCmdTarget.CommandName = "Target";
			this.txtCmdTarget.Description = resources.GetString("txtCmdTarget.Description");
			#region txtCmdTarget parameters
			parameter0.DefaultValue = "";
			parameter0.Description = "A template to expand when the target is hit.";
			parameter0.Name = "Template";
			parameter0.Optional = true;
			this.txtCmdTarget.Parameters.Add(parameter0);
			#endregion
			this.txtCmdTarget.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTarget_Execute);
			// 
			// fieldShortcuts
			// 
			this.fieldShortcuts.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.None;
			this.fieldShortcuts.Behavior = "Behavior";
			this.fieldShortcuts.FeatureDetail = "TextFields";
			this.fieldShortcuts.Key = "Key";
			shortcutsHintRow1.ActionName = "FieldAccept";
			shortcutsHintRow1.Behavior = "Accepts this field and activates the next.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow1.RowName = "FieldAccept";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "FieldBreak";
			shortcutsHintRow2.Behavior = "Accepts this field without moving the caret.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow2.RowName = "FieldBreak";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow3.ActionName = "FieldAcceptAll";
			shortcutsHintRow3.Behavior = "Accepts all fields.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow3.RowName = "FieldAcceptAll";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "FieldEscape";
			shortcutsHintRow4.Behavior = "Cancels the active field.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow4.RowName = "FieldEscape";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Separator;
			shortcutsHintRow5.ActionName = "FieldNext";
			shortcutsHintRow5.Behavior = "Activates the next text field.";
			shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow5.RowName = "FieldNext";
			shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow6.ActionName = "FieldPrevious";
			shortcutsHintRow6.Behavior = "Activates the previous text field.";
			shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow6.RowName = "FieldPrevious";
			shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.GroupEnd;
			this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow1);
			this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow2);
			this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow3);
			this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow4);
			this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow5);
			this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow6);
			this.fieldShortcuts.Title = "Text Field Active";
			this.fieldShortcuts.UserGuidePage = null;
			// 
			// txtCmdFieldStart
			// 
			this.txtCmdFieldStart.CommandName = "FieldStart";
			this.txtCmdFieldStart.Description = "Marks the start of a text field during expansion. Should be followed by a FieldE" +
				"nd TextCommand.";
			#region txtCmdFieldStart parameters
			parameter2.DefaultValue = "";
			parameter2.Description = "An optional description for the field, which will appear in a tool tip when the fie" +
				"ld is entered.";
			parameter2.Name = "Description";
			parameter2.Optional = true;
			parameter1.DefaultValue = false;
			parameter1.Description = "Clears the contents of the text field when it is first activated";
			parameter1.Name = "ClearOnFirstActivation";
			parameter1.Optional = true;
			parameter3.DefaultValue = "";
			parameter3.Description = "Intellisense provider name for collecting completions";
			parameter3.Name = "IntellisenseProviderName";
			parameter3.Optional = true;
			this.txtCmdFieldStart.Parameters.Add(parameter2);
			this.txtCmdFieldStart.Parameters.Add(parameter1);
			this.txtCmdFieldStart.Parameters.Add(parameter3);
			#endregion
			this.txtCmdFieldStart.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdFieldStart_BeforeExpand);
			this.txtCmdFieldStart.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdField_AfterExpand);
			this.txtCmdFieldStart.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdFieldStart_Execute);
			// 
			// txtFieldEnd
			// 
			this.txtFieldEnd.CommandName = "FieldEnd";
			this.txtFieldEnd.Description = "Marks the end of a text field during expansion. Should be preceeded by a FieldSta" +
				"rt TextCommand.";
			this.txtFieldEnd.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtFieldEnd_Execute);
			// 
			// tmrHideShortcutsHint
			// 
			this.tmrHideShortcutsHint.Interval = 200;
			this.tmrHideShortcutsHint.Tick += new System.EventHandler(this.tmrHideShortcutsHint_Tick);
			// 
			// ctxCanActivateNextField
			// 
            this.ctxCanActivateNextField.Description = "Satisfied if two or more Fields exist and a Field is active. You can add fields to" +
				" a text expansion using the Field TextCommand.";
			this.ctxCanActivateNextField.ProviderName = "System\\Can Activate Next Field";
			this.ctxCanActivateNextField.Register = true;
			this.ctxCanActivateNextField.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxCanActivateNextField_ContextSatisfied);
			// 
			// actFieldEscape
			// 
			this.actFieldEscape.ActionName = "FieldEscape";
			this.actFieldEscape.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldEscape.Description = "Moves the caret to the right of the Field and deactivates the field. This allows" +
				" characters to be added to the right of the Field without expanding it.";
			this.actFieldEscape.ImageBackColor = System.Drawing.Color.Empty;
			this.actFieldEscape.ToolbarItem.ButtonIsPressed = false;
			this.actFieldEscape.ToolbarItem.Image = null;
			this.actFieldEscape.UseFeatureUI = false;
			this.actFieldEscape.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldEscape_Execute);
			this.actFieldEscape.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actFieldEscape_CheckAvailability);
			// 
			// txtCmdClearFields
			// 
			this.txtCmdClearFields.CommandName = "ClearFields";
			this.txtCmdClearFields.Description = "Clears all text fields (added with Field and FieldStart text commands) in the ac" +
				"tive document.";
			#region txtCmdClearFields parameters
			parameter4.DefaultValue = "";
			parameter4.Description = "The text of the field.";
			parameter4.Name = "Text";
			parameter4.Optional = false;
			parameter9.DefaultValue = "";
			parameter9.Description = "An optional description for the field, which will appear in a tool tip when the fie" +
				"ld is entered.";
			parameter9.Name = "Description";
			parameter9.Optional = true;
			this.txtCmdClearFields.Parameters.Add(parameter4);
			this.txtCmdClearFields.Parameters.Add(parameter9);
			#endregion
			this.txtCmdClearFields.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdClearFields_Execute);
			// 
			// actFieldBreak
			// 
			this.actFieldBreak.ActionName = "FieldBreak";
			this.actFieldBreak.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldBreak.Description = "Removes the active field without changing the caret or selection.";
			this.actFieldBreak.ImageBackColor = System.Drawing.Color.Empty;
			this.actFieldBreak.ToolbarItem.ButtonIsPressed = false;
			this.actFieldBreak.ToolbarItem.Image = null;
			this.actFieldBreak.UseFeatureUI = false;
			this.actFieldBreak.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldBreak_Execute);
			// 
			// actFieldBreakAllBefore
			// 
			this.actFieldBreakAllBefore.ActionName = "FieldBreakAllBefore";
			this.actFieldBreakAllBefore.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFieldBreakAllBefore.Description = "Breaks all text fields before a specified line and character-offset in the curren" +
				"t document.";
			this.actFieldBreakAllBefore.ImageBackColor = System.Drawing.Color.Empty;
			#region actFieldBreakAllBefore parameters
			parameter6.DefaultValue = 0;
			parameter6.Description = "The line number to check.";
			parameter6.Name = "Line";
			parameter6.Optional = false;
			parameter7.DefaultValue = 0;
			parameter7.Description = "The line character-offset to use.";
			parameter7.Name = "Offset";
			parameter7.Optional = false;
			this.actFieldBreakAllBefore.Parameters.Add(parameter6);
			this.actFieldBreakAllBefore.Parameters.Add(parameter7);
			#endregion
			this.actFieldBreakAllBefore.ToolbarItem.ButtonIsPressed = false;
			this.actFieldBreakAllBefore.ToolbarItem.Image = null;
			this.actFieldBreakAllBefore.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFieldBreakAllBefore_Execute);
			// 
			// txtCmdFinalTarget
			// 
			this.txtCmdFinalTarget.CommandName = "FinalTarget";
			this.txtCmdFinalTarget.Description = resources.GetString("txtCmdFinalTarget.Description");
			#region txtCmdFinalTarget parameters
			parameter10.DefaultValue = "";
			parameter10.Description = "A template to expand when the final target is hit.";
			parameter10.Name = "Template";
			parameter10.Optional = true;
			this.txtCmdFinalTarget.Parameters.Add(parameter10);
			#endregion
			this.txtCmdFinalTarget.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdFinalTarget_BeforeExpand);
			this.txtCmdFinalTarget.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdFinalTarget_AfterExpand);
			this.txtCmdFinalTarget.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdFinalTarget_Execute);
			// 
			// lastActiveFieldShortcuts
			// 
			this.lastActiveFieldShortcuts.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.None;
			this.lastActiveFieldShortcuts.Behavior = "Behavior";
			this.lastActiveFieldShortcuts.FeatureDetail = "TextFields";
			this.lastActiveFieldShortcuts.Key = "Key";
			shortcutsHintRow7.ActionName = "FieldAccept";
			shortcutsHintRow7.Behavior = "Accepts this field and activates the target.";
			shortcutsHintRow7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow7.RowName = "FieldAccept";
			shortcutsHintRow7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow8.ActionName = "FieldBreak";
			shortcutsHintRow8.Behavior = "Accepts this field without moving the caret.";
			shortcutsHintRow8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow8.RowName = "FieldBreak";
			shortcutsHintRow8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow9.ActionName = "FieldEscape";
			shortcutsHintRow9.Behavior = "Cancels the active field.";
			shortcutsHintRow9.Icon = DevExpress.CodeRush.Core.BehaviorIcon.NoIcon;
			shortcutsHintRow9.RowName = "FieldEscape";
			shortcutsHintRow9.RowStyle = DevExpress.CodeRush.Core.RowStyle.GroupEnd;
			this.lastActiveFieldShortcuts.Shortcuts.Add(shortcutsHintRow7);
			this.lastActiveFieldShortcuts.Shortcuts.Add(shortcutsHintRow8);
			this.lastActiveFieldShortcuts.Shortcuts.Add(shortcutsHintRow9);
			this.lastActiveFieldShortcuts.Title = "Last Text Field Active";
			this.lastActiveFieldShortcuts.UserGuidePage = null;
			// 
			// txtFinalTargetStart
			// 
			this.txtFinalTargetStart.CommandName = STR_FinalTargetStart;
			this.txtFinalTargetStart.Description = resources.GetString("txtFinalTargetStart.Description");
			this.txtFinalTargetStart.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtFinalTargetStart_Execute);
			// 
			// txtFinalTargetEnd
			// 
			this.txtFinalTargetEnd.CommandName = STR_FinalTargetEnd;
			this.txtFinalTargetEnd.Description = resources.GetString("txtFinalTargetEnd.Description");
			this.txtFinalTargetEnd.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtFinalTargetEnd_BeforeExpand);
			this.txtFinalTargetEnd.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtFinalTargetEnd_AfterExpand);
			this.txtFinalTargetEnd.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtFinalTargetEnd_Execute);
			// 
			// clgTextFields
			// 
			this.clgTextFields.Items.AddRange(new DevExpress.CodeRush.Core.ColorSetting[] {
            this.clsBorderColor,
            this.clsFillColor});
			this.clgTextFields.Name = "Text Fields";
			this.clgTextFields.Changed += new System.EventHandler<DevExpress.CodeRush.Core.ColorSettingsChangedEventArgs>(this.clgTextFields_Changed);
			this.clgTextFields.CollectDefaults += new System.EventHandler<DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs>(this.clgTextFields_CollectDefaults);
			this.clgTextFields.PreparePreviewProvider += new System.EventHandler<DevExpress.CodeRush.Core.PrepareColorSettingPreviewProviderEventArgs>(this.clgTextFields_PreparePreviewProvider);
			// 
			// TextFieldEnginePlugIn
			// 
			this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler(this.TextFieldEnginePlugIn_CommandExecuting);
			this.BeforeClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.TextFieldEnginePlugIn_BeforeClosingSolution);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.TextFieldEnginePlugIn_OptionsChanged);
			this.EditorIdle += new DevExpress.CodeRush.Core.EditorIdleEventHandler(this.TextFieldEnginePlugIn_EditorIdle);
			this.EditorPaintBackground += new DevExpress.CodeRush.Core.EditorPaintEventHandler(this.TextFieldEnginePlugIn_EditorPaintBackground);
			this.EditorScrolled += new DevExpress.CodeRush.Core.EditorScrolledEventHandler(this.TextFieldEnginePlugIn_EditorScrolled);
			this.IntellisenseActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.TextFieldEnginePlugIn_IntellisenseActivated);
			this.IntellisenseDeactivated += new DevExpress.CodeRush.Core.DefaultHandler(this.TextFieldEnginePlugIn_IntellisenseDeactivated);
			this.TipWindowActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.TextFieldEnginePlugIn_TipWindowActivated);
			this.TipWindowDeactivated += new DevExpress.CodeRush.Core.DefaultHandler(this.TextFieldEnginePlugIn_TipWindowDeactivated);
			this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.TextFieldEnginePlugIn_TextChanged);
			this.TextViewActivated += new DevExpress.CodeRush.Core.TextViewHandler(this.TextFieldEnginePlugIn_TextViewActivated);
			this.TextViewDeactivated += new DevExpress.CodeRush.Core.TextViewHandler(this.TextFieldEnginePlugIn_TextViewDeactivated);
			this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.TextFieldEnginePlugIn_CaretMoved);
			this.VisualStudioDeactivated += new DevExpress.CodeRush.Core.DefaultHandler(this.TextFieldEnginePlugIn_VisualStudioDeactivated);
			this.UndoExecuted += new DevExpress.CodeRush.Core.UndoExecutedEventHandler(this.TextFieldEnginePlugIn_UndoExecuted);
			this.RedoExecuted += new DevExpress.CodeRush.Core.RedoExecutedEventHandler(this.TextFieldEnginePlugIn_RedoExecuted);
			((System.ComponentModel.ISupportInitialize)(this.txtCmdField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxFieldActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldAcceptAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdTarget)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdFieldStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFieldEnd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCanActivateNextField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldEscape)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdClearFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldBreak)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFieldBreakAllBefore)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdFinalTarget)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetEnd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clgTextFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#endregion

		/// <summary>
		/// Runs when no field is left to move to. A pending Target wins over the FinalTarget. If a
		/// Target fires while a FinalTarget is still pending, a new empty field is created at the
		/// caret and shown with the last-field hint, so accepting it later reaches the FinalTarget
		/// branch. With no target at all, the caret goes to the end of the current line.
		/// </summary>
		private void ActivateTarget(TextDocument textDocument) {
			HideAllTipsNow();
			if(textDocument == null)
				return;
			// Cleared first, so painting and adornments no longer treat any field as focused once
			// the jump starts.
			textDocument.LastActiveField = null;
			TextFieldTarget activatedTarget = textDocument.TextFieldTarget;
			if(activatedTarget != null) {
				// Cleared before Activate, so a Target fires only once.
				textDocument.TextFieldTarget = null;
				activatedTarget.Activate();
				if(textDocument.FinalTextFieldTarget != null) {
					// With no text and no insertion point, AddNewTextField places the new field at
					// the caret, which is where the activated Target left it.
					TextField newField = AddNewTextField(textDocument);
					textDocument.TextFields.MakeEndPointsPushable();
					SetActiveField(textDocument, newField);
					// A count of 1 selects lastActiveFieldShortcuts, whose accept row says the
					// target comes next.
					ShowTipForField(newField, 1);
					RemoveTargetAdornment(textDocument);
				}
			}
			else {
				// Reached only when no Target was pending; the FinalTarget is likewise cleared
				// before it is activated.
				activatedTarget = textDocument.FinalTextFieldTarget;
				if(activatedTarget != null) {
					textDocument.FinalTextFieldTarget = null;
					activatedTarget.Activate();
					RemoveTargetAdornment(textDocument);
				}
			}
			RemoveTargetAdornment(textDocument);
			if(activatedTarget == null)
				CodeRush.Caret.MoveToEndOfLine();
		}
		/// <summary>
		/// Each field's border is invalidated in both views before the list is cleared, so the old
		/// borders get repainted away. A document with no fields returns at once; the inactive view
		/// is null when the document is not split.
		/// </summary>
		void ClearAllTextFields(TextDocument textDocument) {
			if(textDocument.TextFieldCount == 0)
				return;
			TextView activeView = textDocument.ActiveView;
			TextView inactiveView = textDocument.InactiveView;
			for (int i = 0; i < textDocument.TextFields.Count; i++) {
				TextField textField = textDocument.TextFields[i];
				textField.GdiInvalidate(activeView, ReorderSelectorSign.GradientBorder);
				if(inactiveView != null) {
					textField.GdiInvalidate(inactiveView, ReorderSelectorSign.GradientBorder);
				}
			}
			textDocument.TextFields.Clear();
		}


		/// <summary>
		/// Pending state from a FieldStart text command. FieldEnd reads it to build the field;
		/// ClearStartPoint resets the point, description and provider name, but leaves _ClearField
		/// as it is.
		/// </summary>
		EditPoint _StartPoint;
		string _StartDescription;
		bool _ClearField;
		string _IntellisenseProviderName;
		void ClearStartPoint() {
			_StartPoint = null;
			_StartDescription = string.Empty;
			_IntellisenseProviderName = string.Empty;
		}


		/// <summary>
		/// Records the field as active and may add the target adornment. For a field that wants
		/// IntelliSense, it closes open sessions and starts one with the field's provider.
		/// ClearOnFirstActivation runs only once, because WasActivated is set in the finally block
		/// even if Clear throws. A null field only clears LastActiveField.
		/// </summary>
		void SetActiveField(TextDocument textDocument, TextField field) {
			textDocument.LastActiveField = field;
			AddTargetAdornmentIfNeeded(textDocument);
			if(field != null && field.ShowIntellisenseOnActivation) {
				CodeRush.Intellisense.CollapseAllSessions();
				CodeRush.Intellisense.CreateIntellisenseSession(field.IntellisenseProviderName);
			}
			if(field == null || field.WasActivated)
				return;
			try {
				if(field.ClearOnFirstActivation) {
					field.Clear();
				}
			}
			finally {
				field.WasActivated = true;
			}
		}
		/// <summary>
		/// These overloads default to HideTipTime.Later and to SourcePoint.Empty, which means the
		/// field is looked up at the active view's caret.
		/// </summary>
		void FieldActivationCheck(TextDocument textDocument)
		{
			FieldActivationCheck(textDocument, SourcePoint.Empty);
		}
		void FieldActivationCheck(TextDocument textDocument, SourcePoint caret) {
			FieldActivationCheck(textDocument, HideTipTime.Later, caret);
		}
		void FieldActivationCheck(TextDocument textDocument, HideTipTime hideTipTime)
		{
			FieldActivationCheck(textDocument, hideTipTime, SourcePoint.Empty);
		}
		/// <summary>
		/// Core state check. It finds the field at the caret (or at the given point) and compares
		/// it with LastActiveField. On a change it repaints both fields, re-enables end pushing,
		/// raises the activated event and shows a tip or schedules hiding. With no field before or
		/// after, it removes the target adornment and hides tips now or soon. Nothing runs for
		/// disposed documents or while the designer is active.
		/// </summary>
		void FieldActivationCheck(TextDocument textDocument, HideTipTime hideTipTime, SourcePoint caret) {
			if(textDocument == null || textDocument.IsDisposed || textDocument.IsDisposing)
				return;
			if(CodeRush.Designer.IsActive)
				return;
			bool invalidateAll = false;
			TextField activeField = GetFieldAtCaret();
			// An explicit point, such as the new position from CaretMoved, takes precedence over
			// the active view's caret.
			if (!caret.IsEmpty)
				activeField = GetFieldAtPoint(caret, false);
			if(activeField != textDocument.LastActiveField) {
				invalidateAll = true;
				if (textDocument.LastActiveField != null)
					textDocument.LastActiveField.GdiInvalidate(ReorderSelectorSign.GradientBorder);
				if (activeField != null) {
					activeField.GdiInvalidate(ReorderSelectorSign.GradientBorder);
					// FieldEscape switches end pushing off; turning it back on here lets the field
					// grow again once the caret re-enters it.
					if(!activeField.EndIsPushable) {
						activeField.EndIsPushable = true;
					}
					EventNexus.OnTextFieldActivated(new TextFieldEventArgs(activeField));
				}
				SetActiveField(textDocument, activeField);
				if(hideTipTime == HideTipTime.Later) {
					if(activeField != null)
						ShowTipForField(activeField, textDocument.TextFieldCount);
					else
						HideTipSoon();
				}
				else
				if(activeField == null)
					HideAllTipsNow();
			}
			else
			if(activeField == null) {
				RemoveTargetAdornment(textDocument);
				if(hideTipTime == HideTipTime.Now) {
					// _CaretOldPosition is the position before the last caret move, so this finds
					// the field the caret has just left.
					TextField currentField = textDocument.TextFields.GetFieldAt(_CaretOldPosition);
					if(currentField != null)
						EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(currentField));
					HideAllTipsNow();
				}
				else
					HideTipSoon();
			}
			// UpdateFieldAdornments runs only when the active field actually changed.
			if(invalidateAll)
				textDocument.TextFields.UpdateFieldAdornments();
		}
		/// <summary>
		/// Walks the fields from last to first, so Remove does not shift indexes still to be
		/// visited. A field whose range equals the deletion is kept. Fields that lie wholly inside
		/// the deletion are removed and released. Example: deleting (3,1)-(5,1) removes a field at
		/// (4,2)-(4,6); a field at (2,1)-(2,5) ends before the deletion, so the method returns
		/// there and skips the final check.
		/// </summary>
		void DeleteFieldsInRange(TextDocument textDocument, SourceRange deletion) {
			if(HasNoFields(textDocument))
				return;
			TextFields fields = textDocument.TextFields;
			for(int i = fields.Count - 1; i >= 0; i--) {
				TextField field = fields[i];
				SourceRange fieldRange = new SourceRange(field.RecentStart, field.RecentEnd);
				SourcePoint fieldEnd = fieldRange.End;
				if(fieldRange == deletion) {
					continue;
				}
				else
					if(deletion.Contains(fieldRange)) {
					fields.Remove(field);
					EventNexus.OnTextFieldDeleted(new TextFieldEventArgs(field));
					field.Release();
					// A removed field must not stay referenced as the active one, or the paint
					// code and FieldActivationCheck would keep treating it as focused.
					if(textDocument.LastActiveField == field)
						textDocument.LastActiveField = null;
				}
				else
					if(fieldEnd < deletion.Start)
					return;
			}
			// After a single-character deletion, the check waits until EditorIdle clears the flag.
			if (!_DeletedOneSymbol)
				FieldActivationCheck(textDocument);
		}
		private TextField GetFieldAtCaret()
		{
			return GetFieldAtCaret(false);
		}
		/// <summary>
		/// Returns null when there is no active view; otherwise looks up the field at that view's
		/// caret in the view's own document.
		/// </summary>
		private TextField GetFieldAtCaret(bool useRecentRanges)
		{
			TextView activeView = CodeRush.TextViews.Active;
			if (activeView == null) return null;
			SourcePoint caret = activeView.Caret.SourcePoint;
			return GetFieldAtPoint(activeView.TextDocument, caret, useRecentRanges);
		}
		/// <summary>
		/// Returns null when there is no document, the document has no fields, or the IDE is not
		/// active. When useRecentRanges is set, GetRecentFieldAt's result is used if it finds a
		/// field; otherwise the result is GetFieldAt's.
		/// </summary>
		private TextField GetFieldAtPoint(TextDocument textDocument, SourcePoint point, bool useRecentRanges)
		{
			if (textDocument == null) return null;
			if (HasNoFields(textDocument)) return null;
			if (!CodeRush.IDE.IsActive) return null;
			TextField field = textDocument.TextFields.GetFieldAt(point);
			if (useRecentRanges)
				field = textDocument.TextFields.GetRecentFieldAt(point);
			if (field == null)
				field = textDocument.TextFields.GetFieldAt(point);
			return field;
		}
		private TextField GetFieldAtPoint(SourcePoint point, bool useRecentRanges)
		{
			return GetFieldAtPoint(CodeRush.Documents.ActiveTextDocument, point, useRecentRanges);
		}
		/// <summary>
		/// The Target takes priority over the FinalTarget, in the same order ActivateTarget uses.
		/// </summary>
		private TextFieldTarget GetTargetField(TextDocument textDocument)
		{
			if (textDocument == null) return null;
			TextFieldTarget target = textDocument.TextFieldTarget;
			if (target == null)
				target = textDocument.FinalTextFieldTarget;
			return target;
		}
		/// <summary>
		/// Without any target, returns the point just past the end of the caret line. Example: a
		/// 12-character line gives offset 13, the same spot where ActivateTarget's MoveToEndOfLine
		/// leaves the caret.
		/// </summary>
		private SourcePoint GetTarget(TextDocument textDocument) {
			TextFieldTarget target = GetTargetField(textDocument);
			if(target != null)
				return target.Start;
			int line = CodeRush.Caret.Line;
			int lineLength = textDocument.GetLineLength(line);
			return new SourcePoint(line, lineLength + 1);
		}
		private bool HasNoFields(TextDocument textDocument)
		{
			return textDocument == null || !(textDocument.TextFieldCount > 0);
		}
		SourcePoint _CaretOldPosition;
		Timer _TextViewActivationTimer;
		/// <summary>
		/// Created on first use and never re-enabled by itself; TextViewActivated stops and
		/// restarts it, so several activations within 100 ms lead to a single check.
		/// </summary>
		Timer TextViewActivationTimer {
			get {
				if(_TextViewActivationTimer == null) {
					_TextViewActivationTimer = new Timer();
					_TextViewActivationTimer.Interval = 100;
					_TextViewActivationTimer.Enabled = false;
					_TextViewActivationTimer.Tick += new System.EventHandler(TextViewActivationTimer_Tick);
				}
				return _TextViewActivationTimer;
			}
		}
		/// <summary>
		/// Fires once per start. LastActiveField is reset to null so the following check always
		/// sees a change and shows the tip again for the field under the caret. If the active
		/// window differs from the one that showed the last tip and no field was active, the point
		/// is dropped and the caret of CodeRush.TextViews.Active is used instead. Exceptions are
		/// logged rather than thrown out of the timer.
		/// </summary>
		void TextViewActivationTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				TextViewActivationTimer.Stop();
				TextView activeTextView = CodeRush.Documents.ActiveTextView;
				TextDocument activeTextDocument = CodeRush.Documents.ActiveTextDocument;
				if (activeTextView == null || activeTextDocument == null)
					return;
				SourcePoint caret = activeTextView.Caret.SourcePoint;

				if (_ActiveDteWindow != CodeRush.Windows.Active && activeTextDocument.LastActiveField == null)
					caret = SourcePoint.Empty;

				activeTextDocument.LastActiveField = null;

				FieldActivationCheck(activeTextDocument, caret);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// The timer's Tick runs FieldActivationCheck with HideTipTime.Now. Tips therefore
		/// disappear only if the caret is still outside any field 200 ms later, so crossing a gap
		/// between two fields quickly keeps the tip on screen.
		/// </summary>
		private void HideTipSoon() {
			tmrHideShortcutsHint.Enabled = true;
		}
		/// <summary>
		/// Returns early when the host is not initialized; each hint is hidden only if it is
		/// visible.
		/// </summary>
		private void HideShortcutsHint() {
			if(!CodeRush.Initialized)
				return;
			if(fieldShortcuts.Visible)
				CodeRush.Hints.HideShortcutsHint(fieldShortcuts);
			if(lastActiveFieldShortcuts.Visible)
				CodeRush.Hints.HideShortcutsHint(lastActiveFieldShortcuts);
		}
		/// <summary>
		/// Closes the window and drops the reference, so the next ShowTipForField creates a fresh
		/// one.
		/// </summary>
		private void HideDescriptionWindow() {
			if(_FieldDescriptionWindow == null)
				return;
			_FieldDescriptionWindow.Close();
			_FieldDescriptionWindow = null;
		}
		private void HideAllTipsNow() {
			HideShortcutsHint();
			HideDescriptionWindow();
		}
		/// <summary>
		/// Only one target adornment is tracked, not one per document; it is removed from the given
		/// document's host and forgotten.
		/// </summary>
		private void RemoveTargetAdornment(TextDocument document) {			
			if (document == null || _FieldTargetAdornment == null)
				return;
			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if (host == null)
				return;
			host.RemoveAdornment(_FieldTargetAdornment);
			_FieldTargetAdornment = null;
		}
		/// <summary>
		/// Removes the adornment only when the document's current target starts exactly at
		/// targetPoint; an empty point or a different target leaves it in place.
		/// </summary>
		internal void RemoveTargetAdornment(TextDocument document, SourcePoint targetPoint) {
			if(document == null || _FieldTargetAdornment == null)
				return;
			if(targetPoint.IsEmpty)
				return;

			TextFieldTarget target = GetTargetField(document);
			if(target == null || target.Start != targetPoint)
				return;

			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if(host == null)
				return;
			host.RemoveAdornment(_FieldTargetAdornment);
			_FieldTargetAdornment = null;
		}
		/// <summary>
		/// Copies the current color settings into the shared color info that the adornments use.
		/// </summary>
		private void LoadSettings() {
			if(_ColorInfo == null)
				return;
			_ColorInfo.BorderColor = clsBorderColor.Color;
			_ColorInfo.FillColor = clsFillColor.Color;
		}
		/// <summary>
		/// True only when the whole field lies above the top visible line or below the bottom one.
		/// </summary>
		private bool FieldIsOffscreen(BaseEditorPaintEventArgs ea, TextField field) {
			return field.End.Line < ea.TopLine || field.Start.Line > ea.BottomLine;
		}

		/// <summary>
		/// Example: "a\r\nb\nc" becomes "a\rb\nc" and splits into a, b, c. A trailing line
		/// terminator yields an empty last element.
		/// </summary>
		private string[] GetLines(string text) {
			//normalize
			text = text.Replace("\r\n", "\r");
			return text.Split(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// Registers each visible line of a non-empty field with the clip region in the invisible
		/// line style. The first line starts at the field's start offset, and every later line
		/// starts at offset 1.
		/// </summary>
		private void ValidateField(EditorValidateClipRegionEventArgs ea, TextField field)
		{
			if (FieldIsOffscreen(ea, field))
				return;
			SourcePoint fieldStart = field.Start;
			SourcePoint fieldEnd = field.End;
			int lineStartOffset = fieldStart.Offset;
			int lineNumber = fieldStart.Line;
			if (field.Range.IsPoint)
				return;
			string fieldText = ea.TextDocument.GetText(lineNumber, lineStartOffset, fieldEnd.Line, fieldEnd.Offset);
			string[] lines = GetLines(fieldText);
			int offset = lineStartOffset;
			for (int i = 0; i < lines.Length; i++)
			{
				string text = lines[i];
				if (i == 1)  // After the first line of wrapped text, offsets are zero based
					offset = 1;
				ea.ValidateText(text, lineNumber + i, offset, LineStyle.Invisible);
			}
		}
		/// <summary>
		/// The active field gets the full border color; every other field gets that color blended
		/// with the editor background, so it looks faded.
		/// </summary>
		private Color GetBorderColor(TextDocument document, TextField field) {
			Color color = Color.Empty;
			color = clsBorderColor.Color;
			if(field != document.LastActiveField) {
				color = CodeRush.Color.Blend(CodeRush.VSSettings.BackgroundColor, color);
			}
			return color;
		}
		private Color GetFillColor() {
			Color color = clsFillColor.Color;
			// An alpha of 37 out of 255 gives a fill of about 15% opacity.
			return Color.FromArgb(37, color);
		}
		/// <summary>
		/// An empty field is shown as a vertical line one line high at its start point; nothing is
		/// drawn if the point cannot be mapped into the view.
		/// </summary>
		private void GdiDrawEmptyField(EditorPaintEventArgs ea, TextField field) {
			Point prevPoint;
			TextView textView = ea.TextView;
			TextDocument textDocument = ea.TextDocument;
			
			if(!textView.GetPoint(field.Start, out prevPoint))
				return;

			Color penColor = GetBorderColor(textDocument, field);
			
			Point endPoint = new Point(prevPoint.X, prevPoint.Y + textView.LineHeight);
			using(Pen pen = new Pen(penColor)) {
				ea.Graphics.DrawLine(pen, endPoint, prevPoint);
			}
		}
		private void GdiDrawTextField(EditorPaintEventArgs ea, TextField field) {			
			TextDocument textDocument = ea.TextDocument;
			TextView textView = ea.TextView;

			Color borderColor = GetBorderColor(textDocument, field);
			Color fillColor = GetFillColor();
			bool isTerminal = CodeRush.VSSettings.FontName == "Terminal";

			SourcePoint fieldStart = field.Start;
			SourcePoint fieldEnd = field.End;
			int lines = field.Range.Height;
			bool focused = field == textDocument.LastActiveField;
			for(int i = 0; i < lines; i++) {
				int lineNumber = fieldStart.Line + i;

				int start = fieldStart.Offset;
				int end = fieldEnd.Offset;
				if(i > 0) start = 1;
				if(i < lines - 1) end = textDocument.GetLine(lineNumber).Length + 1;

				int thickness = 1;
				int extend = isTerminal ? 1 : 0;

				SourceRange lineRange = new SourceRange(lineNumber, start, lineNumber, end);
				if(focused) {
					GdiTextHighlighter.PaintFocused(textView, lineRange, borderColor, thickness, extend);
				} else {
					GdiTextHighlighter.PaintUnfocused(textView, lineRange, borderColor, fillColor, thickness, extend);
				}
			}
		}
		/// <summary>
		/// Off-screen fields are skipped; empty ranges take the caret-like line path.
		/// </summary>
		private void GdiPaintField(EditorPaintEventArgs ea, TextField field) {
			if (FieldIsOffscreen(ea, field))
				return;
			if (field.Range.IsPoint) {
				GdiDrawEmptyField(ea, field);
				return;
			}
			GdiDrawTextField(ea, field);
		}
		/// <summary>
		/// Draws one half of the target marker: direction 1 draws below y and -1 draws above it.
		/// Example with y=10, segmentHeight=3, vHalfWidth=2, direction 1: a light stem from y 11 to
		/// 13, a dark arrowhead with its apex at 15 and arms to x±2 at 17, then a light inner
		/// arrowhead with its apex at 16 and arms to x±1 at 17.
		/// </summary>
		private void GdiPaintHalfTarget(Graphics graphics, Pen darkPen, Pen lightPen, int x, int y, 
			int segmentHeight, int vHalfWidth, int direction) {
			graphics.SmoothingMode = SmoothingMode.None;
			graphics.DrawLine(lightPen, x, y + 1 * direction, x, y + segmentHeight * direction);

			y = y + (segmentHeight + 2) * direction;
			int arrowHeadEnd = y + vHalfWidth * direction;

			graphics.DrawLine(darkPen, x, y, x - vHalfWidth, arrowHeadEnd);
			graphics.DrawLine(darkPen, x, y, x + vHalfWidth, arrowHeadEnd);

			y += direction;

			vHalfWidth--;
			graphics.DrawLine(lightPen, x, y, x - vHalfWidth, arrowHeadEnd);
			graphics.DrawLine(lightPen, x, y, x + vHalfWidth, arrowHeadEnd);
		}
		/// <summary>
		/// Paints the marker in both views of the document, but not when the target lies inside the
		/// active field. It relies on the caller painting only while LastActiveField is non-null.
		/// </summary>
		private void GdiPaintTarget(EditorPaintEventArgs ea) {
			TextDocument textDocument = ea.TextDocument;
			if(ea == null || textDocument == null)
				return;

			SourcePoint target = GetTarget(textDocument);
			if(textDocument.LastActiveField.Contains(target))
				return;

			GdiPaintTarget(ea.Graphics, textDocument.ActiveView, target);
			GdiPaintTarget(ea.Graphics, textDocument.InactiveView, target);
		}
		/// <summary>
		/// All sizes come from the font metrics. Example: LineHeight 16 and SpaceWidth 7 give
		/// segment 4, head 8 and width 2; the cap 8-2-3=3 shortens the segment to 3. The two halves
		/// start from the vertical middle of the line.
		/// </summary>
		private void GdiPaintTarget(Graphics graphics, TextView textView, SourcePoint target) {
			if(graphics == null || textView == null || target == SourcePoint.Empty)
				return;
			Point targetPoint = new Point();
			if(!textView.GetPoint(target, out targetPoint))
				return;
			int x = targetPoint.X;
			int y = targetPoint.Y + textView.LineHeight / 2;

			Color borderColor = clsBorderColor.Color;
			Pen lightPen = new Pen(CodeRush.Color.Blend(borderColor, clsFillColor.Color));
			Pen darkPen = new Pen(borderColor);			
			
			int segmentLength = textView.LineHeight / 4;
			int arrowHeadLength = textView.LineHeight / 2;
			int arrowHeadWidth = textView.SpaceWidth / 3;

			if (segmentLength > arrowHeadLength - arrowHeadWidth - 3)
				segmentLength = arrowHeadLength - arrowHeadWidth - 3;
			GdiPaintHalfTarget(graphics, darkPen, lightPen, x, y, segmentLength, arrowHeadWidth, 1);
			GdiPaintHalfTarget(graphics, darkPen, lightPen, x, y, segmentLength, arrowHeadWidth, -1);
			
			lightPen.Dispose();
			darkPen.Dispose();
		}
		/// <summary>
		/// Adds nothing when the target point lies inside the active field, the same rule
		/// GdiPaintTarget applies for GDI views.
		/// </summary>
		private void AddTargetAdornment(TextDocument document) {
			if(document == null)
				return;
			SourcePoint targetPoint = GetTarget(document);
			if(targetPoint.IsEmpty)
				return;
			if(document.LastActiveField.Contains(targetPoint))
				return;
			AddTargetAdornment(document, targetPoint);
		}
		/// <summary>
		/// Returns null for GDI views, which get the marker from GdiPaintTarget instead, and when
		/// there is no active view.
		/// </summary>
		TextDocumentAdornment GetFieldTargetAdornment(SourcePoint targetPoint) {
			TextView activeView = TextView.Active;
			if(activeView == null || activeView is IGdiTextView)
				return null;
			if(targetPoint.IsEmpty)
				return null;
			return new DocumentFieldTargetAdornment("Fields", targetPoint, ColorInfo);
		}

		/// <summary>
		/// The single target adornment currently added; while it is set, AddTargetAdornmentIfNeeded
		/// adds no second one.
		/// </summary>
		TextDocumentAdornment _FieldTargetAdornment;

		/// <summary>
		/// The adornment is stored before it is handed to the host, so RemoveTargetAdornment can
		/// later find it.
		/// </summary>
		void AddTargetAdornment(TextDocument document, SourcePoint targetPoint) {
			if(document == null || targetPoint.IsEmpty)
				return;
			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if(host == null)
				return;
			TextDocumentAdornment adornment = GetFieldTargetAdornment(targetPoint);		
			if(adornment == null)
				return;
			_FieldTargetAdornment = adornment;
			host.AddAdornment(adornment);
		}
		/// <summary>
		/// Removes the field from the active document, not from a document the field names. It
		/// returns whatever FindFieldAfter gives for the removed field's start, and null for a null
		/// field or a document without fields.
		/// </summary>
		private TextField RemoveField(TextField field) {
			if(field == null)
				return null;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(HasNoFields(textDocument))
				return null;
			SourcePoint sourcePoint = field.Start;
			textDocument.TextFields.Remove(field);
			return textDocument.TextFields.FindFieldAfter(sourcePoint.Line, sourcePoint.Offset);
		}
		/// <summary>
		/// Only the top-left corner is converted to client coordinates; the size is kept as it is.
		/// </summary>
		private RECT ScreenToClient(TextView textView, RECT rect) {
			System.Drawing.Point topLeft = new System.Drawing.Point(rect.TopLeft.X, rect.TopLeft.Y);
			System.Drawing.Point clientTopLeft = textView.ToClientPoint(topLeft);

			return new RECT(new POINT(clientTopLeft.X, clientTopLeft.Y), rect.Size);
		}
		/// <summary>
		/// Places the tip above the field's start by its own height. Each obstacle in turn (the
		/// reserved rectangle, and in GDI views the completion list and every visible tip window)
		/// that overlaps pushes it just above that obstacle. Example: field y 200, hint height 40
		/// gives y 160; a reserved rectangle with top 150 that overlaps moves it to 110.
		/// </summary>
		private Point GetTipLocationAboveField(TextView view, TextField field, Size hintSize, Rectangle reserved) {
			Point newPoint = view.GetPoint(field.Start);
			newPoint.Y -= hintSize.Height;
			Rectangle newHintRect = new Rectangle(newPoint, hintSize);

			if (!reserved.IsEmpty)
			{
				if (newHintRect.IntersectsWith(reserved))
				{
					newPoint.Y = reserved.Top;
					newPoint.Y -= hintSize.Height;
					newHintRect = new Rectangle(newPoint, hintSize);
				}
			}

			if (view is IGdiTextView) {
				if (CodeRush.Windows.IsIntellisenseActive) {
					HWND handle = CodeRush.Windows.CompletorPaneHandle;
					RECT rect = ScreenToClient(view, handle.WindowRect);
					if (newHintRect.IntersectsWith(rect)) {
						newPoint.Y = rect.Top;
						newPoint.Y -= hintSize.Height;
						newHintRect = new Rectangle(newPoint, hintSize);
					}
				}
				if (CodeRush.Windows.IsTipWindowActive) {
					HWND[] visibleTipWindows = CodeRush.Windows.VisibleTipWindows;
					foreach (HWND handle in visibleTipWindows) {
						RECT rect = ScreenToClient(view, handle.WindowRect);
						if (newHintRect.IntersectsWith(rect)) {
							newPoint.Y = rect.Top;
							newPoint.Y -= hintSize.Height;
							newHintRect = new Rectangle(newPoint, hintSize);
						}
					}
				}
			}
			return newPoint;
		}
		/// <summary>
		/// A single-line field measures from its start, a multi-line field from column 1 of its
		/// last line; the 3-pixel gap keeps the tip off the text. Each overlapping obstacle pushes
		/// the tip to that obstacle's bottom.
		/// </summary>
		private Point GetTipLocationBelowField(TextView view, TextField field, Size hintSize, Rectangle reserved) {
			Point newPoint;
			if (field.Range.LineCount == 1)
				newPoint = view.GetPoint(field.Start);
			else
				newPoint = view.GetPoint(field.End.Line, 1);
			newPoint.Y += view.LineHeight + 3;
			Rectangle newHintRect = new Rectangle(newPoint, hintSize);
			
			if (!reserved.IsEmpty)
			{
				if (newHintRect.IntersectsWith(reserved))
				{
					newPoint.Y = reserved.Bottom;
					newHintRect = new Rectangle(newPoint, hintSize);
				}
			}

			if (view is IGdiTextView) {
				if (CodeRush.Windows.IsIntellisenseActive) {
					HWND handle = CodeRush.Windows.CompletorPaneHandle;
					RECT rect = ScreenToClient(view, handle.WindowRect);
					if (newHintRect.IntersectsWith(rect)) {
						newPoint.Y = rect.Bottom;
						newHintRect = new Rectangle(newPoint, hintSize);
					}
				}
				if (CodeRush.Windows.IsTipWindowActive) {
					HWND[] visibleTipWindows = CodeRush.Windows.VisibleTipWindows;
					foreach (HWND handle in visibleTipWindows) {
						RECT rect = ScreenToClient(view, handle.WindowRect);
						if (newHintRect.IntersectsWith(rect)) {
							newPoint.Y = rect.Bottom;
							newHintRect = new Rectangle(newPoint, hintSize);
						}
					}
				}
			}
			return newPoint;
		}
		/// <summary>
		/// Picks whichever position lies closer to the field's vertical middle; below wins ties.
		/// Example: line height 16, field point y 100, middle 108; above at 60 is 48 away, below at
		/// 119 is 11 away, so below is chosen.
		/// </summary>
		private Point GetBestTipLocation(TextView view, TextField field, Size hintSize, Rectangle reserved) {
			Point aboveLocation = GetTipLocationAboveField(view, field, hintSize, reserved);
			Point belowLocation = GetTipLocationBelowField(view, field, hintSize, reserved);
			Point fieldStart;
			if (field.Range.LineCount == 1)
				fieldStart = view.GetPoint(field.Start);
			else
				fieldStart = view.GetPoint(field.End.Line, 1);
			fieldStart.Offset(0, view.LineHeight / 2);
			int diff1 = fieldStart.Y - aboveLocation.Y;
			if (belowLocation.Y - fieldStart.Y <= diff1)
				return belowLocation;
			return aboveLocation;
		}

		/// <summary>
		/// A count of 1 shows the last-field hint, whose accept row points to the target; a hint
		/// already visible is not shown again.
		/// </summary>
		private void ShowTextFieldShortcutHints(int fieldCount) {
			ShortcutsHint shortcuts;
			if(fieldCount == 1)
				shortcuts = lastActiveFieldShortcuts;
			else
				shortcuts = fieldShortcuts;
			if(!CodeRush.Hints.IsShortcutsHintVisible(shortcuts))
				shortcuts.Show();
		}

		/// <summary>
		/// Window that was active when the last tip was shown; TextViewActivationTimer_Tick
		/// compares it with the current window.
		/// </summary>
		EnvDTE.Window _ActiveDteWindow;
        /// <summary>
        /// Displays the description and the shortcuts hint for a <see cref="TextField"/>.
        /// </summary>
        /// <param name="textField">The <see cref="TextField"/> with info to display.</param>
        /// <param name="fieldCount">The number of fields for the current document. <c>1</c> indicates the last field before a <see cref="TextFieldTarget"/>.</param>
 		private void ShowTipForField(TextField textField, int fieldCount)
		{
			_ActiveDteWindow = CodeRush.Windows.Active;
			ShowTextFieldShortcutHints(fieldCount);
			string helpText = "";
			bool hasDescription = textField.Description != null && textField.Description != "";
			// For the first nine calls the tip ends with the accept-key reminder. Key names are
			// joined left to right, so keys A, B and C give "A or B or C". A newline is added
			// first only when a description exists.
			if (_NumTimesAcceptKeysMessageShown < INT_MaxAcceptKeysMessageCount)
			{
				_NumTimesAcceptKeysMessageShown++;
				string[] keyNames = CodeRush.Key.ActionToKeyNames("FieldAccept");
				if (keyNames != null && keyNames.Length > 0)
				{
					string keyText = keyNames[0];
					if (keyNames.Length > 1)
					{
						for (int i = 1; i < keyNames.Length; i++)
						{
							keyText = String.Format(STR_KeysOrKey, keyText, keyNames[i]);
						}
					}
					if (hasDescription)
						helpText = Environment.NewLine;
					helpText += String.Format(STR_PressKeyToAccept, keyText);
				}
			}
			else if (!hasDescription)
			{
				// Don't even (re)show a tooltip -- there's nothing to say.
				if (_FieldDescriptionWindow != null)
				{
					_FieldDescriptionWindow.Close();
					_FieldDescriptionWindow = null;
				}
				return;
			}
	
			// A previous window is closed and Invalidated is raised, so the space-reservation host
			// stops counting its old bounds.
			if (_FieldDescriptionWindow != null)
			{
				_FieldDescriptionWindow.Close();
				_FieldDescriptionWindow = null;
				Invalidate();
			}

			_FieldDescriptionWindow = new HintWindow();
			_FieldDescriptionWindow.Hint = textField.Description + helpText;

			TextView textView = CodeRush.TextViews.Active;
			IIntellisenseEngine engine = CodeRush.Windows.IntellisenseEngine;
			Point newLocation = GetBestTipLocation(textView, textField, 
				_FieldDescriptionWindow.Size, Rectangle.Empty);
			
			_FieldDescriptionWindow.PositionInTextView(textView, newLocation);
			// Without an IntelliSense engine the window is shown directly. Otherwise the plug-in
			// registers as a space-reservation agent, PositionAndDisplay shows the window later,
			// and its FormClosed raises Invalidated.
			if(engine == null)
				_FieldDescriptionWindow.Show();
			else
			{
				engine.RegisterSpaceRaservationAgent(textView, this);
				_FieldDescriptionWindow.FormClosed += new FormClosedEventHandler(ehFormClosed);
			}
		}
		/// <summary>
		/// Hides the base Invalidate; subscriber exceptions are logged instead of reaching the
		/// editor.
		/// </summary>
		private new void Invalidate()
		{
			try
			{
				if (this.Invalidated != null)
					this.Invalidated.Invoke(this, EventArgs.Empty);
			}
			catch (Exception error)
			{
				Log.SendException(error);
			}
		}
		/// <summary>
		/// True only when GetActiveHasParens returns an element and the caret lies inside its
		/// parentheses range.
		/// </summary>
		bool CanExecuteParameterInfoCommand()
		{
			IHasParens hasParens = GetActiveHasParens();
			if (hasParens != null)
			{
				return hasParens.ParensRange.Contains(CodeRush.Caret.SourcePoint);
			}
			return false;
		}
		/// <summary>
		/// Parameter info opens only while the caret sits inside the parentheses.
		/// </summary>
		private void ShowParameterToolTips()
		{
			if (!CanExecuteParameterInfoCommand())
				return;
			CodeRush.Command.Execute("Edit.ParameterInfo");
		}
		/// <summary>
		/// Collects the fields whose start or end lies in the range and whose text holds at least
		/// one line terminator. It returns null for a null document, an empty range or missing
		/// fields, and an empty array when no field qualifies.
		/// </summary>
		private TextField[] GetTerminatedFields(TextDocument document, SourceRange range) {
			if(document == null || range.IsEmpty)
				return null;
			TextFields fields = document.TextFields;
			if (fields == null) return null;
			ArrayList list = new ArrayList();
			for (int x = 0; x < fields.Count; x++) {
				TextField field = fields[x];
				if (range.Contains(field.Range.Start) || range.Contains(field.Range.End)) {
					string fieldText = document.GetText(field.Range);

					ArrayList lineTerminators = CodeRush.StrUtil.GetLineTerminators(fieldText);
					if (lineTerminators == null || lineTerminators.Count == 0)
						continue;

					list.Add(field);
				}
			}
			return (TextField[])list.ToArray(typeof(TextField));
		}
		/// <summary>
		/// Adds the adornment only in non-GDI views, when exactly one field is left and active, and
		/// when none is present yet; this matches the GDI paint path, which draws the marker at a
		/// count of 1.
		/// </summary>
		void AddTargetAdornmentIfNeeded(TextDocument document) {
			if(document == null || _FieldTargetAdornment != null)
				return;
			TextView view = CodeRush.TextViews.Active;			
			if(view == null || view is IGdiTextView)
				return;			
			TextFields fields = document.TextFields;
			if(fields == null || fields.Count != 1)
				return;
			if(document.LastActiveField == null)
				return;			
			AddTargetAdornment(document);
		}
		private void AcceptTextField(TextDocument document, TextField field) {
			AcceptTextField(document, field, true);
		}
		/// <summary>
		/// Raises the committed event before removing the field. If a next field exists it is
		/// activated, optionally with parameter info. Otherwise the last active field's border is
		/// repainted, ActivateTarget runs and the all-committed event is raised.
		/// </summary>
		private void AcceptTextField(TextDocument document, TextField field, bool showToolTip) {
			if(document == null || field == null)
				return;

			EventNexus.OnTextFieldCommitted(new TextFieldEventArgs(field));

			TextField nextField = RemoveField(field);
			if(nextField != null) {
				if(showToolTip)
					ShowParameterToolTips();
				nextField.Activate();
				EventNexus.OnTextFieldActivated(new TextFieldEventArgs(nextField));
				AddTargetAdornmentIfNeeded(document);
			}
			else {
				TextField lastField = document.LastActiveField;
				if(lastField != null) {
					lastField.GdiInvalidate(ReorderSelectorSign.GradientBorder);
				}
				ActivateTarget(document);				
				EventNexus.OnAllTextFieldsCommitted(EventArgs.Empty);
			}
		}
		private FieldColorInfo ColorInfo
		{
			get
			{
				if(_ColorInfo == null) {
					_ColorInfo = new FieldColorInfo();
					LoadSettings();
				}
				return _ColorInfo;
			}
		}
		internal static TextFieldEnginePlugIn Instance {
			get { return _Instance; }
		}


		#region Action Handlers
		/// <summary>
		/// Does nothing unless a field is active; it accepts LastActiveField, not the field under
		/// the caret.
		/// </summary>
		private void actFieldAccept_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(textDocument == null) return;
			if(!textDocument.FieldIsActive) return;
			TextField currentField = textDocument.LastActiveField;
			AcceptTextField(textDocument, currentField);
		}
		/// <summary>
		/// Unlike a single accept, this raises no per-field committed events, only the
		/// all-committed event once the target has run.
		/// </summary>
		private void actFieldAcceptAll_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(HasNoFields(textDocument)) return;
			ClearAllTextFields(textDocument);
			ActivateTarget(textDocument);
			EventNexus.OnAllTextFieldsCommitted(EventArgs.Empty);
		}
		/// <summary>
		/// With a single active field there is nowhere to move, so the key goes to
		/// linked-identifier navigation when that is active. The deactivated event is raised before
		/// either path.
		/// </summary>
		private void actFieldNext_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(HasNoFields(textDocument)) return;
			TextField currentField = textDocument.LastActiveField;
			EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(currentField));
			if(textDocument.TextFieldCount == 1 && currentField != null) {
				if(CodeRush.LinkedIdentifiers.Active)
					CodeRush.Command.Execute("Select Next Linked Identifier");
				return;
			}
			TextField newField = textDocument.TextFields.FindFieldAfter(CodeRush.Caret.SourcePoint);
			if(newField != null) {
				newField.Activate();
				EventNexus.OnTextFieldActivated(new TextFieldEventArgs(newField));
			}
		}
		/// <summary>
		/// Mirror of FieldNext, using FindFieldBefore and the previous linked identifier.
		/// </summary>
		private void actFieldPrevious_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(HasNoFields(textDocument)) return;
			TextField currentField = textDocument.LastActiveField;
			EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(currentField));
			if(textDocument.TextFieldCount == 1 && currentField != null) {
				if(CodeRush.LinkedIdentifiers.Active)
					CodeRush.Command.Execute("Select Previous Linked Identifier");
				return;
			}
			TextField newField = textDocument.TextFields.FindFieldBefore(CodeRush.Caret.SourcePoint);
			if(newField != null) {
				newField.Activate();
				EventNexus.OnTextFieldActivated(new TextFieldEventArgs(newField));
			}
		}
		/// <summary>
		/// Removes the active field without moving the caret, clears it as active and checks
		/// activation with immediate hiding. When no field is left, the Target and its adornment go
		/// too, while FinalTextFieldTarget is kept.
		/// </summary>
		private void actFieldBreak_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(textDocument == null) return;
			if(!textDocument.FieldIsActive) return;
			TextField targetField = textDocument.LastActiveField;
			EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(targetField));
			RemoveField(targetField);
			textDocument.LastActiveField.GdiInvalidate(ReorderSelectorSign.GradientBorder);
			textDocument.LastActiveField = null;
			FieldActivationCheck(textDocument, HideTipTime.Now);
			TextFields fields = textDocument.TextFields;
			if(fields == null || fields.Count == 0) {
				RemoveTargetAdornment(textDocument);
				textDocument.TextFieldTarget = null;
			}
			textDocument.TextFields.UpdateFieldAdornments();
		}
		private void actFieldBreakAllBefore_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(HasNoFields(textDocument))
				return;
			int line = actFieldBreakAllBefore.Parameters.GetInt("Line");
			int offset = actFieldBreakAllBefore.Parameters.GetInt("Offset");
			if(line < 1 || offset < 1)
				return;
			SourcePoint breakPoint = new SourcePoint(line, offset);
			TextFields fields = textDocument.TextFields;
			for(int i = fields.Count - 1; i >= 0; i--) {
				TextField field = fields[i];
				if(field.Start < breakPoint) {
					fields.Remove(field);
					if(field == textDocument.LastActiveField)
						textDocument.LastActiveField = null;
				}
			}
			if(fields.Count == 0) {
				RemoveTargetAdornment(textDocument);
				textDocument.TextFieldTarget = null;
			}
		}
		private void ctxFieldActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if(textDocument != null)
				ea.Satisfied = textDocument.FieldIsActive;
			else
				ea.Satisfied = false;
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// The single-character flag is cleared on every idle; the postponed check runs only after
		/// a multi-character or line deletion.
		/// </summary>
		private void TextFieldEnginePlugIn_EditorIdle(EditorIdleEventArgs ea) {
			_DeletedOneSymbol = false;
			if(!_JustPerformedADeleteOperation) return;
				_JustPerformedADeleteOperation = false;
				TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
				if(textDocument == null || HasNoFields(textDocument))
					return;
				FieldActivationCheck(textDocument);			
		}
		/// <summary>
		/// Stores the old caret position for the HideTipTime.Now path of FieldActivationCheck
		/// before checking the new position.
		/// </summary>
		private void TextFieldEnginePlugIn_CaretMoved(CaretMovedEventArgs ea) {
			if (ea == null)
				return;
			if (ea.NewPosition == null)
				return;
			SourcePoint caret = ea.NewPosition.SourcePoint;
			_CaretOldPosition = SourcePoint.Empty;
			if(ea.OldPosition != null)
				_CaretOldPosition = ea.OldPosition.SourcePoint;
			if (!_DeletedOneSymbol)
				FieldActivationCheck(ea.NewPosition.TextDocument, caret);
		}
		/// <summary>
		/// Fields are painted first, then the target marker, which appears only when exactly one
		/// field is left and it is active.
		/// </summary>
		private void TextFieldEnginePlugIn_EditorPaintBackground(EditorPaintEventArgs ea) {
			TextDocument textDocument = ea.TextDocument;
			if(HasNoFields(textDocument)) return;
			TextFields fields = textDocument.TextFields;
			for(int i = 0; i < fields.Count; i++) {
				GdiPaintField(ea, fields[i]);
			}
			if(fields.Count == 1 && textDocument.LastActiveField != null) {
				GdiPaintTarget(ea);
			}
		}

		private void TextFieldEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(OptTextFields))) {
				LoadSettings();
			}
		}
		/// <summary>
		/// Line and multi-character deletions made outside a template expansion set the delete
		/// flags and drop the fields they enclose. The field at the change point is then found by
		/// recent ranges. A deletion change that also inserts several lines removes that field.
		/// Otherwise the field is repainted and its changed event is raised.
		/// </summary>
		private void TextFieldEnginePlugIn_TextChanged(TextChangedEventArgs ea) {
			if(ea.ChangeType == TextChangeType.LineDeletion || ea.ChangeType == TextChangeType.MultipleCharacterDeletion) {
              if (!CodeRush.TextExpansions.IsExpanding)
              {
                  SourceRange deletion = ea.Deletion.LogicalRange; //ea.Deletion.LogicalRange, because multiline deletion range is [1,1]-[2,1] containing \r\n in range.
                  // Example: deleting (4,3)-(4,4) spans one line and one offset, so the flag
                  // becomes true.
                  _DeletedOneSymbol = ((deletion.Height == 1) && ((deletion.End.Offset - deletion.Start.Offset) == 1));
                  _JustPerformedADeleteOperation = true;
                  DeleteFieldsInRange(ea.TextDocument, deletion);
              }
			}
			SourcePoint sp = ea.Insertion.Start;
			// For a line deletion the field is looked up at the deletion start, since that is
			// where the lines were joined.
			if(ea.ChangeType == TextChangeType.LineDeletion)
				sp = ea.Deletion.Start;
			TextField field = GetFieldAtPoint(sp, true);
			if(field == null)
				return;
			if(ea.ChangeType == TextChangeType.CharacterDeletion || ea.ChangeType == TextChangeType.MultipleCharacterDeletion) {
				if(ea.Insertion.LineCount > 1) {
					RemoveField(field);
					return;
				}
			}
			if(ea.ChangeType == TextChangeType.CharacterDeletion)
				field.GdiInvalidate(ReorderSelectorSign.GradientBorder);
			else
				field.GdiInvalidateRecentRange(ReorderSelectorSign.GradientBorder);
			EventNexus.OnTextFieldChanged(new TextFieldEventArgs(field));
		}

		private void TextFieldEnginePlugIn_TextViewActivated(TextViewEventArgs ea) {
			if(ea.TextView.TextDocument != null) {
				TextViewActivationTimer.Stop();
				TextViewActivationTimer.Enabled = true;
				TextViewActivationTimer.Start();
			}
		}
		/// <summary>
		/// Tips are hidden when the view loses focus, except for the shortcuts hint while it holds
		/// focus itself. The target adornment is also removed from the view's document.
		/// </summary>
		private void TextFieldEnginePlugIn_TextViewDeactivated(TextViewEventArgs ea) {
			HideDescriptionWindow();
			if(!CodeRush.Initialized)
				return;
			if(!CodeRush.Hints.ShortcutsHintIsFocused)
				HideShortcutsHint();
			if(ea.TextView != null) {
				TextDocument textDocument = ea.TextView.TextDocument;
				if(textDocument != null) {
					RemoveTargetAdornment(textDocument);
				}
			}
		}
		private void TextFieldEnginePlugIn_BeforeClosingSolution() {
			if(!CodeRush.Initialized)
				return;
			if(!CodeRush.Hints.ShortcutsHintIsFocused)
				HideShortcutsHint();
		}
		/// <summary>
		/// Looks up the field under the caret directly, without the IDE-active check that
		/// GetFieldAtPoint applies.
		/// </summary>
		TextField GetActiveField() {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			TextView textView = CodeRush.TextViews.Active;
			if(textDocument == null || textView == null || HasNoFields(textDocument))
				return null;
			return textDocument.TextFields.GetFieldAt(textView.Caret.SourcePoint);
		}
		/// <summary>
		/// Before an IDE rename, the field under the caret is removed. Pressing Enter inside a
		/// field with IntelliSense open and no linked identifiers never inserts a line break. With
		/// no completion selected, IntelliSense closes without committing; on newer IDE versions it
		/// commits; otherwise InsertTab runs. CancelDefault then suppresses the break.
		/// </summary>
		private void TextFieldEnginePlugIn_CommandExecuting(CommandExecutingEventArgs ea) {
			string commandName = ea.CommandName;
			if (String.IsNullOrEmpty(commandName))
				return;

			if (commandName == CMD_RenameVS) {
				RemoveField(GetActiveField());
				return;
			}
			if (commandName != CMD_EditBreakLine)
				return;

			if (CodeRush.Windows == null)
			{
				Log.SendMsg("CodeRush.Windows is null");
				return;
			}
			if (CodeRush.LinkedIdentifiers == null)
			{
				Log.SendMsg("CodeRush.LinkedIdentifiers is null");
				return;
			}
			if (CodeRush.Command == null)
			{
				Log.SendMsg("CodeRush.Command is null");
				return;
			}

			if (CodeRush.Windows.IsIntellisenseActive &&
				GetActiveField() != null &&
				!CodeRush.LinkedIdentifiers.Active) {
				IIntellisenseEngine engine = CodeRush.Windows.IntellisenseEngine;
				if(engine != null && !engine.HasSelectedCompletionSet(TextView.Active))
					CodeRush.Windows.CloseIntellisense(false);
				else
				if(CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.Whidbey))
					CodeRush.Windows.CloseIntellisense(true);
				else
					CodeRush.Command.Execute(CMD_EditInsertTab);
				ea.CancelDefault = true;
			}
		}
		/// <summary>
		/// The description window is moved whenever the completion list opens or closes, so it is
		/// placed clear of the list.
		/// </summary>
		private void TextFieldEnginePlugIn_IntellisenseActivated() {
			PositionHint();
		}
		private void TextFieldEnginePlugIn_IntellisenseDeactivated() {
			PositionHint();
		}
		private void EventNexus_TextBufferChanging(DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventArgs ea) {
		}
		#endregion


		#region Shortcut Timer
		/// <summary>
		/// Fires once per start. Exceptions are logged because the timer tick has no caller that
		/// could handle them.
		/// </summary>
		private void tmrHideShortcutsHint_Tick(object sender, EventArgs e) {
			try {
				tmrHideShortcutsHint.Enabled = false;
				if (CodeRush.Documents == null)
					return;
				TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
				if (textDocument == null)
					return;
				this.FieldActivationCheck(textDocument, HideTipTime.Now);
			}
			catch (Exception error) {
				Log.SendException(error);
			}
		}
		#endregion
		#region TextCommand Event Handlers

		/// <summary>
		/// Starting an expansion that contains Field clears the active document's existing fields,
		/// so only the new template's fields remain.
		/// </summary>
		private void txtCmdField_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			DevExpress.CodeRush.Core.CodeRush.TextExpansions.ClearTextFieldsInActiveDocument();
		}
		/// <summary>
		/// Shared by Field and FieldStart: once the expansion is in place, endpoints and targets
		/// become pushable, and parameter info is offered if the caret landed in a field.
		/// </summary>
		private void txtCmdField_AfterExpand(AfterTextExpansionEventArgs ea) {
			this.FixUpTextFields(ea.TextDocument);
			if (GetFieldAtCaret() != null)
				ShowParameterToolTips();
		}
		/// <summary>
		/// Inserts Text at the expansion's insertion point and wraps it in a new field.
		/// </summary>
		private void txtCmdField_Execute(ExecuteTextCommandEventArgs ea) {
			string description = this.txtCmdField.Parameters.GetString("Description");
			bool clearField = this.txtCmdField.Parameters.GetBool("ClearOnFirstActivation");
			string text = this.txtCmdField.Parameters.GetString("Text");
			AddNewTextField(ea.TextDocument, ea.InsertionPoint, text, clearField, description);
		}
		private void txtCmdFieldStart_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			ClearStartPoint();
			DevExpress.CodeRush.Core.CodeRush.TextExpansions.ClearTextFieldsInActiveDocument();
		}
		/// <summary>
		/// Only records state; FieldEnd builds the field from the stored clone of the insertion
		/// point.
		/// </summary>
		private void txtCmdFieldStart_Execute(ExecuteTextCommandEventArgs ea) {
			_StartDescription = txtCmdFieldStart.Parameters.GetString("Description");
			_ClearField = txtCmdFieldStart.Parameters.GetBool("ClearOnFirstActivation");
			_IntellisenseProviderName = txtCmdFieldStart.Parameters.GetString("IntellisenseProviderName");
			_StartPoint = ea.InsertionPoint.Clone();
		}
		/// <summary>
		/// A FieldEnd with no preceding FieldStart logs an error and creates nothing. Equal start
		/// and end make both points anchorable, as for an empty Field. The pending state is cleared
		/// afterwards, so each FieldStart pairs with one FieldEnd.
		/// </summary>
		private void txtFieldEnd_Execute(ExecuteTextCommandEventArgs ea) {
			if (_StartPoint == null) {
				LogBase<DevExpress.CodeRush.Diagnostics.Templates.Log>.SendError("The FieldEnd TextCommand must be preceeded by a FieldStart TextCommand.");
				return;
			}
			EditPoint endPoint = ea.InsertionPoint.Clone();
			if (_StartPoint.ToSourcePoint() == endPoint.ToSourcePoint()) {
				_StartPoint.IsAnchorable = true;
				endPoint.IsAnchorable = true;
			}
			AddNewTextField(ea.TextDocument, _StartPoint, endPoint, _StartDescription, _ClearField, _IntellisenseProviderName);
			ClearStartPoint();
		}
		#endregion
		#region PlugIn Event Handlers

		/// <summary>
		/// Also serves as a point where the postponed post-deletion activation check can run before
		/// the fields are validated.
		/// </summary>
		private void TextFieldEnginePlugIn_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea) {
			TextDocument textDocument = ea.TextDocument;
			if(HasNoFields(textDocument))
				return;
			if (_JustPerformedADeleteOperation) {
				_JustPerformedADeleteOperation = false;
				FieldActivationCheck(ea.TextDocument);	
			}
			TextFields fields = textDocument.TextFields;
			for(int i = 0; i < fields.Count; i++) {
				ValidateField(ea, fields[i]);
			}
		}
		/// <summary>
		/// Leaving the IDE hides every tip at once and rechecks the active document without the
		/// delay.
		/// </summary>
		private void TextFieldEnginePlugIn_VisualStudioDeactivated() {
			HideAllTipsNow();
			FieldActivationCheck(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument, HideTipTime.Now);
		}
		void EventNexus_ModalDialogActivated(EventArgs ea) {
			HideAllTipsNow();
			FieldActivationCheck(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument, HideTipTime.Now);
		}
		/// <summary>
		/// Only the description window is hidden, because its screen position no longer matches the
		/// scrolled text; the shortcuts hint stays.
		/// </summary>
		private void TextFieldEnginePlugIn_EditorScrolled(EditorScrolledEventArgs ea) {
			HideDescriptionWindow();
		}

		/// <summary>
		/// Start and end share one cloned, anchorable point, so the target is a zero-width
		/// position.
		/// </summary>
		private TextFieldTarget GetNewTarget(ExecuteTextCommandEventArgs ea, string templateToExecute) {			
			EditPoint targetPoint = ea.InsertionPoint.Clone();
			targetPoint.IsAnchorable = true;
			return new TextFieldTarget(targetPoint, targetPoint, templateToExecute);
		}
		/// <summary>
		/// The undo unit is pushed before the assignment, so undo can take the target away again;
		/// any previous Target is replaced.
		/// </summary>
		private void txtCmdTarget_Execute(ExecuteTextCommandEventArgs ea) {
			string templateToExecute = txtCmdTarget.Parameters.GetString("Template");
			TextFieldTarget target = GetNewTarget(ea, templateToExecute);
			CodeRush.UndoStack.Add(new DX_TextFieldEngine.Undo.TextFieldTargetCreateUnit(ea.TextDocument, target));
			ea.TextDocument.TextFieldTarget = target;
		}
		private void txtCmdFinalTarget_Execute(ExecuteTextCommandEventArgs ea) {
			string templateToExecute = txtCmdFinalTarget.Parameters.GetString("Template");
			TextFieldTarget target = GetNewTarget(ea, templateToExecute);
			CodeRush.UndoStack.Add(new DX_TextFieldEngine.Undo.FinalTextFieldTargetCreateUnit(ea.TextDocument, target));
			ea.TextDocument.FinalTextFieldTarget = target;
		}
		/// <summary>
		/// Satisfied only when a field is active and at least two fields exist.
		/// </summary>
		private void ctxCanActivateNextField_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			TextDocument activeTextDocument = CodeRush.Documents.ActiveTextDocument;
			if(activeTextDocument != null)
				ea.Satisfied = activeTextDocument.FieldIsActive && activeTextDocument.TextFieldCount > 1;
		}
		/// <summary>
		/// Ignores empty fields. It raises the deactivated event, stops the end from being pushed,
		/// and moves the caret to the field's end before rechecking activation.
		/// </summary>
		private void actFieldEscape_Execute(ExecuteEventArgs ea) {
			TextField currentField = this.GetFieldAtCaret();
			if(currentField == null)
				return;
			if(currentField.Range.IsPoint)
				return;
			EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(currentField));
			currentField.EndIsPushable = false; // Prevents pushing on possible edits
			CodeRush.Caret.MoveTo(currentField.End);
			FieldActivationCheck(CodeRush.Documents.ActiveTextDocument);
		}
		#endregion

		#region Field Description Window
		HintWindow _FieldDescriptionWindow;
		/// <summary>
		/// Moves the window only in GDI views and only while a field is under the caret; ResetTimer
		/// is called before the window is repositioned.
		/// </summary>
		private void PositionHint() {
			if(_FieldDescriptionWindow == null)
				return;
			TextView textView = CodeRush.TextViews.Active;
			if(textView == null)
				return;
			if(!(textView is IGdiTextView))
				return;
			TextField field = GetFieldAtCaret();
			if(field == null)
				return;
			Point point = GetBestTipLocation(textView, field, _FieldDescriptionWindow.Size, Rectangle.Empty);
			_FieldDescriptionWindow.ResetTimer();
			_FieldDescriptionWindow.PositionInTextView(textView, point);
		}

		#endregion
		void TextFieldEnginePlugIn_TipWindowActivated() {
			PositionHint();
		}

		void TextFieldEnginePlugIn_TipWindowDeactivated() {
			PositionHint();
		}

		private void txtCmdClearFields_Execute(ExecuteTextCommandEventArgs ea) {
			ClearAllTextFields(ea.TextDocument);
		}
		/// <summary>
		/// Part of the space-reservation contract; raised through Invalidate when the description
		/// window closes or is replaced.
		/// </summary>
		public event EventHandler Invalidated;
		/// <summary>
		/// Both HasFocus and IsMouseOver report false.
		/// </summary>
		public bool HasFocus {
			get {
				return false;
			}
		}
		public bool IsMouseOver {
			get {
				return false;
			}
		}
		/// <summary>
		/// These overloads chain to the insertion-point version with a null point (meaning the
		/// caret), no clearing and an empty description.
		/// </summary>
		private TextField AddNewTextField(TextDocument textDocument) {
			return AddNewTextField(textDocument, string.Empty);
		}
		private TextField AddNewTextField(TextDocument textDocument, string text) {
			return AddNewTextField(textDocument, text, string.Empty);
		}
		private TextField AddNewTextField(TextDocument textDocument, string text, string description) {
			return AddNewTextField(textDocument, null, text, false, description);
		}
		/// <summary>
		/// Public entry that turns source points into new edit points. Its description goes through
		/// the same marker parsing as template fields.
		/// </summary>
		public TextField CreateNewTextField(TextDocument textDocument, SourcePoint start, SourcePoint end, bool clearField, string description) {
			EditPoint newStart = CodeRush.EditPoints.New(textDocument, start, "FieldStart");
			EditPoint newEnd = CodeRush.EditPoints.New(textDocument, end, "FieldEnd");
			// As in the template path, only a field whose start and end points are equal gets
			// anchorable points here.
			if (start == end) {
				newStart.IsAnchorable = true;
				newEnd.IsAnchorable = true;
			}

			TextField textField = AddNewTextField(textDocument, newStart, newEnd, description, clearField);
			return textField;
		}
		/// <summary>
		/// A null insertion point means the caret. The text is inserted and the field spans from
		/// the old position to where the insertion point moved. Example: inserting "name" at (3,5)
		/// gives a field at (3,5)-(3,9).
		/// </summary>
		private TextField AddNewTextField(TextDocument textDocument, EditPoint insertionPoint, string text, bool clearField, string description) {
			if(insertionPoint == null)
				insertionPoint = CodeRush.EditPoints.New(textDocument, CodeRush.Caret.SourcePoint);
			SourcePoint startPoint = insertionPoint.ToSourcePoint();
			if(!CodeRush.StrUtil.IsNullOrEmpty(text))
				insertionPoint.Insert(text);
			EditPoint start = CodeRush.EditPoints.New(textDocument, startPoint, "FieldStart");
			EditPoint end = CodeRush.EditPoints.New(textDocument, insertionPoint.ToSourcePoint(), "FieldEnd");
			if(CodeRush.StrUtil.IsNullOrEmpty(text)) {
				start.IsAnchorable = true;	// Move this point only if something's typed at the end point.
				end.IsAnchorable = true;	// Still want to move this point if something's typed at the start point though.
			}
			return AddNewTextField(textDocument, start, end, description, clearField);
		}
		private TextField AddNewTextField(TextDocument document, EditPoint start, EditPoint end, string description) {
			return AddNewTextField(document, start, end, description, false);
		}
		private TextField AddNewTextField(TextDocument document, EditPoint start, EditPoint end, string description, bool clearField) {
			return AddNewTextField(document, start, end, description, clearField, null);
		}
		/// <summary>
		/// The $PAREN$, $BRACKET$, $CURLYBRACKET$ and $QUOTE$ markers choose the field type and
		/// leave the help text empty, so no description appears for them. Any other description
		/// becomes the help text. The undo unit is pushed before the field is added.
		/// </summary>
		private TextField AddNewTextField(TextDocument document, EditPoint start, EditPoint end, string description, bool clearField, string intellisenseProviderName)
		{
			if (document == null)
				return null;
			string helpText = string.Empty;
			TextFieldType parameterType = TextFieldType.Regular;
			if (description == "$PAREN$") {
				parameterType = TextFieldType.Parentheses;
			}
			else if (description == "$BRACKET$" || description == "$CURLYBRACKET$") {
				parameterType = TextFieldType.Brackets;
			}
			else if (description == "$QUOTE$") {
				parameterType = TextFieldType.Quotation;
			}
			else {
				helpText = description;
			}
			TextField textField = new TextField(start, end, helpText, parameterType, clearField, intellisenseProviderName);
			CodeRush.UndoStack.Add(new DX_TextFieldEngine.Undo.TextFieldCreateUnit(document, textField));
			document.TextFields.Add(textField);
			return textField;
		}
		/// <summary>
		/// Makes field endpoints and both targets pushable; the AfterExpand handlers and
		/// RedoExecuted call this.
		/// </summary>
		private void FixUpTextFields(TextDocument document) {
			if(document == null)
				return;
			document.TextFields.MakeEndPointsPushable();
			if(document.TextFieldTarget != null)
				document.TextFieldTarget.MakePushable();
			if(document.FinalTextFieldTarget != null)
				document.FinalTextFieldTarget.MakePushable();
		}

		#region Passthrough from <see cref="DevExpress.CodeRush.PlugInCore.Undo.UndoEngine.ChangeUndoState">UndoEngine.ChangeUndoState()</see>
		/// <summary>
		/// Returns the previous state, so a caller can put it back.
		/// </summary>
		internal static UndoState ChangeUndoState(UndoState newUndoState) {
			UndoState oldState = g_UndoState;
			g_UndoState = newUndoState;
			return oldState;
		}
		#endregion
		#region CodeRush.PlugIns.UndoExecuted
		/// <summary>
		/// Acts only after undo units have set Redoing; it makes endpoints pushable again and
		/// resets the state.
		/// </summary>
		private void TextFieldEnginePlugIn_RedoExecuted(RedoExecutedEventArgs ea) {
			if (g_UndoState != UndoState.Redoing)
				return;
			FixUpTextFields(CodeRush.Documents.ActiveTextDocument);
			ChangeUndoState(UndoState.None);
		}
		/// <summary>
		/// Acts only after undo units have set Undoing; it hides tips and resets the state.
		/// </summary>
		private void TextFieldEnginePlugIn_UndoExecuted(UndoExecutedEventArgs ea) {
			if (g_UndoState != UndoState.Undoing)
				return;
			HideAllTipsNow();
			ChangeUndoState(UndoState.None);
		}
		#endregion
		#region EventNexus.AfterTextExpansion event handlers
		/// <summary>
		/// Restores the view position that GetPosition returns, then rechecks activation at the
		/// caret.
		/// </summary>
		private void EventNexus_AfterTextExpansion(AfterTextExpansionEventArgs ea) {
			TextView textView = ea.TextView;
			if(textView != null)
				textView.GetPosition().Restore();
			FieldActivationCheck(CodeRush.Documents.ActiveTextDocument);
		}
		/// <summary>
		/// The previous FinalTarget is cleared before the expansion, so a stale one cannot outlive
		/// it.
		/// </summary>
		private void txtCmdFinalTarget_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			ea.TextDocument.FinalTextFieldTarget = null;
		}
		/// <summary>
		/// Removing before storing keeps only the latest position when the command appears more
		/// than once.
		/// </summary>
		private void txtFinalTargetStart_Execute(ExecuteTextCommandEventArgs ea) {
			ea.RemovePosition(STR_FinalTargetStart);
			ea.StorePosition(STR_FinalTargetStart);
		}
		private void txtFinalTargetEnd_Execute(ExecuteTextCommandEventArgs ea) {
			ea.RemovePosition(STR_FinalTargetEnd);
			ea.StorePosition(STR_FinalTargetEnd);
		}
		/// <summary>
		/// Both stored positions are required; the resulting FinalTarget runs from the start
		/// position to the end position and replaces any existing one.
		/// </summary>
		private void txtFinalTargetEnd_AfterExpand(AfterTextExpansionEventArgs ea) {
			EditPoint cursor = ea.GetPosition(STR_FinalTargetStart);
			if(cursor == null)
				return;
			EditPoint target = ea.GetPosition(STR_FinalTargetEnd);
			if(target == null)
				return;
			TextFieldTarget textFieldTarget = new TextFieldTarget(cursor, target);
			CodeRush.UndoStack.Add(new DX_TextFieldEngine.Undo.FinalTextFieldTargetCreateUnit(ea.TextDocument, textFieldTarget));
			ea.TextDocument.FinalTextFieldTarget = textFieldTarget;
		}
		private void txtFinalTargetEnd_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			ea.TextDocument.FinalTextFieldTarget = null;
		}
		/// <summary>
		/// After expansion the FinalTarget recomputes its start from its current points.
		/// </summary>
		private void txtCmdFinalTarget_AfterExpand(AfterTextExpansionEventArgs ea) {
			TextFieldTarget target = ea.TextDocument.FinalTextFieldTarget;
			if(target == null) return;
			target.RefreshStartPosition();
		}
		#endregion
        #region IDXSpaceReservationAgent

        private void ehFormClosed(object sender, FormClosedEventArgs e)
        {
            this.Invalidate();
        }
        /// <summary>
        /// Called by the space-reservation host. With no reserved rectangle, or none overlapping,
        /// the window is shown where it is and its bounds are returned. Otherwise it is moved
        /// around the reserved rectangle in client coordinates and its new bounds are returned.
        /// Null means the window is gone, there is no view, or no field is under the caret.
        /// </summary>
        public Rect? PositionAndDisplay(Rect reservedRect)
        {
            if (_FieldDescriptionWindow == null || _FieldDescriptionWindow.IsDisposed)
                return null;
            Rect myRect = Rect.ConvertFrom(_FieldDescriptionWindow.Bounds);

            if (reservedRect.IsEmpty)
            {
                if(!_FieldDescriptionWindow.Visible)
                _FieldDescriptionWindow.Show();
                return myRect;
            }
            if (!reservedRect.IntersectsWith(myRect))
            {
                if (!_FieldDescriptionWindow.Visible)
                    _FieldDescriptionWindow.Show();
                return myRect;
            }


            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return null;
            TextField textField = GetFieldAtCaret();
            if (textField == null)
                return null;
            Rectangle reserved = textView.ToClientRect(reservedRect.ConvertTo<Rectangle>());
            Point newLocation = GetBestTipLocation(textView, textField,
                _FieldDescriptionWindow.Size, reserved);

            _FieldDescriptionWindow.PositionInTextView(textView, newLocation);
            if (!_FieldDescriptionWindow.Visible)
                _FieldDescriptionWindow.Show();
            return Rect.ConvertFrom(_FieldDescriptionWindow.Bounds);
        }
        #endregion

        /// <summary>
        /// Returns null for GDI views, whose fields are painted in EditorPaintBackground instead of
        /// by adornments.
        /// </summary>
        public TextDocumentAdornment GetDocumentFieldAdornment(EditPoint start, EditPoint end, bool isActive)
        {
            TextView view = TextView.Active;
            if (view == null || view is IGdiTextView)
                return null;

            return new DocumentFieldAdornment("Fields", start, end, ColorInfo) { IsActive = isActive };

        }

        public void Hide()
        {
        }

        #region Color Settings
        /// <summary>
        /// Any change to the group reloads both colors into the color info.
        /// </summary>
        private void clgTextFields_Changed(object sender, DevExpress.CodeRush.Core.ColorSettingsChangedEventArgs e) {
            LoadSettings();
        }

        /// <summary>
        /// Default colors come from the stored text field options; the options' BackColor becomes
        /// the fill color's default.
        /// </summary>
        private void clgTextFields_CollectDefaults(object sender, DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs e) {
            TextFieldSettings settings = new TextFieldSettings();
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptTextFields))) {
                settings.Load(storage);
            }
            e.SetDefaultColor(this.clsBorderColor, settings.BorderColor);
            e.SetDefaultColor(this.clsFillColor, settings.BackColor);
        }

        /// <summary>
        /// Without the integrated options dialog no preview provider is set.
        /// </summary>
        private void clgTextFields_PreparePreviewProvider(object sender, DevExpress.CodeRush.Core.PrepareColorSettingPreviewProviderEventArgs e) {
            if (CodeRush.Options.IntegratedOptionsDialog == null)
                return;
            e.Provider = CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptTextFields)) as IColorSamplePreviewProvider;
        }

        DevExpress.CodeRush.Core.ColorSettingGroupProvider clgTextFields;
        DevExpress.CodeRush.Core.ColorSetting clsBorderColor;
        DevExpress.CodeRush.Core.ColorSetting clsFillColor;
        #endregion
        /// <summary>
        /// Makes the action unavailable while the Expression Visualizer context is satisfied;
        /// otherwise Available is left unchanged.
        /// </summary>
        private void actFieldEscape_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
            if (CodeRush.Context.Satisfied("System\\Expression Visualizer is Active") == ContextResult.Yes) {
                ea.Available = false;
                return;
            }
        }
    }
}
