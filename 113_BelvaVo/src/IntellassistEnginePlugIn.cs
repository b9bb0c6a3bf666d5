/*
 * Provides inline identifier completion inside the CodeRush editor host. When the user types
 * identifier characters, the activation timer fires, and the engine works out the match around the
 * caret. It then asks every registered Intellassist extension for suggestions and inserts the rest
 * of the current suggestion as selected text after the caret. Editor events such as typing, caret
 * moves, clicks, undo, commands, builds and IntelliSense either refresh that lookup or deactivate
 * it. Suspend and Resume keep a nesting count. A text command can supply a fixed list of alternate
 * suggestions that replaces extension lookups until deactivation, and the last choice accepted
 * from each list is remembered in options storage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Diagnostics.Intellassist;
using DevExpress.CodeRush.StructuralParser;
using CR = DevExpress.CodeRush.Core.CodeRush;
using System.Runtime.InteropServices;
using Timer = System.Windows.Forms.Timer;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.Diagnostics;

namespace BelvaVo {
  public class IntellassistEnginePlugIn : StandardPlugIn, IIntellassistEngine {

    #region Constants
    /// <summary>
    /// Storage section that holds the built-in activation lengths; each extension's overrides are
    /// kept in a section named after its ExtensionName.
    /// </summary>
    const string STR_Defaults = "Defaults";
    #endregion

    #region Fields

    #region Component Designer generated Fields
    private DevExpress.CodeRush.Core.Action actIntellassistNextUppercase;
    private DevExpress.CodeRush.Core.Action actTriggerIntellassist;
    /// <summary>
    /// One-shot delay between the last typed identifier character and activation; its interval
    /// comes from Settings.ActivateInterval.
    /// </summary>
    private Timer tmrActivate;
    /// <summary>
    /// Idle timeout that removes an unaccepted suggestion; StartDeactivateTimer sets its interval
    /// on each start.
    /// </summary>
    private Timer tmrDeactivate;
    /// <summary>
    /// Closes the hints 1500 ms after a deactivation that did not ask for them to be killed at
    /// once.
    /// </summary>
    private Timer tmrBigHint;
    private DevExpress.CodeRush.Core.Action actIntellassistCycleBack;
    private DevExpress.CodeRush.Core.Action actIntellassistCycleForward;
    private DevExpress.CodeRush.Core.Action actIntellassistAccept;
    private BigHint bhIntellassist;
    private DevExpress.CodeRush.Core.Action actIntellassistCancel;
    private DevExpress.CodeRush.Extensions.ContextProvider ctxIntellassistSuspended;
    private DevExpress.CodeRush.Core.TextCommand txtCmdIntellassist;
    private DevExpress.CodeRush.Core.ShortcutsHint shIntellassist;
    private System.ComponentModel.IContainer components;
    #endregion

    #region Fields
    /// <summary>
    /// True only between a successful Activate and the next Deactivate; code outside the class
    /// reads it through Active.
    /// </summary>
    private bool _Active;
    /// <summary>
    /// Nesting depth of Suspend calls; the engine counts as suspended while it is above zero.
    /// </summary>
    private int _SuspendCount;
    /// <summary>
    /// Set only while a text-command expansion activates the engine, so CannotBeActive ignores
    /// suspension for that one call.
    /// </summary>
    private bool _AfterTextExpanding;
    private BelvaVo.Visual.IntellassistCaseMismatch _Adornment;
    /// <summary>
    /// Context used by the last CollectSuggestions; ProcessRightText trims right-hand text at
    /// non-identifier characters only when this is InCode.
    /// </summary>
    private ActivationType _LastActivationType = ActivationType.InCode;
    private bool _HighlightCaseMismatches = true;
    /// <summary>
    /// Text of the suggestion shown by the last lookup; it drives the ignore counter and the
    /// case-mismatch painting.
    /// </summary>
    private string _LastSuggestion = string.Empty;
    /// <summary>
    /// Suggestion the user removed with Delete; DoAutoCompleteLookup will not insert it again until
    /// a different suggestion comes first.
    /// </summary>
    private string _LastDeletedSuggestion = string.Empty;
    /// <summary>
    /// Tail text last inserted as a selection; mixed case in it makes the accept-to-next-uppercase
    /// row visible in the shortcuts hint.
    /// </summary>
    private string _LastInsertedText;
    private DevExpress.CodeRush.Core.MessageHintBase _BigHint;
    #region indices
    /// <summary>
    /// Positions in shIntellassist.Shortcuts, matching the order the rows are added in
    /// InitializeComponent: forward, back, accept, next uppercase.
    /// </summary>
    const int INT_IntellassistCycleForwardIndex = 0;
    const int INT_IntellassistCycleBackIndex = 1;
    const int INT_IntellassistAcceptIndex = 2;
    const int INT_IntellassistNextUppercaseIndex = 3;
    #endregion
    #endregion

    #region IntellassistState
    private TextView _ActiveView;
    private TextDocument _ActiveTextDocument;
    private IntellassistMatch _Match;
    private IntellassistSuggestions _Suggestions;
    /// <summary>
    /// Non-null only while a text-command list is in use; it replaces extension lookups and keeps
    /// the deactivate timer from closing the suggestion.
    /// </summary>
    private IntellassistSuggestions _AlternateSuggestions;
    /// <summary>
    /// Selection saved before a text-command expansion moved the caret; while it is set, Deactivate
    /// leaves the inserted text in place.
    /// </summary>
    private DevExpress.CodeRush.Core.ISavedSelection _SelectionState;
    /// <summary>
    /// Comma-joined texts of the current alternate list, used as the key for the accepted-choice
    /// history.
    /// </summary>
    private string _AlternateSuggestionId;
    // UI
    private IntellassistUI _UI;
    // Suggestion Collecting/Accepting
    private int _IgnoreCount;
    /// <summary>
    /// Only the most recent accepted suggestion is kept; with SortRecentFirst it is moved to the
    /// top of later suggestion lists.
    /// </summary>
    private IntellassistSuggestion _LastAcceptedSuggestion;
    private IntellassistSettings _Settings;
    /// <summary>
    /// One argument object reused for every collection; CollectSuggestions clears it after reading
    /// the results.
    /// </summary>
    private GetIntellassistSuggestionsEventArgs _GetSuggestionArgs;
    #endregion

    #endregion

    /// <summary>
    /// Only builds the designer components; registration and event hookups wait for
    /// InitializePlugIn.
    /// </summary>
    public IntellassistEnginePlugIn() {
      InitializeComponent();
    }

    #region IIntellassist Members

    /// <summary>
    /// Settings are loaded before the host events are subscribed, so the timer intervals are valid
    /// before any handler can start a timer.
    /// </summary>
    public override void InitializePlugIn() {
      CodeRush.Interfaces.RegisterIntellassistEngine(this);
      LoadSettings();
      DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
      DevExpress.CodeRush.Core.EventNexus.SolutionBuildStarting += new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
      DevExpress.CodeRush.Core.EventNexus.SolutionBuildDone += new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
    }

    /// <summary>
    /// Setup settings come first because they also load Settings and set both timer intervals.
    /// </summary>
    void LoadSettings() {
      LoadSetupSettings();
      LoadActivationSettings();
    }

    /// <summary>
    /// Removal with new delegate instances works because delegates compare equal when their target
    /// and method match.
    /// </summary>
    public override void FinalizePlugIn() {
      DevExpress.CodeRush.Core.EventNexus.SolutionBuildStarting -= new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
      DevExpress.CodeRush.Core.EventNexus.SolutionBuildDone -= new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
      DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
      CodeRush.Interfaces.UnregisterIntellassistEngine();
    }
    #endregion
    #region Component Designer generated Methods
    /// <summary>
    /// Required method for DevExpress.CodeRush.Core.IIntellassist support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      		DevExpress.CodeRush.Core.Parameter param_AcceptKey;
      		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntellassistEnginePlugIn));
      		DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1;
      		DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2;
      		DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3;
      		DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4;
      		DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5;
      		this.tmrActivate = new System.Windows.Forms.Timer();
      		this.tmrDeactivate = new System.Windows.Forms.Timer();
      		this.actIntellassistNextUppercase = new DevExpress.CodeRush.Core.Action();
      		this.actIntellassistCycleBack = new DevExpress.CodeRush.Core.Action();
      		this.actTriggerIntellassist = new DevExpress.CodeRush.Core.Action();
      		this.actIntellassistCycleForward = new DevExpress.CodeRush.Core.Action();
      		this.actIntellassistAccept = new DevExpress.CodeRush.Core.Action();
      		this.bhIntellassist = new DevExpress.CodeRush.PlugInCore.BigHint();
      		this.tmrBigHint = new System.Windows.Forms.Timer();
      		this.actIntellassistCancel = new DevExpress.CodeRush.Core.Action();
      		this.ctxIntellassistSuspended = new DevExpress.CodeRush.Extensions.ContextProvider();
      		this.txtCmdIntellassist = new DevExpress.CodeRush.Core.TextCommand();
      		this.shIntellassist = new DevExpress.CodeRush.Core.ShortcutsHint();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistNextUppercase)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleBack)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.actTriggerIntellassist)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleForward)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistAccept)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.bhIntellassist)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistCancel)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.ctxIntellassistSuspended)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this.txtCmdIntellassist)).BeginInit();
      		((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      		// 
      		// tmrActivate
      		// 
      		this.tmrActivate.Tick += new System.EventHandler(this.tmrActivate_Tick);
      		// 
      		// tmrDeactivate
      		// 
      		this.tmrDeactivate.Tick += new System.EventHandler(this.tmrDeactivate_Tick);
      		// 
      		// actIntellassistNextUppercase
      		// 
      		this.actIntellassistNextUppercase.ActionName = "IntellassistNextUppercase";
      		this.actIntellassistNextUppercase.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Any;
      		this.actIntellassistNextUppercase.Description = "Accepts a portion of the suggestion provided by Intellassist, up to the next uppe" +
      			"rcase letter.";
      		this.actIntellassistNextUppercase.ImageBackColor = System.Drawing.Color.Empty;
      		this.actIntellassistNextUppercase.ToolbarItem.ButtonIsPressed = false;
      		this.actIntellassistNextUppercase.ToolbarItem.Image = null;
      		this.actIntellassistNextUppercase.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actIntellassistNextUppercase_Execute);
      		// 
      		// actIntellassistCycleBack
      		// 
      		this.actIntellassistCycleBack.ActionName = "IntellassistCycleBack";
      		this.actIntellassistCycleBack.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Any;
      		this.actIntellassistCycleBack.Description = "Cycles back to the previous Intellassist suggestion, and wraps around to the end" +
      			" if the first suggestion is already displayed.";
      		this.actIntellassistCycleBack.ImageBackColor = System.Drawing.Color.Empty;
      		this.actIntellassistCycleBack.ToolbarItem.ButtonIsPressed = false;
      		this.actIntellassistCycleBack.ToolbarItem.Image = null;
      		this.actIntellassistCycleBack.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actIntellassistCycleBack_Execute);
      		// 
      		// actTriggerIntellassist
      		// 
      		this.actTriggerIntellassist.ActionName = "Intellassist";
      		this.actTriggerIntellassist.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Any;
      		this.actTriggerIntellassist.Description = "Invokes Intellassist at the caret.";
      		this.actTriggerIntellassist.ImageBackColor = System.Drawing.Color.Empty;
      		this.actTriggerIntellassist.ToolbarItem.ButtonIsPressed = false;
      		this.actTriggerIntellassist.ToolbarItem.Image = null;
      		this.actTriggerIntellassist.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actTriggerIntellassist_Execute);
      		// 
      		// actIntellassistCycleForward
      		// 
      		this.actIntellassistCycleForward.ActionName = "IntellassistCycleForward";
      		this.actIntellassistCycleForward.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Any;
      		this.actIntellassistCycleForward.Description = "Cycles forward to the next Intellassist suggestion, and wraps around to the begin" +
      			"ning if the last suggestion is already displayed.";
      		this.actIntellassistCycleForward.ImageBackColor = System.Drawing.Color.Empty;
      		this.actIntellassistCycleForward.ToolbarItem.ButtonIsPressed = false;
      		this.actIntellassistCycleForward.ToolbarItem.Image = null;
      		this.actIntellassistCycleForward.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actIntellassistCycleForward_Execute);
      		// 
      		// actIntellassistAccept
      		// 
      		this.actIntellassistAccept.ActionName = "IntellassistAccept";
      		this.actIntellassistAccept.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Any;
      		this.actIntellassistAccept.Description = "Accepts the current suggestion provided by Intellassist.";
      		this.actIntellassistAccept.ImageBackColor = System.Drawing.Color.Empty;
      		param_AcceptKey = new DevExpress.CodeRush.Core.Parameter((DevExpress.CodeRush.Core.ParameterType)(new DevExpress.CodeRush.Core.StringParameterType()));
      		param_AcceptKey.DefaultValue = "";
      		param_AcceptKey.Description = "Optional parameter describing the key pressed to accept Intellassist. One of \"ent" +
      			"er\", \"dot\", or \"paren\".";
      		param_AcceptKey.Name = "AcceptKey";
      		param_AcceptKey.Optional = true;
      		this.actIntellassistAccept.Parameters.Add(param_AcceptKey);
      		this.actIntellassistAccept.ToolbarItem.ButtonIsPressed = false;
      		this.actIntellassistAccept.ToolbarItem.Image = null;
      		this.actIntellassistAccept.UseFeatureUI = false;
      		this.actIntellassistAccept.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actIntellassistAccept_Execute);
      		// 
      		// bhIntellassist
      		// 
      		this.bhIntellassist.Color = System.Drawing.Color.DarkGray;
      		this.bhIntellassist.DisableOnDismiss = false;
      		this.bhIntellassist.DisplayLimit = 1;
      		this.bhIntellassist.Feature = "Intellassist";
      		this.bhIntellassist.IsSingleton = false;
      		this.bhIntellassist.OptionsPath = null;
      		this.bhIntellassist.ResetDisplayCountOnStartup = true;
      		this.bhIntellassist.Text = "This is Intellassist. Press Enter to accept the suggestion, or keep typing to ig" +
      			"nore it. You can also press Delete to remove the suggestion.";
      		this.bhIntellassist.Title = "Intellassist";
      		this.bhIntellassist.UserGuidePage = "Create\\Auto Completion\\Intellassist";
      		// 
      		// tmrBigHint
      		// 
      		this.tmrBigHint.Interval = 1500;
      		this.tmrBigHint.Tick += new System.EventHandler(this.tmrBigHint_Tick);
      		// 
      		// actIntellassistCancel
      		// 
      		this.actIntellassistCancel.ActionName = "IntellassistCancel";
      		this.actIntellassistCancel.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Any;
      		this.actIntellassistCancel.Description = "Cancels Intellassist if it is currently active.";
      		this.actIntellassistCancel.ImageBackColor = System.Drawing.Color.Empty;
      		this.actIntellassistCancel.ToolbarItem.ButtonIsPressed = false;
      		this.actIntellassistCancel.ToolbarItem.Image = null;
      		this.actIntellassistCancel.UseFeatureUI = false;
      		this.actIntellassistCancel.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actIntellassistCancel_Execute);
      		// 
      		// ctxIntellassistSuspended
      		// 
      		this.ctxIntellassistSuspended.Description = "Detemines whether or not Intellassist is suspended.";
      		this.ctxIntellassistSuspended.ProviderName = "System\\Intellassist Suspended";
      		this.ctxIntellassistSuspended.Register = true;
      		this.ctxIntellassistSuspended.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxIntellassistSuspended_ContextSatisfied);
      		// 
      		// txtCmdIntellassist
      		// 
      		this.txtCmdIntellassist.CommandName = "Intellassist";
      		this.txtCmdIntellassist.Description = resources.GetString("txtCmdIntellassist.Description");
      		this.txtCmdIntellassist.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdIntellassist_BeforeExpand);
      		this.txtCmdIntellassist.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdIntellassist_Execute);
      		// 
      		// shIntellassist
      		// 
      		this.shIntellassist.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Fast;
      		this.shIntellassist.Behavior = "Behavior";
      		this.shIntellassist.FeatureDetail = "Full";
      		this.shIntellassist.Key = "Key";
      		shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
      		shortcutsHintRow1.ActionName = "IntellassistCycleForward";
      		shortcutsHintRow1.Behavior = "Show next suggestion";
      		shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
      		shortcutsHintRow1.RowName = "";
      		shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
      		shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
      		shortcutsHintRow2.ActionName = "IntellassistCycleBack";
      		shortcutsHintRow2.Behavior = "Show previous suggestion";
      		shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
      		shortcutsHintRow2.RowName = "";
      		shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Compact;
      		shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
      		shortcutsHintRow3.ActionName = "IntellassistAccept";
      		shortcutsHintRow3.Behavior = "Accept the suggestion";
      		shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Trigger;
      		shortcutsHintRow3.RowName = "";
      		shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
      		shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
      		shortcutsHintRow4.ActionName = "IntellassistNextUppercase";
      		shortcutsHintRow4.Behavior = "Accept to next uppercase";
      		shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Trigger;
      		shortcutsHintRow4.RowName = "";
      		shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Compact;
      		shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
      		shortcutsHintRow5.ActionName = "$(any other key)";
      		shortcutsHintRow5.Behavior = "Replace the selection";
      		shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
      		shortcutsHintRow5.RowName = "";
      		shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Minimal;
      		this.shIntellassist.Shortcuts.Add(shortcutsHintRow1);
      		this.shIntellassist.Shortcuts.Add(shortcutsHintRow2);
      		this.shIntellassist.Shortcuts.Add(shortcutsHintRow3);
      		this.shIntellassist.Shortcuts.Add(shortcutsHintRow4);
      		this.shIntellassist.Shortcuts.Add(shortcutsHintRow5);
      		this.shIntellassist.Title = "Intellassist";
      		this.shIntellassist.UserGuidePage = "CodeRush\\Create\\Auto Completion\\Intellassist";
      		this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler(this.IntellassistEnginePlugIn_CommandExecuting);
      		this.CommandExecuted += new DevExpress.CodeRush.Core.CommandExecutedEventHandler(this.IntellassistEnginePlugIn_CommandExecuted);
      		this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.IntellassistEnginePlugIn_OptionsChanged);
      		this.EditorMouseDown += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.IntellassistEnginePlugIn_EditorMouseDown);
      		this.EditorCharacterTyping += new DevExpress.CodeRush.Core.EditorCharacterTypingEventHandler(this.IntellassistEnginePlugIn_EditorCharacterTyping);
      		this.EditorCharacterTyped += new DevExpress.CodeRush.Core.EditorCharacterTypedEventHandler(this.IntellassistEnginePlugIn_EditorCharacterTyped);
      		this.EditorPaintBackground += new DevExpress.CodeRush.Core.EditorPaintEventHandler(this.IntellassistEnginePlugIn_EditorPaintBackground);
      		this.EditorPaint += new DevExpress.CodeRush.Core.EditorPaintEventHandler(this.IntellassistEnginePlugIn_EditorPaint);
      		this.EditorScrolled += new DevExpress.CodeRush.Core.EditorScrolledEventHandler(this.IntellassistEnginePlugIn_EditorScrolled);
      		this.IntellisenseActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.IntellassistEnginePlugIn_IntellisenseActivated);
      		this.IntellisenseDeactivated += new DevExpress.CodeRush.Core.DefaultHandler(this.IntellassistEnginePlugIn_IntellisenseDeactivated);
      		this.TipWindowActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.IntellassistEnginePlugIn_TipWindowActivated);
      		this.TipWindowDeactivated += new DevExpress.CodeRush.Core.DefaultHandler(this.IntellassistEnginePlugIn_TipWindowDeactivated);
      		this.TextViewActivated += new DevExpress.CodeRush.Core.TextViewHandler(this.IntellassistEnginePlugIn_TextViewActivated);
      		this.TextViewDeactivated += new DevExpress.CodeRush.Core.TextViewHandler(this.IntellassistEnginePlugIn_TextViewDeactivated);
      		this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.IntellassistEnginePlugIn_CaretMoved);
      		this.UndoExecuting += new DevExpress.CodeRush.Core.UndoExecutingEventHandler(this.IntellassistEnginePlugIn_UndoExecuting);
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistNextUppercase)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleBack)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.actTriggerIntellassist)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleForward)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistAccept)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.bhIntellassist)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.actIntellassistCancel)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.ctxIntellassistSuspended)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this.txtCmdIntellassist)).EndInit();
      		((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion End Component Designer generated code

    #region Action Handlers
    /// <summary>
    /// Replaces the typed prefix and the matched right-hand text with the whole suggestion, then
    /// deactivates as an accept.
    /// </summary>
    private void actIntellassistAccept_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e) {
      AcceptCurrentSuggestion();
      // Releases any selection saved by a text-command expansion before deactivation.
      if (_SelectionState != null) 
        _SelectionState.Dispose();
      _SelectionState = null;
      Deactivate(false, true);
    }

    private void actIntellassistCancel_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e) {
      Cancel();
    }

    private void actIntellassistCycleBack_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e) {
      CycleSuggestions(CycleDirection.Back);
    }

    private void actIntellassistCycleForward_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e) {
      CycleSuggestions(CycleDirection.Forward);
    }

    /// <summary>
    /// Accepts the suggestion only up to the next word boundary, inserts the remainder as a new
    /// selected tail, and keeps the engine active on the same suggestion.
    /// </summary>
    private void actIntellassistNextUppercase_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e) {
      if (!Active)
        return;

      StopAllTimers();

      DevExpress.CodeRush.Core.TextSelection curSelection = CodeRush.Selection.Active;

      // select what has already been typed, but might have different case:
      AdjustSelectionLeft(Match.Left.Length);

      string suggestionText = Suggestions.Current.Text;
      _LastSuggestion = suggestionText;

      int startingOffset = Match.Left.Length;
      string followup = string.Empty;
      string prior = string.Empty;

      // Splits only when something is typed and the suggestion is longer. For example, with typed
      // "get" and suggestion "GetValueAsString", scanning from offset 4 stops at 'A' (the first
      // non-lowercase character after a lowercase one), which gives "GetValue" plus followup
      // "AsString".
      if (startingOffset < suggestionText.Length && startingOffset > 0) {
        bool prevCharWasUpper = char.IsLower(suggestionText, startingOffset);
        bool isNewWord = false;
        for (int i = startingOffset + 1; i < suggestionText.Length; i++) {
          bool thisCharIsLower = char.IsLower(suggestionText, i);
          if (!thisCharIsLower && prevCharWasUpper) {
            followup = suggestionText.Substring(i);
            suggestionText = suggestionText.Substring(0, i);
            isNewWord = true;
            break;
          }
          prevCharWasUpper = thisCharIsLower;
        }

        // Rebuilds the head from its prefix and its remainder; the result keeps the suggestion's
        // casing for the typed part.
        if (isNewWord) {
          prior = suggestionText.Substring(0, Match.Left.Length);
          suggestionText = prior + suggestionText.Remove(0, Match.Left.Length);
        }
      }

      InsertSuggestion(suggestionText, true);
      Match.SetLeft(suggestionText);
      // Collapses the selection to its end so the accepted head becomes plain text before the
      // followup is inserted.
      curSelection.MoveToPoint(curSelection.BottomPoint);
      // When nothing remains, or the rest already sits right of the caret (case-insensitive), the
      // step finishes like a full accept.
      if (followup == string.Empty || string.Compare(followup, Match.Right, true) == 0) {
        ResetDeactivateOnIgnore();
        AddSuggestionToRecentHistoryList(Suggestions.Current);
        Deactivate(false, false);
        return;
      }

      InsertSuggestion(followup, true);
      // The caret is now in front of the selected followup, so that text is subtracted from the
      // right-hand side (see the two-argument ProcessRightText).
      Match.SetRight(ProcessRightText(CR.Caret.RightText, followup));
     
      // Collects again with the longer prefix and reselects the same suggestion, so cycling
      // continues from where it was.
      Suggestions.SetSuggestions(CollectSuggestions(Match));
      Suggestions.SetSuggestion(_LastSuggestion);
      UI.Update(Suggestions);
      StartDeactivateTimer();
    }

    /// <summary>
    /// A command activation allows an empty prefix and zero activation lengths, and does not raise
    /// the feature-invoked event.
    /// </summary>
    private void actTriggerIntellassist_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e) {
      Activate(true);
    }
    private void ctxIntellassistSuspended_ContextSatisfied(DevExpress.CodeRush.Core.ContextSatisfiedEventArgs e) {
      // The context is satisfied whenever the suspend count is above zero.
      e.Satisfied = Suspended;
    }
    /// <summary>
    /// A hint that closes by itself detaches this handler and clears the field, so HideBigHint does
    /// not close it a second time.
    /// </summary>
    private void ehBigHint_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      if (_BigHint != null)
        _BigHint.Closing -= new System.ComponentModel.CancelEventHandler(this.ehBigHint_Closing);
      _BigHint = null;
    }

    /// <summary>
    /// Editing commands are handled before they run, so the suggestion tail can be removed or kept
    /// out of the way first.
    /// </summary>
    private void IntellassistEnginePlugIn_CommandExecuting(DevExpress.CodeRush.Core.CommandExecutingEventArgs ea) {
      switch (ea.CommandName) {
        case "Edit.Delete":
          if (!Active) break;
          // Remembers the removed suggestion so the next lookup does not put it straight back.
          _LastDeletedSuggestion = _LastSuggestion;
          if (_SelectionState != null) 
            _SelectionState.Dispose();
          _SelectionState = null;
          Deactivate(false, false);
          // Deactivate has already deleted the selected tail, so the real Delete is cancelled and
          // no typed text is lost.
          ea.CancelDefault = true;
          break;
        case "Edit.Paste":
          if (!Active) break;
          Deactivate(false, false);
          break;
        case "Edit.DeleteBackwards":
          if (!_Active) break;
          // Removes the selected tail first so the backspace deletes a typed character;
          // CommandExecuted then looks up again.
          DeleteSelectedText();
          break;
        case "Edit.CompleteWord":
          Deactivate(false, false);
          break;

        case "Build.BuildSolution":          
          // Paired with the Resume in CommandExecuted for the same command, so the suspend count
          // returns to where it was.
          Suspend();
          break;
      }
    }

    private void IntellassistEnginePlugIn_CommandExecuted(DevExpress.CodeRush.Core.CommandExecutedEventArgs ea) {
      switch (ea.CommandName) {
        case "Edit.DeleteBackwards":
          if (!_Active) break;
          // fromDelete keeps this lookup out of the ignore count, so backspacing never deactivates
          // the engine through ignoring.
          DoAutoCompleteLookup(false, true); // Show suggestions after deleting a char
          break;
        case "Build.BuildSolution":
          Resume();
          break;
      }
    }

    private void ehSolutionBuildStarting(DevExpress.CodeRush.Core.SolutionBuildStartingEventArgs ea) {
      // Explicit deactivation is needed because Suspend deactivates only when the count goes from
      // zero to one.
      if (Active)
        Deactivate(true, false);
      Suspend();
    }

    private void ehSolutionBuildDone(DevExpress.CodeRush.Core.SolutionBuildDoneEventArgs ea) {
      Resume();
    }

    /// <summary>
    /// Caret moves from typing or document navigation keep the suggestion; any other move, such as
    /// an arrow key, ends it and closes the hints.
    /// </summary>
    private void IntellassistEnginePlugIn_CaretMoved(CaretMovedEventArgs e) {
      if (!Active) return;
      if (e.Reason == CaretMovedReason.CaretByTyping) return;
      if (e.Reason == CaretMovedReason.CaretByDocumentNavigation) return;
      Deactivate(true, false);
    }

    private void IntellassistEnginePlugIn_EditorCharacterTyped(EditorCharacterTypedEventArgs e) {
      // Handles the character when the engine is already active or the feature is enabled.
      if (!Active && !Settings.Enabled) return;
      if (CannotBeActive()) return;
      
      // Every typed character restarts the activation delay, so activation waits ActivateInterval
      // after the last character.
      StopAllTimers();
      if (!IsIdentifierChar(e.Character)) return;
      if (Active)
        DoAutoCompleteLookup(false, false);
      else
        StartActivateTimer();
    }

    /// <summary>
    /// Runs before the character is inserted: an identifier character first deletes the selected
    /// tail so it extends the prefix; any other character ends the session.
    /// </summary>
    private void IntellassistEnginePlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs e) {
      StopAllTimers();
      if (!Active && !Activating) return;

      if (IsIdentifierChar(e.Character)) {
        TextView view = e.TextView;
        TextDocument document = view.TextDocument;
        TextViewSelection selection = view.Selection;
        SourceRange sourceRange = selection.LogicalRange;
        if (!sourceRange.IsEmpty)
          document.DeleteText(sourceRange);
      } else {
        // Clearing the ignore state means the next session starts counting from zero.
        ResetDeactivateOnIgnore();
        Deactivate(false, false);
      }
    }

    /// <summary>
    /// A click in the editor ends the session and closes the hints at once.
    /// </summary>
    private void IntellassistEnginePlugIn_EditorMouseDown(EditorMouseEventArgs ea) {
      if (!Active) return;
      Deactivate(true, false);
    }

    private void IntellassistEnginePlugIn_EditorPaint(EditorPaintEventArgs e) {
      // Paints even when the engine is inactive; only the focused view is painted.
      if (!e.TextViewIsActive) return;
      UI.Paint();
    }

    /// <summary>
    /// Draws a bevel around the selected tail and, if enabled, overlays the suggestion's own casing
    /// where it differs from the typed text. This is for GDI views; other views use the adornment
    /// from AddVisual.
    /// </summary>
    private void IntellassistEnginePlugIn_EditorPaintBackground(EditorPaintEventArgs e) {
      if (!Active) return;
      if (!e.SelectionExists) return;
      if (e.SelectionAnchorLine != e.CaretLine) return;
      Point anchor = e.GetPoint(e.SelectionAnchorLine, e.SelectionAnchorViewColumn);
      Point caret = e.GetPoint(e.CaretLine, e.CaretViewColumn);
      int left = caret.X;
      int right = anchor.X;
      int top = caret.Y;
      // After SwapPoints the caret sits left of the anchor, but the edges are ordered anyway so
      // the lighter top-left and darker bottom-right lines fall on the right sides.
      if (left > right) {
        int temp = right;
        right = left;
        left = temp;
      }
      using (Pen highlight = new Pen(CR.Color.AdjustBrightness(e.SelectedTextBackgroundColor, 60), 1.0f))
      using (Pen shadow = new Pen(CR.Color.AdjustBrightness(e.SelectedTextBackgroundColor, -40), 1.0f)) {
        e.Graphics.DrawLine(highlight, left, top, right, top);
        e.Graphics.DrawLine(highlight, left, top, left, top + e.LineHeight);
        e.Graphics.DrawLine(shadow, right, top, right, top + e.LineHeight);
        e.Graphics.DrawLine(shadow, left, top + e.LineHeight, right, top + e.LineHeight);
      }

      if (_HighlightCaseMismatches) {
        int line = e.CaretLine;
        // The prefix is compared with the same-length start of the suggestion. With typed "getv"
        // and suggestion "GetValue", positions 0 and 3 differ, so 'G' and 'V' are drawn over the
        // typed letters ending at the caret.
        if (Match.Left.Length > 0) {
          string compare = _LastSuggestion.Substring(0, Match.Left.Length);
          if (compare != Match.Left) {
            int viewColumn = e.CaretOffset - Match.Left.Length;
            for (int i = 0; i < Match.Left.Length; i++) {
              if (compare[i] != Match.Left[i])
                e.OverlayText(compare[i].ToString(), line, viewColumn + i, Settings.InexactMatchHighlightColor, CodeRush.VSSettings.BackgroundColor);
            }
          }
        }

        // The matched right text starts where the selected tail ends, at the anchor column, and is
        // compared with the suggestion's final characters.
        if (Match.Right.Length > 0) {
          string compare = _LastSuggestion.Substring(_LastSuggestion.Length - Match.Right.Length, Match.Right.Length);
          if (compare != Match.Right) {
            int viewColumn = e.SelectionAnchorViewColumn;
            for (int i = 0; i < Match.Right.Length; i++) {
              if (compare[i] != Match.Right[i])
                e.OverlayText(compare[i].ToString(), line, viewColumn + i, Settings.InexactMatchHighlightColor, CodeRush.VSSettings.BackgroundColor);
            }
          }
        }
      }
    }

    /// <summary>
    /// Keeps the suggestion UI next to the caret after scrolling.
    /// </summary>
    private void IntellassistEnginePlugIn_EditorScrolled(EditorScrolledEventArgs e) {
      if (!Active) return;
      UI.Reposition(false);
    }

    /// <summary>
    /// Paired with the Resume on IntelliSense deactivation; the two completion lists never run
    /// together.
    /// </summary>
    private void IntellassistEnginePlugIn_IntellisenseActivated() {
      Suspend();
    }

    private void IntellassistEnginePlugIn_IntellisenseDeactivated() {
      Resume();
    }

    private void IntellassistEnginePlugIn_OptionsChanged(OptionsChangedEventArgs e) {
      // Only the changed options pages are reloaded.
      if (e.OptionsPages.Contains(typeof(OptIntellassistSetup)))
        LoadSetupSettings();
      if (e.OptionsPages.Contains(typeof(OptIntellassistActivation)))
        LoadActivationSettings();
    }

    /// <summary>
    /// The current values are passed as defaults, so keys missing from storage leave the built-in
    /// and extension lengths unchanged; the storage is disposed after reading.
    /// </summary>
    void LoadActivationSettings() {
      using (DevExpress.CodeRush.Core.DecoupledStorage storage = OptIntellassistActivation.Storage) {
        // Built-In Intellassist
        Settings.ActivateLengthInCode = storage.ReadInt32(STR_Defaults, "InCode", Settings.ActivateLengthInCode);
        Settings.ActivateLengthInComments = storage.ReadInt32(STR_Defaults, "InComments", Settings.ActivateLengthInComments);
        Settings.ActivateLengthInStrings = storage.ReadInt32(STR_Defaults, "InStrings", Settings.ActivateLengthInStrings);

        // External Intellassist instances
        foreach (PlugInExtension plugInExtension in CR.PlugInExtensions["Intellassist"]) {
          IntellassistExtension intellassistExtension = plugInExtension as IntellassistExtension;
          if (intellassistExtension != null) {
            intellassistExtension.ActivationOverrides.InCode = storage.ReadInt32(intellassistExtension.ExtensionName, "InCode", intellassistExtension.ActivationOverrides.InCode);
            intellassistExtension.ActivationOverrides.InStrings = storage.ReadInt32(intellassistExtension.ExtensionName, "InStrings", intellassistExtension.ActivationOverrides.InStrings);
            intellassistExtension.ActivationOverrides.InComments = storage.ReadInt32(intellassistExtension.ExtensionName, "InComments", intellassistExtension.ActivationOverrides.InComments);
          }
        }
      }
    }

    private void IntellassistEnginePlugIn_TextViewDeactivated(TextViewEventArgs e) {
      if (!Active) return;
      // Focus moving into the shortcuts hint deactivates the view but does not end the session.
      if (CodeRush.Hints.ShortcutsHintIsFocused) return;
      Deactivate(true, false);
    }

    private void IntellassistEnginePlugIn_TextViewActivated(TextViewEventArgs e) {
      if (!Active) return;
      // Reactivating the same view keeps the session; any other view ends it.
      if (_ActiveView == e.TextView) return;
      Deactivate(true, false);
    }

    private void IntellassistEnginePlugIn_TipWindowActivated() {
      // Tip windows can overlap the suggestion UI, so it is repositioned whenever one opens or
      // closes.
      UI.Reposition(false);
    }

    private void IntellassistEnginePlugIn_TipWindowDeactivated() {
      UI.Reposition(false);
    }

    private void IntellassistEnginePlugIn_UndoExecuting(UndoExecutingEventArgs e) {
      if (!Active) return;
      // The first undo only removes the suggestion tail (through Deactivate), instead of undoing
      // the user's own edit.
      e.Cancel = true;
      Deactivate(true, false);
    }


    private void tmrActivate_Tick(object sender, System.EventArgs e) {
      try {
        // Stopped first so this one-shot timer cannot fire again; exceptions are logged so they do
        // not escape the timer tick.
        tmrActivate.Stop();
        Activate();
      } catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    private void tmrBigHint_Tick(object sender, System.EventArgs e) {
      try {
        tmrBigHint.Stop();
        // Runs after a soft deactivation and closes both hints if they are still up.
        this.shIntellassist.Hide();
        if (_BigHint != null) {
          _BigHint.Closing -= new System.ComponentModel.CancelEventHandler(this.ehBigHint_Closing);
          _BigHint.Close();
          _BigHint = null;
        }
      } catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    private void tmrDeactivate_Tick(object sender, System.EventArgs e) {
      try {
        tmrDeactivate.Stop();
        // While a text-command list is active the idle timeout does nothing, so the list stays
        // until the user acts.
        if (_AlternateSuggestions == null)
          Deactivate(false, false);
      } catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    #endregion


    #region Methods
    /// <summary>
    /// Has no effect when inactive; the UI is refreshed after the index wraps.
    /// </summary>
    private void DecCurrentSuggestionIndex() {
      if (!Active) return;

      Suggestions.Previous();
      UI.Update(Suggestions);
    }

    private void IncCurrentSuggestionIndex() {
      if (!Active) return;

      Suggestions.Next();
      UI.Update(Suggestions);
    }

    /// <summary>
    /// Everything runs inside one compound action, so one undo reverts the whole accept; the action
    /// is closed even on the early return.
    /// </summary>
    private void AcceptCurrentSuggestion() {
      DevExpress.CodeRush.Core.TextDocument document = CodeRush.Documents.ActiveTextDocument;
      DevExpress.ZenmeRix.TextBuffers.ICompoundAction action = document.NewCompoundAction("Intellassist suggestion accepted");
      try {
        DevExpress.CodeRush.Extensions.IntellassistSuggestion suggestion = Suggestions.Current;
        if (suggestion == null) {
          // A missing current suggestion is logged and the accept becomes a no-op.
          Log.SendErrorWithStackTrace(string.Format("Intellassist: active suggestion is null. There are {0} suggestions, but suggestion with an index {1} is not accessible", Suggestions.Count, Suggestions.Index));
          return;
        }
        string text = suggestion.Text;
        // Only picks from a text-command list are written to the history.
        if (_AlternateSuggestions != null)
          PersistLastAcceptedSuggestion(text);
        IntellassistExtension suggestionOwner = suggestion.Owner;
        // Widens the selection over the typed prefix and the matched right text, so the whole
        // suggestion replaces both.
        AdjustSelectionLeft(Match.Left.Length);
        AdjustSelectionRight(Match.Right.Length);

        // Inserted without selection, so the caret ends after the accepted text.
        InsertSuggestion(text, false);

        ResetDeactivateOnIgnore();
        AddSuggestionToRecentHistoryList(suggestion);
        if (suggestionOwner != null)
          suggestionOwner.OnSuggestionAccepted(new SuggestionAcceptedEventArgs(suggestion, GetAcceptKey()));
      }
      finally {
        action.Close();
      }
    }

    private bool CannotBeActive() {
      // Suspension is ignored during a text-command expansion; IntelliSense, incremental search
      // and linked identifiers always block activation.
      return (Suspended && (!_AfterTextExpanding)) || CodeRush.Windows.IsIntellisenseActive || CodeRush.Editor.IncrementalSearchActive || CodeRush.LinkedIdentifiers.Active;
    }

    /// <summary>
    /// Activate Intellassist without triggering the Feature() function
    /// </summary>
    private void Activate() {
      Activate(false);
    }

    /// <summary>
    /// Activate Intellassist and optionally trigger the Feature() function
    /// </summary>
    private void Activate(bool fromCommand) {
      // The view and document must be set before the lookup because InsertText needs both. A
      // failed lookup has already called Deactivate, which cleared them.
      if (Active || CannotBeActive()) return;
      StopAllTimers();

      _ActiveView = CodeRush.TextViews.Active;
      if (_ActiveView == null) return;

      _ActiveTextDocument = _ActiveView.TextDocument;
      if (!DoAutoCompleteLookup(fromCommand, false)) return;

      UI.Show(Suggestions);
      // Set only after the first suggestion is inserted; StartDeactivateTimer below checks Active,
      // so it must come after this.
      _Active = true;

      // Command-triggered activations are not reported as feature invocations.
      if (!fromCommand)
        DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Code Creation", "Intellassist");

      ShowBigHint();

      UI.Paint();
      StartDeactivateTimer();
    }

    private void RemoveVisual() {
      if (_Adornment != null) {
        _Adornment.Remove();
        _Adornment = null;
      }
    }
    private void AddVisual() {
      DevExpress.CodeRush.Core.TextView textView = DevExpress.CodeRush.Core.TextView.Active;
      // GDI-painted views get their highlighting from EditorPaintBackground, so no adornment is
      // created for them.
      if ((textView == null) || (textView is DevExpress.CodeRush.Core.IGdiTextView))
        return;

      // The adornment copies the current match, last suggestion and selected range, so
      // InsertSuggestion rebuilds it after every insertion.
      _Adornment = new BelvaVo.Visual.IntellassistCaseMismatch();
      _Adornment.Match = Match;
      _Adornment.HighlightCaseMismatches = _HighlightCaseMismatches;
      _Adornment.LastSuggestion = _LastSuggestion;
      _Adornment.InexactMatchHighlightColor = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Settings.InexactMatchHighlightColor);
      _Adornment.Range = _ActiveView.Selection.LogicalRange;
      _Adornment.Add(_ActiveView);
    }

    /// <summary>
    /// Safe to call when inactive. killHint closes the hints now instead of through tmrBigHint, and
    /// wasAccepted restores a saved text-command selection before it is released.
    /// </summary>
    private void Deactivate(bool killHint, bool wasAccepted) {
      StopAllTimers();

      if (Active) {
        // The unaccepted tail is deleted only when no text-command selection was saved; otherwise
        // the inserted text is left in place.
        if (_SelectionState == null) DeleteSelectedText();
        HideBigHint(killHint);
      }

      RemoveVisual();
      UI.Hide();

      _Active = false;
      _ActiveView = null;
      _ActiveTextDocument = null;
      // Dropping the alternate list makes the next lookup ask the extensions again.
      _AlternateSuggestions = null;
      if (wasAccepted && _SelectionState != null) {
        _SelectionState.Restore();
        _SelectionState.Dispose();
        _SelectionState = null;
      }
      if (_SelectionState != null)
        _SelectionState.Dispose();
      _SelectionState = null;
      _AlternateSuggestionId = string.Empty;
      this.shIntellassist.Hide();
    }

    /// <summary>
    /// Whitespace and any other context have no built-in length, so they return 0.
    /// </summary>
    private int GetDefaultActivationCharCount(ActivationType activationType) {
      switch (activationType) {
        case ActivationType.InString: return Settings.ActivateLengthInStrings;
        case ActivationType.InComment: return Settings.ActivateLengthInComments;
        case ActivationType.InCode: return Settings.ActivateLengthInCode;
        default: return 0;
      }
    }

    private ActivationType GetCurrentActivationType() {
      // String and comment contexts are checked before the caret character, so a space inside a
      // string still counts as InString.
      if (CodeRush.Context.Satisfied("Editor\\Code\\InString") == ContextResult.Satisfied)
        return ActivationType.InString;
      else if (CodeRush.Context.Satisfied("Editor\\Code\\InComment") == ContextResult.Satisfied)
        return ActivationType.InComment;

      char caretLeftChar = CodeRush.Caret.LeftChar;
      // A null or whitespace character left of the caret means no word has begun.
      if (caretLeftChar == '\0' || Char.IsWhiteSpace(caretLeftChar))
        return ActivationType.InWhiteSpace;

      return ActivationType.InCode;
    }

    private int GetMinActivationCharCount() {
      ActivationType activationType = this.GetCurrentActivationType();
      return this.GetMinActivationCharCount(activationType);
    }

    /// <summary>
    /// Returns the lowest activation length among the default and the positive extension overrides.
    /// For example, default 3 with overrides 2 and 0 gives 2. An override above the default never
    /// raises it, and zero means the extension uses the default.
    /// </summary>
    private int GetMinActivationCharCount(ActivationType activationType) {
      int minActivationCharCount = GetDefaultActivationCharCount(activationType);
      foreach (PlugInExtension plugInExtension in CR.PlugInExtensions["Intellassist"]) {
        IntellassistExtension intellassistExtension = plugInExtension as IntellassistExtension;
        if (intellassistExtension != null) {
          int intellassistMinCharCount = IntellassistSettings.GetActivationCharCount(activationType, intellassistExtension);
          if (intellassistMinCharCount > 0 && intellassistMinCharCount < minActivationCharCount)
            minActivationCharCount = intellassistMinCharCount;
        }
      }
      return minActivationCharCount;
    }

    private void AddSuggestionToRecentHistoryList(DevExpress.CodeRush.Extensions.IntellassistSuggestion aSuggestion) {
      // Only the single last accepted suggestion is kept.
      _LastAcceptedSuggestion = aSuggestion;
    }

    private bool MatchIsCaseSensitive(IntellassistMatch match) {
      bool result = Settings.ExactMatchesOnly;
      // With the uppercase option, a prefix such as "getV" differs from its lowercase form, so the
      // match becomes case-sensitive.
      if (!result && Settings.ExactMatchesOnlyWhenUppercaseCharsExist && match.Left.ToLower() != match.Left) result = true;
      return result;
    }
    
    private DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection CollectSuggestions(IntellassistMatch match) {
      return CollectSuggestions(match, this.GetCurrentActivationType(), false);
    }

    /// <summary>
    /// Uses two gates. The prefix must reach the smallest length of any extension, and then each
    /// usable extension needs its own length, with 0 meaning the default. For example, with InCode
    /// default 3 and one override of 2, typing "ab" asks only the overriding extension. A command
    /// sets both lengths to 0, so every usable extension is asked.
    /// </summary>
    private DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection CollectSuggestions(IntellassistMatch match, ActivationType activationType, bool fromCommand) {
      _LastActivationType = activationType;

      DevExpress.CodeRush.Extensions.CaretContext caretContext = new DevExpress.CodeRush.Extensions.CaretContext(CR.Caret.Location);
      GetSuggestionArgs.SetValues(match.Left, match.FarLeft, match.Right, MatchIsCaseSensitive(match), caretContext);
      PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions["Intellassist"];
      int minActivationCharCount;
      int defaultActivationCharCount;


      if (fromCommand) {
        minActivationCharCount = 0;
        defaultActivationCharCount = 0;
      } else {
        minActivationCharCount = this.GetMinActivationCharCount(activationType);
        defaultActivationCharCount = this.GetDefaultActivationCharCount(activationType);
      }

      int matchLeftLength = match.Left.Length;
      if (matchLeftLength >= minActivationCharCount) {
        for (int i = 0; i < plugInExtensions.Length; i++) {
          IntellassistExtension intellassistExtension = plugInExtensions[i] as IntellassistExtension;
          if (intellassistExtension != null && intellassistExtension.Useable.ContextSatisfied(caretContext)) {
            int innerMinActivationCount = IntellassistSettings.GetActivationCharCount(activationType, intellassistExtension);
            if (innerMinActivationCount == 0)
              innerMinActivationCount = defaultActivationCharCount;

            if (matchLeftLength >= innerMinActivationCount) {
              try {
                intellassistExtension.OnGetSuggestions(GetSuggestionArgs);
              } catch (Exception ex) {
                Log.SendException(ex);
              }
            }
          }
        }
      }
      DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection suggestions = new DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection();
      // Only the standard list is sorted, relative to the prefix; high-priority suggestions go
      // first in the order given.
      GetSuggestionArgs.StandardPriorityList.Sort(Settings.SortOrder, match.Left);
      suggestions.AddRange(GetSuggestionArgs.HighPriorityList);
      suggestions.AddRange(GetSuggestionArgs.StandardPriorityList);
      // Read before ClearValues, which resets the shared arguments for the next collection.
      bool suppressLastSuggestion = GetSuggestionArgs.SuppressLastSuggestion;
      GetSuggestionArgs.ClearValues();

      if (Settings.SortRecentFirst && _LastAcceptedSuggestion != null && !suppressLastSuggestion)
        suggestions.MoveToTop(_LastAcceptedSuggestion);
      return suggestions;
    }

    /// <summary>
    /// Returns false when there is only one suggestion. The finally block restarts the idle timeout
    /// on every path, including that early return.
    /// </summary>
    private bool CycleSuggestions(CycleDirection rotate) {
      StopAllTimers();
      try {
        if (Suggestions.Count == 1) return false;
        // Cycling is not ignoring, so the ignore counter and the deleted marker are reset.
        _IgnoreCount = 0;
        _LastSuggestion = string.Empty;
        _LastDeletedSuggestion = string.Empty;
        if (rotate == CycleDirection.Forward) {
          IncCurrentSuggestionIndex();
        }
        else {
          DecCurrentSuggestionIndex();
        }
         
        _LastSuggestion = Suggestions.Current.Text;
        // The typed prefix is already in the editor, so only the rest is inserted, as a selection.
        string sugg = _LastSuggestion.Remove(0, Match.Left.Length);
        InsertSuggestion(sugg, true);
        return true;
      } finally {
        StartDeactivateTimer();
      }
    }

    /// <summary>
    /// Returns true only when a suggestion tail was inserted. Each failing path calls Deactivate
    /// itself, except for the deleted-suggestion and feature checks.
    /// </summary>
    private bool DoAutoCompleteLookup(bool fromCommand, bool fromDelete) {

      try {
        // Recomputes the typed prefix and the right-hand text from the caret before anything else
        // reads Match.
        Match.Calculate();

        if (_AlternateSuggestions != null) {
          // An empty prefix shows the whole text-command list; otherwise the list is filtered by
          // prefix. For example, "Add,Remove,Replace" with "Re" keeps Remove and Replace.
          if (Match.Left.Length == 0) {
            _Suggestions = _AlternateSuggestions;
          } else {
            string t = Match.Left;
            _Suggestions = new IntellassistSuggestions();
            DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection alternates = new DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection();
            for (int i = 0; i < _AlternateSuggestions.Count; i++) {
              DevExpress.CodeRush.Extensions.IntellassistSuggestion s = _AlternateSuggestions[i];
              if (s.Text.StartsWith(t)) alternates.Add(s);
            }
            if (alternates.Count == 0) {
              Deactivate(false, false);
              return false;
            }
            _Suggestions.SetSuggestions(alternates);
          }
        } else {
          ActivationType activationType = this.GetCurrentActivationType();
          // An empty prefix is accepted only from a command. A prefix below the minimum length
          // ends the session and shows feedback if a command asked for it.
          if (Match.Left.Length == 0 && !fromCommand) {
            Deactivate(false, false);
            return false;
          }
          else if (Match.Left.Length < GetMinActivationCharCount(activationType)) {
            if (fromCommand)
              NotifyNoSuggestions();
            Deactivate(false, false);
            return false;
          }

          Suggestions.SetSuggestions(CollectSuggestions(Match, activationType, fromCommand));
        }

        if (Suggestions.Count == 0) {
          if (fromCommand)
            NotifyNoSuggestions();
          Deactivate(false, false);
          return false;
        }

        // The deleted suggestion is not put back. The lookup returns without clearing the deleted
        // marker, so it stays blocked while it leads the list.
        if (Suggestions.Current.Text == _LastDeletedSuggestion)
          return false;

        _LastDeletedSuggestion = string.Empty;
        bool displayPicker = false;
        if (!fromDelete) {
          // Typing another character that still matches the same suggestion counts as ignoring it.
          // With DeactivateIgnoreCount 3, "GetValue" shown after "g" and kept through "e", "t",
          // "V" deactivates on the third repeat.
          if (_LastSuggestion == Suggestions.Current.Text) {
            _IgnoreCount++;
            if (Settings.DeactivateOnIgnore && _IgnoreCount >= Settings.DeactivateIgnoreCount) {
              Deactivate(false, false);
              return false;
            } else if ((Settings.IgnoreCountToShowPicker != 0) && (_IgnoreCount >= Settings.IgnoreCountToShowPicker)) {
              displayPicker = true;
            }
          } else {
            _IgnoreCount = 0;
            _LastSuggestion = Suggestions.Current.Text;
          }
        }

        IFeature mustBeEnabled = new StandardFeature("Intellassist", "Intellassist completes text at the caret with an in-scope identifier and may include other suggestions.", CodeRush.Options.GetFullName(typeof(OptIntellassistSetup)));
        // Automatic activations also require the feature to be enabled; command activations skip
        // this check.
        if (!fromCommand && !CodeRush.Feature.CanExecuteFeature(mustBeEnabled))
          return false;

        // Inserts only the part after the typed prefix and selects it, so the next typed character
        // replaces it.
        string text = Suggestions.Current.Text.Substring(Match.Left.Length);
        InsertSuggestion(text, true);
        UI.Update(Suggestions);
        if (displayPicker)
          ShowPicker();
        return true;
      } catch (Exception ex) {
        Log.SendException(ex);
        return false;
      }
    }

    DevExpress.CodeRush.Extensions.AcceptKey GetAcceptKey() {
      // Matching ignores case; a missing or unknown key gives Undefined.
      string acceptKey = actIntellassistAccept.Parameters["AcceptKey"].ValueAsStr;
      if (acceptKey == null) return DevExpress.CodeRush.Extensions.AcceptKey.Undefined;
      acceptKey = acceptKey.ToLower();
      switch (acceptKey) {
        case "dot":
          return DevExpress.CodeRush.Extensions.AcceptKey.Dot;
        case "paren":
          return DevExpress.CodeRush.Extensions.AcceptKey.Parenthesis;
        case "enter":
          return DevExpress.CodeRush.Extensions.AcceptKey.Enter;
        default:
          return DevExpress.CodeRush.Extensions.AcceptKey.Undefined;
      }
    }

    private void HideBigHint(bool killHint) {
      // Closes the hints now, or leaves them up until tmrBigHint fires.
      if (killHint) {
        this.shIntellassist.Hide();
        if (_BigHint == null) return;
        _BigHint.Closing -= new System.ComponentModel.CancelEventHandler(this.ehBigHint_Closing);
        _BigHint.Close();
        _BigHint = null;
      } else {
        tmrBigHint.Start();
      }
    }

    private bool IsIdentifierChar(char ch) {
      // Letters, digits and underscore extend a word; any other typed character ends the session
      // in EditorCharacterTyping.
      return char.IsLetterOrDigit(ch) || (ch == '_');
    }

    private void LoadSetupSettings() {
      Settings.Load();
      // Both intervals are set here, after Settings.Load, so the timers use the loaded values.
      tmrActivate.Interval = Settings.ActivateInterval;
      tmrDeactivate.Interval = Settings.DeactivateInterval;
    }

    private void NotifyNoSuggestions() {
      CodeRush.Hints.ShowBigFeedback("Intellassist entries\nnot found");
    }

    /// <summary>
    /// In code, keeps only the leading identifier characters: "Value) + 1" gives "Value". In
    /// strings and comments the text is returned unchanged. Null throws.
    /// </summary>
    private string ProcessRightText(string rightText) {
      if (rightText == null) {
        throw new ArgumentNullException("rightText");
      }
      for (int i = 0; i < rightText.Length; i++) {
        if (_LastActivationType == ActivationType.InCode && !IsIdentifierChar(rightText[i])) {
          return rightText.Substring(0, i);
        }
      }
      return rightText;
    }

    /// <summary>
    /// Used when the caret sits in front of a freshly inserted selection, so the caret's right text
    /// starts with that selection. For example, followup "AsString" with an empty previous
    /// Match.Right turns "AsString)" into "AsString" and then into an empty right text.
    /// </summary>
    private string ProcessRightText(string rightText, string selectedText) {
      if (selectedText == null) {
        throw new ArgumentNullException("selectedText");
      }
      string result = ProcessRightText(rightText);

      // Handling the case when InsertText selects the text it has inserted and places the cursor in front of it: in this scenario rightText doesn't include selectedText, so we need to take into account the text which is selected now
      if (selectedText != null && selectedText.Length > 0) {
        int numCharsToIgnore = selectedText.Length;
        // Remove right text 
        if (Match.Right != null && Match.Right.Length > 0) {
          numCharsToIgnore -= Match.Right.Length;
        }
        result = result.Substring(numCharsToIgnore);
      }

      return result;
    }

    void ResetDeactivateOnIgnore() {
      // Starts ignore tracking over, and unblocks a previously deleted suggestion.
      _IgnoreCount = 0;
      _LastSuggestion = string.Empty;
      _LastDeletedSuggestion = string.Empty;
    }

    /// <summary>
    /// Shows the cycle rows only when there is more than one suggestion, and the next-uppercase row
    /// only when the inserted tail has uppercase letters. FeatureDetail picks the matching layout;
    /// for example, one suggestion with tail "Value" gives "Case".
    /// </summary>
    public void ShowShortcutsHint() {
      bool cycles = Suggestions.Count > 1;
      bool alternateCase = (_LastInsertedText != null) && (_LastInsertedText != _LastInsertedText.ToLower());

      this.shIntellassist.Shortcuts[INT_IntellassistCycleBackIndex].Visible = cycles;
      this.shIntellassist.Shortcuts[INT_IntellassistCycleForwardIndex].Visible = cycles;
      this.shIntellassist.Shortcuts[INT_IntellassistNextUppercaseIndex].Visible = alternateCase;

      if (cycles) {
        if (alternateCase)
          this.shIntellassist.FeatureDetail = "Full";
        else
          this.shIntellassist.FeatureDetail = "Cycle";
      } else if (alternateCase) {
        this.shIntellassist.FeatureDetail = "Case";
      } else {
        this.shIntellassist.FeatureDetail = "Min";
      }
      this.shIntellassist.Show();
    }

    private void ShowBigHint() {
      // Returns at once if a big hint is already tracked or there is no active view.
      if (_BigHint != null) return;
      TextView active = CodeRush.TextViews.Active;
      if (active == null) return;
      if (!CodeRush.Hints.ShortcutsHintIsUp)
        ShowShortcutsHint();
      Point pointLess = CodeRush.Caret.ScreenPosition;
      pointLess.Y += active.LineHeight + UI.Height; // Cursor Height
      // Assuming that 'Y' would never be negative, as "Caret.ScreenPosition" should fix that.
      pointLess.Y += 4; // Fudge factor
      
      // Hooks the closing handler, so a hint that closes by itself clears _BigHint.
      if (_BigHint != null)
        _BigHint.Closing += new System.ComponentModel.CancelEventHandler(this.ehBigHint_Closing);
    }

    private void StartActivateTimer() {
      tmrActivate.Start();
    }

    /// <summary>
    /// Runs only for an active session with time-based deactivation. While the shortcuts hint is up
    /// the timeout is five times longer, for example 2000 ms becomes 10000 ms.
    /// </summary>
    private void StartDeactivateTimer() {
      if (Active && Settings.DeactivateByTime) {
        if (CodeRush.Hints.ShortcutsHintIsUp)
          tmrDeactivate.Interval = Settings.DeactivateInterval * 5;
        else
          tmrDeactivate.Interval = Settings.DeactivateInterval;

        tmrDeactivate.Start();
      }
    }

    /// <summary>
    /// tmrBigHint is not stopped here, so a pending hint close still happens.
    /// </summary>
    private void StopAllTimers() {
      tmrActivate.Stop();
      tmrDeactivate.Stop();
    }

    /// <summary>
    /// Moves the selection start left over the typed prefix, clamped so the view column stays at
    /// least 1. For example, column 5 with 6 characters moves only 4, to column 1.
    /// </summary>
    private void AdjustSelectionLeft(int numChars) {
      if (numChars == 0) return;

      int line = _ActiveView.Selection.StartLine;
      int viewColumn = _ActiveView.Selection.StartViewColumn;

      numChars = Math.Min(numChars, viewColumn - 1);
      viewColumn -= numChars;

      _ActiveView.Selection.SetStart(line, viewColumn);
    }

    /// <summary>
    /// Moves the selection end right over the matched right text; no clamp is applied.
    /// </summary>
    private void AdjustSelectionRight(int numChars) {
      if (numChars == 0) return;

      int line = _ActiveView.Selection.EndLine;
      int viewColumn = _ActiveView.Selection.EndViewColumn;

      viewColumn += numChars;

      _ActiveView.Selection.SetEnd(line, viewColumn);
    }

    /// <summary>
    /// Compares without case. "AsString" with right text "string" returns "As"; an empty right text
    /// returns the text unchanged; a text that does not end with the right text returns an empty
    /// string, so InsertSuggestion inserts nothing.
    /// </summary>
    private string RemoveDuplicationOnRight(string text, string rightText) {
      if (text == null) return text;
      if (rightText == null || rightText.Length == 0) return text;
      
      string right = rightText.ToLower();
      string txt = text.ToLower();
      
      if (txt.EndsWith(right)) return text.Substring(0, txt.LastIndexOf(right));
      return System.String.Empty;
    }

    private void DeleteSelectedText() {
      // Removes the current selection and puts the caret where it began.
      SourceRange sourceRange = _ActiveView.Selection.LogicalRange;
      _ActiveTextDocument.SetText(sourceRange, string.Empty);
      _ActiveView.Caret.MoveTo(sourceRange.Start);
    }

    /// <summary>
    /// Returns false when there is nothing to insert. Selected insertions record their text for the
    /// shortcuts hint, and the adornment is rebuilt for the new range.
    /// </summary>
    private bool InsertSuggestion(string text, bool select) {
      if (text == null) return false;
      if (select)
        text = RemoveDuplicationOnRight(text, Match.Right);

      if (text.Length == 0) return false;

      if (select) 
        _LastInsertedText = text;
      else
        _LastInsertedText = string.Empty;

      InsertText(text, select);
      RemoveVisual();
      AddVisual();
      return true;
    }

    private void InsertText(string text, bool select) {
      if (text == null) {
        Log.SendErrorWithStackTrace("Cannot insert text because 'text' is null.");
        return;
      }
      if (_ActiveTextDocument == null) {
        Log.SendErrorWithStackTrace("Cannot insert text because '_ActiveTextDocument' is null.");
        return;
      }
      if (_ActiveView == null) {
        Log.SendErrorWithStackTrace("Cannot insert text because '_ActiveView' is null.");
        return;
      }

      // Replaces the current selection. In selecting mode the inserted range is selected and the
      // points are swapped, so the caret sits before the tail and typing extends the prefix.
      SourceRange selectedSourceRange = _ActiveTextDocument.SetText(_ActiveView.Selection.LogicalRange, text);
      if (select && text.Length > 0) {
        if (_ActiveView.Selection != null) {
          _ActiveView.Selection.Set(selectedSourceRange);
          _ActiveView.Selection.SwapPoints();
        } else {
          Log.SendErrorWithStackTrace("Cannot insert text because 'TextViewSelection' is null.");
        }
      } else {
        _ActiveView.Caret.MoveTo(selectedSourceRange.End);
      }
    }
    #endregion

    #region Properties
    /// <summary>
    /// True while an activation is pending on the timer.
    /// </summary>
    private bool Activating { get { return tmrActivate.Enabled; } }
    /// <summary>
    /// The argument object, match, settings, suggestions and UI objects are created on first use
    /// and reused afterwards.
    /// </summary>
    private GetIntellassistSuggestionsEventArgs GetSuggestionArgs {
      get {
        if (_GetSuggestionArgs == null)
          _GetSuggestionArgs = new GetIntellassistSuggestionsEventArgs();
        return _GetSuggestionArgs;
      }
    }
    private IntellassistMatch Match {
      get {
        if (_Match == null)
          _Match = new IntellassistMatch();
        return _Match;
      }
    }
    private IntellassistSettings Settings {
      get {
        if (_Settings == null) _Settings = new IntellassistSettings();
        return _Settings;
      }
    }
    public IntellassistSuggestions Suggestions {
      get {
        if (_Suggestions == null)
          _Suggestions = new IntellassistSuggestions();
        return _Suggestions;
      }
    }
    private IntellassistUI UI {
      get {
        if (_UI == null)
          _UI = new IntellassistUI();
        return _UI;
      }
    }
    #endregion


    #region IIntellassistEngine Members
    private void ShowPicker() {
    }

    /// <summary>
    /// This member overrides IIntellassistEngine.Cancel
    /// </summary>
    public void Cancel() {
      Deactivate(false, false);
    }

    /// <summary>
    /// This member overrides IIntellassistEngine.Suspend
    /// </summary>
    public void Suspend() {
      _SuspendCount++;
      if (_SuspendCount == 1)
        Deactivate(true, false);
    }

    /// <summary>
    /// This member overrides IIntellassistEngine.Resume
    /// </summary>
    public void Resume() {
      // Never goes below zero and does not reactivate; activation resumes on the next typing.
      if (_SuspendCount > 0)
        _SuspendCount--;
    }
    private void txtCmdIntellassist_Execute(ExecuteTextCommandEventArgs ea) {
      // Records where the command sits in the expanded text, so AfterTextExpansion can move the
      // caret there.
      ea.StorePosition("$Intellassist$");
    }

    /// <summary>
    /// Strips every leading and every trailing double quote, not just one pair: "\"\"a\"" becomes
    /// "a".
    /// </summary>
    void RemoveOuterQuotes(ref string text) {
      if (text == null) return;
      while (text.StartsWith("\"")) {
        text = text.Remove(0, 1);
      }
      while (text.EndsWith("\"")) {
        text = text.Remove(text.Length - 1, 1);
      }
    }

    /// <summary>
    /// Directives that can appear among the comma-separated items of the text command's parameter
    /// list.
    /// </summary>
    const string STR_ImageIndexPrefix = "$ImageIndex.";
    const string STR_HintPrefix = "$Hint.";
    const string STR_AddSpace = "$AddSpace";
    const string STR_IntellassistStorageCategory = "Editor\\Auto Complete\\Intellassist";
    const string STR_AlternateSuggestionStoragePage = "Alternate Suggestions";
    const string STR_History = "History";

    /// <summary>
    /// Accepts either a number or the name of an ElementImageIndex field; a non-numeric value falls
    /// into the catch, and unknown names give 0.
    /// </summary>
    public int GetImageIndex(string indexName) {
      int result;
      try {
        result = Convert.ToInt32(indexName);
      } catch {
        result = 0;
        System.Reflection.FieldInfo[] fields = typeof(DevExpress.CodeRush.StructuralParser.ElementImageIndex).GetFields();
        foreach (System.Reflection.FieldInfo info in fields) {
          if (info.Name == indexName) {
            result = (int)info.GetValue(null);
            break;
          }
        }
      }
      return result;
    }

    DevExpress.CodeRush.Core.DecoupledStorage GetAlternateSuggestionStorage() {
      return CodeRush.Options.GetStorage(STR_IntellassistStorageCategory, STR_AlternateSuggestionStoragePage);
    }
    /// <summary>
    /// Each list's last accepted choice is stored under History, keyed by the list's joined texts;
    /// without a key both reading and writing do nothing.
    /// </summary>
    string GetLastAcceptedSuggestion() {
      if (CodeRush.StrUtil.IsNullOrEmpty(_AlternateSuggestionId)) return string.Empty;
      using (DevExpress.CodeRush.Core.DecoupledStorage storage = GetAlternateSuggestionStorage()) {
        return storage.ReadString(STR_History, _AlternateSuggestionId, string.Empty);
      }
    }
    void PersistLastAcceptedSuggestion(string suggestion) {
      if (CodeRush.StrUtil.IsNullOrEmpty(_AlternateSuggestionId)) return;
      using (DevExpress.CodeRush.Core.DecoupledStorage storage = GetAlternateSuggestionStorage()) {
        storage.WriteString(STR_History, _AlternateSuggestionId, suggestion);
      }
    }

    /// <summary>
    /// Removing before adding makes sure the handler is attached exactly once, whether or not it
    /// was still subscribed.
    /// </summary>
    private void txtCmdIntellassist_BeforeExpand(DevExpress.CodeRush.Core.BeforeTextExpansionEventArgs ea) {
      DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
      DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
    }
    /// <summary>
    /// This member overrides IIntellassistEngine.Active
    /// </summary>
    public bool Active {
      get { return _Active; }
    }

    /// <summary>
    /// This member overrides IIntellassistEngine.Suspended
    /// </summary>
    public bool Suspended {
      get { return _SuspendCount > 0; }
    }
    #endregion

    #region Helper methods

    /// <summary>
    /// Detaches itself first so it runs once per expansion. It then moves the caret to the stored
    /// marker and builds the alternate list from the command parameters.
    /// </summary>
    void EventNexus_AfterTextExpansion(AfterTextExpansionEventArgs ea) {
      DevExpress.CodeRush.Core.EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);

      EditPoint point = ea.GetPosition("$Intellassist$");
      if (point == null) return;

      ea.RemovePosition("$Intellassist$");

      _IgnoreCount = 0;
      _SelectionState = ea.TextView.Selection.Save();
      CodeRush.Caret.MoveTo(point.ToSourcePoint());

      _AlternateSuggestions = new IntellassistSuggestions();
      DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection alternates = new DevExpress.CodeRush.Extensions.IntellassistSuggestionCollection();
      string value = txtCmdIntellassist.Parameters.All;
      RemoveOuterQuotes(ref value);
      string[] suggestionList = value.Split(',');
      int imageIndex = 0;
      _AlternateSuggestionId = string.Empty;
      string hint = string.Empty;
      bool addSpace = false;
      // $ImageIndex sets the image for all later items, and $Hint sets the description of the next
      // item only. For example, "$ImageIndex.5,$Hint.Adds,Add,Remove" gives Add described "Adds"
      // and Remove described "Remove", both with image 5, and the key "Add,Remove".
      for (int i = 0; i < suggestionList.Length; i++) {
        string s = suggestionList[i];
        string item = hint;
        RemoveOuterQuotes(ref s);
        if (s.StartsWith(STR_ImageIndexPrefix)) {
          string imageIndexName = s.Remove(0, STR_ImageIndexPrefix.Length);
          imageIndex = GetImageIndex(imageIndexName);
        } else if (s.StartsWith(STR_HintPrefix)) {
          hint = s.Remove(0, STR_HintPrefix.Length);
        } else if (s.StartsWith(STR_AddSpace)) {
          addSpace = true;
        } else {
          if (hint != string.Empty)
            item = hint;
          else if (imageIndex > 0)
            item = s;
          hint = string.Empty;
          IntellassistSuggestion suggestion = new IntellassistSuggestion(s, item, imageIndex, null);
          alternates.Add(suggestion);
          _AlternateSuggestionId += s + ",";
        }
      }
      while (_AlternateSuggestionId.EndsWith(",")) {
        _AlternateSuggestionId = _AlternateSuggestionId.Remove(_AlternateSuggestionId.Length - 1, 1);
      }
      // The choice accepted last time for this same list is moved to the top, so it is offered
      // first.
      string last = GetLastAcceptedSuggestion();
      if (!CodeRush.StrUtil.IsNullOrEmpty(last)) {
        int index = alternates.IndexOf(last);
        if (index >= 0)
          alternates.MoveToTop(alternates[index]);
      }
      _AlternateSuggestions.SetSuggestions(alternates);
      addSpace = true;
      // Inserts a separating space unless one is already left of the caret.
      if (addSpace && CodeRush.Caret.LeftChar != ' ')
        CodeRush.Caret.Insert(" ");
      // A previously deleted suggestion at the head of the new list would block insertion, so the
      // marker is cleared.
      if (_AlternateSuggestions.Current.Text == _LastDeletedSuggestion)
        _LastDeletedSuggestion = string.Empty;
      // Lets this activation bypass suspension; the finally block resets the flag even if
      // activation throws.
      _AfterTextExpanding = true;
      try {
        Activate(true);
      } finally {
        _AfterTextExpanding = false;
      }
    }
    #endregion
  }
} // BelvaVo
