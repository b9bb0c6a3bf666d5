/*
 * Exposes parser, template, undo, linked-identifier, text-field, keyboard, options and IDE
 * notifications as static events with custom add and remove accessors. Each add accessor forwards
 * the delegate to AddHandler under an event key, and each remove accessor passes the same key to
 * RemoveHandler, so no delegate field is declared here for these events. Most events use a
 * CodeRushEventKey value alone. The IDE-backed events first call EnsureVSEventGroup for their
 * VSEventGroup and pass that group to AddHandler, while their remove accessors pass only the key.
 * OnVsTextEditPaneBeforeDestroy is the one method that raises an event here, through FireHandler
 * with an argument array.
 */
using DevExpress.CodeRush.Win32;
using System;
using System.ComponentModel;
namespace DevExpress.CodeRush.Core
{
	public static partial class EventNexus
	{
		/// <summary>
		/// EditorBrowsable(Never) hides the event from completion lists in editors that honor the
		/// attribute. It stays public and can still be subscribed by code that names it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event GetAutoDeclareInfoEventHandler GetAutoDeclareInfo
		{
			// The key, not the event name, links a subscriber to the code that fires it. A handler
			// added here is reached only when something fires CodeRushEventKey.GetAutoDeclareInfo.
			add { AddHandler(CodeRushEventKey.GetAutoDeclareInfo, value); }
			// Remove must use exactly the key that add used. If the two keys differed,
			// unsubscribing would look for the delegate under the wrong key and the handler would
			// keep being called.
			remove { RemoveHandler(CodeRushEventKey.GetAutoDeclareInfo, value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event BeforeAutoDeclareEventHandler BeforeAutoDeclare
		{
			add { AddHandler(CodeRushEventKey.BeforeAutoDeclare, value); }
			remove { RemoveHandler(CodeRushEventKey.BeforeAutoDeclare, value); }
		}
		/// <summary>
		/// ShortcutsHintShow and ShortcutsHintHide are separate keys. Unsubscribing from one leaves
		/// a handler on the other untouched, so a paired subscriber must remove both.
		/// </summary>
		public static event DefaultHandler ShortcutsHintShow
		{
			add { AddHandler(CodeRushEventKey.ShortcutsHintShow, value); }
			remove { RemoveHandler(CodeRushEventKey.ShortcutsHintShow, value); }
		}
		public static event DefaultHandler ShortcutsHintHide
		{
			add { AddHandler(CodeRushEventKey.ShortcutsHintHide, value); }
			remove { RemoveHandler(CodeRushEventKey.ShortcutsHintHide, value); }
		}
		/// <summary>
		/// BeforeParse and AfterParse each have their own delegate type and key. A handler written
		/// for one cannot be attached to the other without matching that delegate's signature.
		/// </summary>
		public static event BeforeParseEventHandler BeforeParse
		{
			add { AddHandler(CodeRushEventKey.BeforeParse, value); }
			remove { RemoveHandler(CodeRushEventKey.BeforeParse, value); }
		}
		public static event AfterParseEventHandler AfterParse
		{
			add { AddHandler(CodeRushEventKey.AfterParse, value); }
			remove { RemoveHandler(CodeRushEventKey.AfterParse, value); }
		}
		public static event AfterPreprocessMacroEventHandler AfterPreprocessMacro
		{
			add { AddHandler(CodeRushEventKey.AfterPreprocessMacro, value); }
			remove { RemoveHandler(CodeRushEventKey.AfterPreprocessMacro, value); }
		}
		/// <summary>
		/// The template-expansion events below each register under a distinct key. Renaming an
		/// event here does not change what fires it, because firing goes by the key.
		/// </summary>
		public static event ProcessTemplateExpansionEventHandler ProcessTemplateExpansion
		{
			add { AddHandler(CodeRushEventKey.ProcessTemplateExpansion, value); }
			remove { RemoveHandler(CodeRushEventKey.ProcessTemplateExpansion, value); }
		}
		public static event BeforeTemplateExpandEventHandler BeforeTemplateExpand
		{
			add { AddHandler(CodeRushEventKey.BeforeTemplateExpand, value); }
			remove { RemoveHandler(CodeRushEventKey.BeforeTemplateExpand, value); }
		}
		public static event AfterTemplateExpandEventHandler AfterTemplateExpand
		{
			add { AddHandler(CodeRushEventKey.AfterTemplateExpand, value); }
			remove { RemoveHandler(CodeRushEventKey.AfterTemplateExpand, value); }
		}
		/// <summary>
		/// The opened and closing undo-context notifications share the DefaultHandler type but not
		/// a key. A handler can be attached to both and will be called once per key fired.
		/// </summary>
		public static event DefaultHandler TemplateUndoContextOpened
		{
			add { AddHandler(CodeRushEventKey.TemplateUndoContextOpened, value); }
			remove { RemoveHandler(CodeRushEventKey.TemplateUndoContextOpened, value); }
		}
		public static event DefaultHandler TemplateUndoContextClosing
		{
			add { AddHandler(CodeRushEventKey.TemplateUndoContextClosing, value); }
			remove { RemoveHandler(CodeRushEventKey.TemplateUndoContextClosing, value); }
		}
		/// <summary>
		/// ParserResumed and ParserSuspended register under separate keys even though they share
		/// DefaultHandler.
		/// </summary>
		public static event DefaultHandler ParserResumed
		{
			add { AddHandler(CodeRushEventKey.ParserResumed, value); }
			remove { RemoveHandler(CodeRushEventKey.ParserResumed, value); }
		}
		public static event DefaultHandler ParserSuspended
		{
			add { AddHandler(CodeRushEventKey.ParserSuspended, value); }
			remove { RemoveHandler(CodeRushEventKey.ParserSuspended, value); }
		}
		public static event BeforeTextExpansionEventHandler BeforeTextExpansion
		{
			add { AddHandler(CodeRushEventKey.BeforeTextExpansion, value); }
			remove { RemoveHandler(CodeRushEventKey.BeforeTextExpansion, value); }
		}
		public static event AfterTextExpansionEventHandler AfterTextExpansion
		{
			add { AddHandler(CodeRushEventKey.AfterTextExpansion, value); }
			remove { RemoveHandler(CodeRushEventKey.AfterTextExpansion, value); }
		}
		public static event DefaultHandler TextExpansionsStarted
		{
			add { AddHandler(CodeRushEventKey.TextExpansionsStarted, value); }
			remove { RemoveHandler(CodeRushEventKey.TextExpansionsStarted, value); }
		}
		public static event DefaultHandler TextExpansionsFinished
		{
			add { AddHandler(CodeRushEventKey.TextExpansionsFinished, value); }
			remove { RemoveHandler(CodeRushEventKey.TextExpansionsFinished, value); }
		}
		/// <summary>
		/// This event is hidden from completion lists, like the auto-declare events above, but
		/// otherwise registers like every other key-based event in this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event CodeRushStateChangedEventHandler CodeRushStateChanged
		{
			add { AddHandler(CodeRushEventKey.CodeRushStateChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.CodeRushStateChanged, value); }
		}
		/// <summary>
		/// The four hook-window events share the HookWindowEventHandler delegate type. Only the key
		/// tells activate, create, destroy and set-focus apart, so one handler method can serve
		/// several of them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event HookWindowEventHandler HookWindowActivate
		{
			add { AddHandler(CodeRushEventKey.HookWindowActivate, value); }
			remove { RemoveHandler(CodeRushEventKey.HookWindowActivate, value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event HookWindowEventHandler HookWindowCreate
		{
			add { AddHandler(CodeRushEventKey.HookWindowCreate, value); }
			remove { RemoveHandler(CodeRushEventKey.HookWindowCreate, value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event HookWindowEventHandler HookWindowDestroy
		{
			add { AddHandler(CodeRushEventKey.HookWindowDestroy, value); }
			remove { RemoveHandler(CodeRushEventKey.HookWindowDestroy, value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static event HookWindowEventHandler HookWindowSetFocus
		{
			add { AddHandler(CodeRushEventKey.HookWindowSetFocus, value); }
			remove { RemoveHandler(CodeRushEventKey.HookWindowSetFocus, value); }
		}
		public static event DefaultHandler VisualStudioDeactivated
		{
			add { AddHandler(CodeRushEventKey.VisualStudioDeactivated, value); }
			remove { RemoveHandler(CodeRushEventKey.VisualStudioDeactivated, value); }
		}
		public static event DefaultHandler VisualStudioActivated
		{
			add { AddHandler(CodeRushEventKey.VisualStudioActivated, value); }
			remove { RemoveHandler(CodeRushEventKey.VisualStudioActivated, value); }
		}
		/// <summary>
		/// Pane create and destroy use the public VsTextEditPaneHandler events. The before-destroy
		/// step below uses the same delegate type but is declared internal.
		/// </summary>
		public static event VsTextEditPaneHandler VsTextEditPaneCreate
		{
			add { AddHandler(CodeRushEventKey.VsTextEditPaneCreate, value); }
			remove { RemoveHandler(CodeRushEventKey.VsTextEditPaneCreate, value); }
		}
		public static event VsTextEditPaneHandler VsTextEditPaneDestroy
		{
			add { AddHandler(CodeRushEventKey.VsTextEditPaneDestroy, value); }
			remove { RemoveHandler(CodeRushEventKey.VsTextEditPaneDestroy, value); }
		}
		/// <summary>
		/// Public entry point that raises the internal VsTextEditPaneBeforeDestroy event. Code
		/// outside the assembly can call it to notify subscribers but cannot add its own handler to
		/// that internal event.
		/// </summary>
		public static void OnVsTextEditPaneBeforeDestroy(HWND handle)
		{
			// The window handle is the single element of the argument array passed to FireHandler.
			// The key matches the one used by the internal accessors below, so their subscribers
			// are the ones targeted.
			FireHandler(CodeRushEventKey.VsTextEditPaneBeforeDestroy, new object[] { handle });
		}
		/// <summary>
		/// Internal, so only code in this assembly (or one granted friend access) can subscribe.
		/// The key here must stay identical to the one fired in OnVsTextEditPaneBeforeDestroy.
		/// </summary>
		internal static event VsTextEditPaneHandler VsTextEditPaneBeforeDestroy
		{
			add { AddHandler(CodeRushEventKey.VsTextEditPaneBeforeDestroy, value); }
			remove { RemoveHandler(CodeRushEventKey.VsTextEditPaneBeforeDestroy, value); }
		}
		/// <summary>
		/// Reference added, changed and removed share ReferenceEventHandler, and each has its own
		/// key.
		/// </summary>
		public static event ReferenceEventHandler ReferenceAdded
		{
			add { AddHandler(CodeRushEventKey.ReferenceAdded, value); }
			remove { RemoveHandler(CodeRushEventKey.ReferenceAdded, value); }
		}
		public static event ReferenceEventHandler ReferenceChanged
		{
			add { AddHandler(CodeRushEventKey.ReferenceChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.ReferenceChanged, value); }
		}
		public static event ReferenceEventHandler ReferenceRemoved
		{
			add { AddHandler(CodeRushEventKey.ReferenceRemoved, value); }
			remove { RemoveHandler(CodeRushEventKey.ReferenceRemoved, value); }
		}
		/// <summary>
		/// Import notifications use ImportEventHandler with separate added and removed keys.
		/// </summary>
		public static event ImportEventHandler ImportAdded
		{
			add { AddHandler(CodeRushEventKey.ImportAdded, value); }
			remove { RemoveHandler(CodeRushEventKey.ImportAdded, value); }
		}
		public static event ImportEventHandler ImportRemoved
		{
			add { AddHandler(CodeRushEventKey.ImportRemoved, value); }
			remove { RemoveHandler(CodeRushEventKey.ImportRemoved, value); }
		}
		/// <summary>
		/// Undo and redo each have a distinct delegate type for the executing and executed phases.
		/// That gives four separate keys and four signatures that subscribers must match.
		/// </summary>
		public static event UndoExecutingEventHandler UndoExecuting
		{
			add { AddHandler(CodeRushEventKey.UndoExecuting, value); }
			remove { RemoveHandler(CodeRushEventKey.UndoExecuting, value); }
		}
		public static event UndoExecutedEventHandler UndoExecuted
		{
			add { AddHandler(CodeRushEventKey.UndoExecuted, value); }
			remove { RemoveHandler(CodeRushEventKey.UndoExecuted, value); }
		}
		public static event RedoExecutingEventHandler RedoExecuting
		{
			add { AddHandler(CodeRushEventKey.RedoExecuting, value); }
			remove { RemoveHandler(CodeRushEventKey.RedoExecuting, value); }
		}
		public static event RedoExecutedEventHandler RedoExecuted
		{
			add { AddHandler(CodeRushEventKey.RedoExecuted, value); }
			remove { RemoveHandler(CodeRushEventKey.RedoExecuted, value); }
		}
		/// <summary>
		/// Collapsed and expanded region notifications have separate delegate types and keys.
		/// </summary>
		public static event RegionsCollapsedEventHandler RegionsCollapsed
		{
			add { AddHandler(CodeRushEventKey.RegionsCollapsed, value); }
			remove { RemoveHandler(CodeRushEventKey.RegionsCollapsed, value); }
		}
		public static event RegionsExpandedEventHandler RegionsExpanded
		{
			add { AddHandler(CodeRushEventKey.RegionsExpanded, value); }
			remove { RemoveHandler(CodeRushEventKey.RegionsExpanded, value); }
		}
		public static event LanguageElementActivatedEventHandler LanguageElementActivated
		{
			add { AddHandler(CodeRushEventKey.LanguageElementActivated, value); }
			remove { RemoveHandler(CodeRushEventKey.LanguageElementActivated, value); }
		}
		/// <summary>
		/// Subscribers register through the key like the plain notifications. Any collection of
		/// shortcuts happens through the arguments that the firing code passes.
		/// </summary>
		public static event GetAvailableShortcutsEventHandler GetAvailableShortcuts
		{
			add { AddHandler(CodeRushEventKey.GetAvailableShortcuts, value); }
			remove { RemoveHandler(CodeRushEventKey.GetAvailableShortcuts, value); }
		}
		public static event PopupMemberMenuEventHandler PopupMemberMenu
		{
			add { AddHandler(CodeRushEventKey.PopupMemberMenu, value); }
			remove { RemoveHandler(CodeRushEventKey.PopupMemberMenu, value); }
		}
		public static event AchievementChangedEventHandler AchievementChanged
		{
			add { AddHandler(CodeRushEventKey.AchievementChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.AchievementChanged, value); }
		}
		/// <summary>
		/// Uses the standard System.EventHandler signature. The key is
		/// CodeRushEventKey.AchievementCheckEnabled, singular, so firing code must use that key
		/// name, not the event's name.
		/// </summary>
		public static event EventHandler AchievementsCheckEnabled
		{
			add { AddHandler(CodeRushEventKey.AchievementCheckEnabled, value); }
			remove { RemoveHandler(CodeRushEventKey.AchievementCheckEnabled, value); }
		}
		/// <summary>
		/// Like AchievementsCheckEnabled, this event's name and its key, AchievementCheckDisabled,
		/// differ in spelling.
		/// </summary>
		public static event EventHandler AchievementsCheckDisabled
		{
			add { AddHandler(CodeRushEventKey.AchievementCheckDisabled, value); }
			remove { RemoveHandler(CodeRushEventKey.AchievementCheckDisabled, value); }
		}
		public static event CriteriaUpdatedEventHandler CriteriaUpdated
		{
			add { AddHandler(CodeRushEventKey.CriteriaUpdated, value); }
			remove { RemoveHandler(CodeRushEventKey.CriteriaUpdated, value); }
		}
		/// <summary>
		/// Most linked-identifier events share LinkedIdentifierEventHandler. Committed uses its own
		/// LinkedIdentifierCommittedEventHandler type, so one handler method cannot be attached to
		/// it and to the others unless the signatures match.
		/// </summary>
		public static event LinkedIdentifierEventHandler LinkedIdentifierActivated
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierActivated, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierActivated, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierDeactivated
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierDeactivated, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierDeactivated, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierItemActivated
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierItemActivated, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierItemActivated, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierItemDeactivated
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierItemDeactivated, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierItemDeactivated, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierChanged
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierChanged, value); }
		}
		public static event LinkedIdentifierCommittedEventHandler LinkedIdentifierCommitted
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierCommitted, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierCommitted, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierDispose
		{
			add { AddHandler(CodeRushEventKey.LinkedIdentifierDispose, value); }
			remove { RemoveHandler(CodeRushEventKey.LinkedIdentifierDispose, value); }
		}
		/// <summary>
		/// The text-field events share TextFieldEventHandler, each with a separate key for
		/// activated, deleted, deactivated, changed and committed.
		/// </summary>
		public static event TextFieldEventHandler TextFieldActivated
		{
			add { AddHandler(CodeRushEventKey.TextFieldActivated, value); }
			remove { RemoveHandler(CodeRushEventKey.TextFieldActivated, value); }
		}
		public static event TextFieldEventHandler TextFieldDeleted
		{
			add { AddHandler(CodeRushEventKey.TextFieldDeleted, value); }
			remove { RemoveHandler(CodeRushEventKey.TextFieldDeleted, value); }
		}
		public static event TextFieldEventHandler TextFieldDeactivated
		{
			add { AddHandler(CodeRushEventKey.TextFieldDeactivated, value); }
			remove { RemoveHandler(CodeRushEventKey.TextFieldDeactivated, value); }
		}
		public static event TextFieldEventHandler TextFieldChanged
		{
			add { AddHandler(CodeRushEventKey.TextFieldChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.TextFieldChanged, value); }
		}
		public static event TextFieldEventHandler TextFieldCommitted
		{
			add { AddHandler(CodeRushEventKey.TextFieldCommitted, value); }
			remove { RemoveHandler(CodeRushEventKey.TextFieldCommitted, value); }
		}
		/// <summary>
		/// AllTextFieldsCommitted uses SimpleEventHandler rather than TextFieldEventHandler, so its
		/// handlers have a different signature from the per-field events above.
		/// </summary>
		public static event SimpleEventHandler AllTextFieldsCommitted
		{
			add { AddHandler(CodeRushEventKey.AllTextFieldsCommitted, value); }
			remove { RemoveHandler(CodeRushEventKey.AllTextFieldsCommitted, value); }
		}
		public static event ProjectConfigurationChangedEventHandler ProjectConfigurationChanged
		{
			// EnsureVSEventGroup(VSCoreSolution) runs before AddHandler, and the group is passed
			// along with the key. Registration therefore happens only after the group has been
			// ensured.
			add { EnsureVSEventGroup(VSEventGroup.VSCoreSolution);  AddHandler(CodeRushEventKey.ProjectConfigurationChanged, VSEventGroup.VSCoreSolution, value); }
			// Remove also calls EnsureVSEventGroup before unsubscribing, so removing a handler
			// runs the group call even when no handler was ever added. The two-argument
			// RemoveHandler takes no group.
			remove { EnsureVSEventGroup(VSEventGroup.VSCoreSolution); RemoveHandler(CodeRushEventKey.ProjectConfigurationChanged, value); }
		}
		public static event SolutionConfigurationChangedEventHandler SolutionConfigurationChanged
		{
			// Shares the VSCoreSolution group with ProjectConfigurationChanged and follows the
			// same ensure-then-add order.
			add { EnsureVSEventGroup(VSEventGroup.VSCoreSolution); AddHandler(CodeRushEventKey.SolutionConfigurationChanged, VSEventGroup.VSCoreSolution, value); }
			remove { EnsureVSEventGroup(VSEventGroup.VSCoreSolution); RemoveHandler(CodeRushEventKey.SolutionConfigurationChanged, value); }
		}
		/// <summary>
		/// The keyboard events each register under their own key. KeyPressed, KeyDown and KeyUp
		/// have distinct delegate types, so one handler method cannot serve more than one of them
		/// unless the signatures match.
		/// </summary>
		public static event KeyPressedEventHandler KeyPressed
		{
			add { AddHandler(CodeRushEventKey.KeyPressed, value); }
			remove { RemoveHandler(CodeRushEventKey.KeyPressed, value); }
		}
		public static event KeyDownEventHandler KeyDown
		{
			add { AddHandler(CodeRushEventKey.KeyDown, value); }
			remove { RemoveHandler(CodeRushEventKey.KeyDown, value); }
		}
		public static event KeyUpEventHandler KeyUp
		{
			add { AddHandler(CodeRushEventKey.KeyUp, value); }
			remove { RemoveHandler(CodeRushEventKey.KeyUp, value); }
		}
		/// <summary>
		/// Modifier and lock key state changes are separate keys with separate delegate types.
		/// </summary>
		public static event ModifierKeyStateChangedEventHandler ModifierKeyStateChanged
		{
			add { AddHandler(CodeRushEventKey.ModifierKeyStateChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.ModifierKeyStateChanged, value); }
		}
		public static event LockKeyStateChangedEventHandler LockKeyStateChanged
		{
			add { AddHandler(CodeRushEventKey.LockKeyStateChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.LockKeyStateChanged, value); }
		}
		/// <summary>
		/// The four options events use distinct delegate types for changed, closed, activated and
		/// deactivated.
		/// </summary>
		public static event OptionsChangedEventHandler OptionsChanged
		{
			add { AddHandler(CodeRushEventKey.OptionsChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.OptionsChanged, value); }
		}
		public static event OptionsClosedEventHandler OptionsClosed
		{
			add { AddHandler(CodeRushEventKey.OptionsClosed, value); }
			remove { RemoveHandler(CodeRushEventKey.OptionsClosed, value); }
		}
		public static event OptionsActivatedEventHandler OptionsActivated
		{
			add { AddHandler(CodeRushEventKey.OptionsActivated, value); }
			remove { RemoveHandler(CodeRushEventKey.OptionsActivated, value); }
		}
		public static event OptionsDeactivatedEventHandler OptionsDeactivated
		{
			add { AddHandler(CodeRushEventKey.OptionsDeactivated, value); }
			remove { RemoveHandler(CodeRushEventKey.OptionsDeactivated, value); }
		}
		/// <summary>
		/// Extension and language changes for a document register under separate keys.
		/// </summary>
		public static event DocumentExtensionChangedHandler DocumentExtensionChanged
		{
			add { AddHandler(CodeRushEventKey.DocumentExtensionChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.DocumentExtensionChanged, value); }
		}
		public static event DocumentLanguageChangedHandler DocumentLanguageChanged
		{
			add { AddHandler(CodeRushEventKey.DocumentLanguageChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.DocumentLanguageChanged, value); }
		}
		public static event TextChangedEventHandler TextChanged
		{
			add { AddHandler(CodeRushEventKey.TextChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.TextChanged, value); }
		}
		public static event DTEModeChangedHandler ModeChanged
		{
			// From here on the keys come from EventKey rather than CodeRushEventKey. ModeChanged
			// ensures the DTE group before registering under it.
			add { EnsureVSEventGroup(VSEventGroup.DTE); AddHandler(EventKey.DTEModeChanged, VSEventGroup.DTE, value); }
			// As with the solution events, remove ensures the DTE group first and then
			// unsubscribes by key alone.
			remove { EnsureVSEventGroup(VSEventGroup.DTE); RemoveHandler(EventKey.DTEModeChanged, value); }
		}
		public static event DefaultHandler BeginShutdown
		{
			// BeginShutdown, MacrosRuntimeReset and StartupComplete share the DTE group with
			// ModeChanged. Each add ensures that group before registering.
			add { EnsureVSEventGroup(VSEventGroup.DTE); AddHandler(EventKey.DTEBeginShutdown, VSEventGroup.DTE, value); }
			remove { EnsureVSEventGroup(VSEventGroup.DTE); RemoveHandler(EventKey.DTEBeginShutdown, value); }
		}
		public static event DefaultHandler MacrosRuntimeReset
		{
			add { EnsureVSEventGroup(VSEventGroup.DTE); AddHandler(EventKey.DTEMacrosRuntimeReset, VSEventGroup.DTE, value); }
			remove { EnsureVSEventGroup(VSEventGroup.DTE); RemoveHandler(EventKey.DTEMacrosRuntimeReset, value); }
		}
		public static event DefaultHandler StartupComplete
		{
			add { EnsureVSEventGroup(VSEventGroup.DTE); AddHandler(EventKey.DTEStartupComplete, VSEventGroup.DTE, value); }
			remove { EnsureVSEventGroup(VSEventGroup.DTE); RemoveHandler(EventKey.DTEStartupComplete, value); }
		}
		public static event FindDoneHandler FindDone
		{
			// FindDone is the only event here in the Find group; it still calls EnsureVSEventGroup
			// on both add and remove.
			add { EnsureVSEventGroup(VSEventGroup.Find); AddHandler(EventKey.FindDone, VSEventGroup.Find, value); }
			remove { EnsureVSEventGroup(VSEventGroup.Find); RemoveHandler(EventKey.FindDone, value); }
		}
		public static event ProjectItemHandler MiscFileAdded
		{
			// The miscellaneous-file events share the MiscellaneousFile group. Added and removed
			// use ProjectItemHandler; renamed uses ProjectItemRenamedHandler.
			add { EnsureVSEventGroup(VSEventGroup.MiscellaneousFile); AddHandler(EventKey.MiscFileAdded, VSEventGroup.MiscellaneousFile, value); }
			remove { EnsureVSEventGroup(VSEventGroup.MiscellaneousFile); RemoveHandler(EventKey.MiscFileAdded, value); }
		}
		public static event ProjectItemHandler MiscFileRemoved
		{
			add { EnsureVSEventGroup(VSEventGroup.MiscellaneousFile); AddHandler(EventKey.MiscFileRemoved, VSEventGroup.MiscellaneousFile, value); }
			remove { EnsureVSEventGroup(VSEventGroup.MiscellaneousFile); RemoveHandler(EventKey.MiscFileRemoved, value); }
		}
		public static event ProjectItemRenamedHandler MiscFileRenamed
		{
			add { EnsureVSEventGroup(VSEventGroup.MiscellaneousFile); AddHandler(EventKey.MiscFileRenamed, VSEventGroup.MiscellaneousFile, value); }
			remove { EnsureVSEventGroup(VSEventGroup.MiscellaneousFile); RemoveHandler(EventKey.MiscFileRenamed, value); }
		}
		public static event OutputWindowPaneHandler OutputWindowPaneAdded
		{
			// The three output-window pane events share OutputWindowPaneHandler and the
			// OutputWindow group, with separate keys for added, clearing and updated.
			add { EnsureVSEventGroup(VSEventGroup.OutputWindow); AddHandler(EventKey.OutputWindowPaneAdded, VSEventGroup.OutputWindow, value); }
			remove { EnsureVSEventGroup(VSEventGroup.OutputWindow); RemoveHandler(EventKey.OutputWindowPaneAdded, value); }
		}
		public static event OutputWindowPaneHandler OutputWindowPaneClearing
		{
			add { EnsureVSEventGroup(VSEventGroup.OutputWindow); AddHandler(EventKey.OutputWindowPaneClearing, VSEventGroup.OutputWindow, value); }
			remove { EnsureVSEventGroup(VSEventGroup.OutputWindow); RemoveHandler(EventKey.OutputWindowPaneClearing, value); }
		}
		public static event OutputWindowPaneHandler OutputWindowPaneUpdated
		{
			add { EnsureVSEventGroup(VSEventGroup.OutputWindow); AddHandler(EventKey.OutputWindowPaneUpdated, VSEventGroup.OutputWindow, value); }
			remove { EnsureVSEventGroup(VSEventGroup.OutputWindow); RemoveHandler(EventKey.OutputWindowPaneUpdated, value); }
		}
		public static event ProjectItemHandler ProjectItemAdded
		{
			// ProjectItemAdded ensures the ProjectItem group, then registers under
			// EventKey.ProjectItemAdded with that group, the same ensure-then-add order as the
			// other IDE-backed events.
			add { EnsureVSEventGroup(VSEventGroup.ProjectItem); AddHandler(EventKey.ProjectItemAdded, VSEventGroup.ProjectItem, value); }
			remove { EnsureVSEventGroup(VSEventGroup.ProjectItem); RemoveHandler(EventKey.ProjectItemAdded, value); }
		}
	}
}
