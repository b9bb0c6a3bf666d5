using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The raisers behind EventNexus's events: each hands its arguments to every handler subscribed
    /// under the event's key, in the order they subscribed (FireHandler). Raisers that plug-ins call
    /// are public and hidden from IntelliSense.
    /// </summary>
    public static partial class EventNexus
    {
        internal static void OnAchievementChanged(AchievementChangedEventArgs ea) { FireHandler(CodeRushEventKey.AchievementChanged, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnAfterTemplateExpand(AfterTemplateExpandEventArgs ea) { FireHandler(CodeRushEventKey.AfterTemplateExpand, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnAfterTextExpansion(AfterTextExpansionEventArgs ea) { FireHandler(CodeRushEventKey.AfterTextExpansion, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnAllTextFieldsCommitted(EventArgs ea) { FireHandler(CodeRushEventKey.AllTextFieldsCommitted, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnBeforeAutoDeclare(BeforeAutoDeclareEventArgs ea) { FireHandler(CodeRushEventKey.BeforeAutoDeclare, ea); }
        internal static void OnBeforeContentProviderExecuted(RefactoringActivationEventArgs ea) { FireHandler(CodeRushEventKey.BeforeContentProviderExecuted, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnBeforeTemplateExpand(BeforeTemplateExpandEventArgs ea) { FireHandler(CodeRushEventKey.BeforeTemplateExpand, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnBeforeTextExpansion(BeforeTextExpansionEventArgs ea) { FireHandler(CodeRushEventKey.BeforeTextExpansion, ea); }
        internal static void OnColorSettingsChanged(ColorSettingsChangedEventArgs ea) { FireHandler(CodeRushEventKey.ColorSettingsChanged, ea); }
        internal static void OnContentProviderExecuted(RefactoringActivationEventArgs ea) { FireHandler(CodeRushEventKey.ContentProviderExecuted, ea); }
        internal static void OnDecorateCodeIssue(object sender, DecorateCodeIssueEventArgs args) { FireHandler(EventKey.DecorateCodeIssue, sender, args); }
        internal static void OnDecorateEditor(object sender, DecorateEditorEventArgs args) { FireHandler(EventKey.DecorateEditor, sender, args); }
        internal static void OnDocumentExtensionChanged(DocumentExtensionChangedEventArgs ea) { FireHandler(CodeRushEventKey.DocumentExtensionChanged, ea); }
        internal static void OnDocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) { FireHandler(CodeRushEventKey.DocumentLanguageChanged, ea); }
        internal static void OnFinalTextChangeCommit(TextChangeCommitEventArgs ea) { FireHandler(CodeRushEventKey.FinalTextChangeCommit, ea); }
        internal static void OnGetAvailableShortcuts(GetAvailableShortcutsEventArgs ea) { FireHandler(CodeRushEventKey.GetAvailableShortcuts, ea); }
        internal static void OnImportAdded(ImportEventArgs ea) { FireHandler(CodeRushEventKey.ImportAdded, ea); }
        internal static void OnImportRemoved(ImportEventArgs ea) { FireHandler(CodeRushEventKey.ImportRemoved, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnIntellisensePresenterCreating() { FireHandler(CodeRushEventKey.IntellisensePresenterCreating); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnIntellisenseSessionDismissed(IntellisenseSessionDismissedEventArgs ea) { FireHandler(CodeRushEventKey.IntellisenseSessionDismissed, ea); }
        internal static void OnKeyDown(KeyDownEventArgs ea) { FireHandler(CodeRushEventKey.KeyDown, ea); }
        internal static void OnKeyPressed(KeyPressedEventArgs ea) { FireHandler(CodeRushEventKey.KeyPressed, ea); }
        internal static void OnKeyUp(KeyUpEventArgs ea) { FireHandler(CodeRushEventKey.KeyUp, ea); }
        internal static void OnLanguageElementActivated(LanguageElementActivatedEventArgs ea) { FireHandler(CodeRushEventKey.LanguageElementActivated, ea); }
        internal static void OnLanguageOptionsChanged(LanguageOptionsChangedEventArgs ea) { FireHandler(CodeRushEventKey.LanguageOptionsChanged, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierActivated(LinkedIdentifierEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierActivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierChanged(LinkedIdentifierEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierChanged, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierCommitted, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierDeactivated(LinkedIdentifierEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierDeactivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierDispose(LinkedIdentifierEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierDispose, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierItemActivated(LinkedIdentifierEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierItemActivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnLinkedIdentifierItemDeactivated(LinkedIdentifierEventArgs ea) { FireHandler(CodeRushEventKey.LinkedIdentifierItemDeactivated, ea); }
        internal static void OnLockKeyStateChanged(LockKeyStateChangedEventArgs ea) { FireHandler(CodeRushEventKey.LockKeyStateChanged, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnMarkerCollected(MarkerEventArgs ea) { FireHandler(CodeRushEventKey.MarkerCollected, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnMarkerDropped(MarkerEventArgs ea) { FireHandler(CodeRushEventKey.MarkerDropped, ea); }
        internal static void OnMenuHidden(DevExpress.CodeRush.Win32.Interfaces.IAccessible @object) { FireHandler(CodeRushEventKey.MenuHidden, @object); }
        internal static void OnMenuItemFocused(DevExpress.CodeRush.Win32.Interfaces.IAccessible parent, DevExpress.CodeRush.Win32.Interfaces.IAccessible child) { FireHandler(CodeRushEventKey.MenuItemFocused, parent, child); }
        internal static void OnMenuShown(DevExpress.CodeRush.Win32.Interfaces.IAccessible @object) { FireHandler(CodeRushEventKey.MenuShown, @object); }
        internal static void OnModifierKeyStateChanged(ModifierKeyStateChangedEventArgs ea) { FireHandler(CodeRushEventKey.ModifierKeyStateChanged, ea); }
        internal static void OnOptionsChanged(OptionsChangedEventArgs ea) { FireHandler(CodeRushEventKey.OptionsChanged, ea); }
        internal static void OnParserResumed() { FireHandler(CodeRushEventKey.ParserResumed); }
        internal static void OnParserSuspended() { FireHandler(CodeRushEventKey.ParserSuspended); }
        internal static void OnPopupMemberMenu(PopupMemberMenuEventArgs ea) { FireHandler(CodeRushEventKey.PopupMemberMenu, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnPreFilterKeyPressedEvent(KeyPressedEventArgs ea) { FireHandler(CodeRushEventKey.PreFilterKeyPressedEvent, ea); }
        internal static void OnPreliminaryTextChangeCommit(TextChangeCommitEventArgs ea) { FireHandler(CodeRushEventKey.PreliminaryTextChangeCommit, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnProcessTemplateExpansion(ProcessTemplateExpansionEventArgs ea) { FireHandler(CodeRushEventKey.ProcessTemplateExpansion, ea); }
        internal static void OnProjectParsed(ProjectParsedEventArgs ea) { FireHandler(CodeRushEventKey.ProjectParsed, ea); }
        internal static void OnRedoExecuted(RedoExecutedEventArgs ea) { FireHandler(CodeRushEventKey.RedoExecuted, ea); }
        internal static void OnRedoExecuting(RedoExecutingEventArgs ea) { FireHandler(CodeRushEventKey.RedoExecuting, ea); }
        internal static void OnRefactoringActivated(RefactoringActivationEventArgs ea) { FireHandler(CodeRushEventKey.RefactoringActivated, ea); }
        internal static void OnRefactoringDeactivated(RefactoringActivationEventArgs ea) { FireHandler(CodeRushEventKey.RefactoringDeactivated, ea); }
        internal static void OnReferenceAdded(ReferenceEventArgs ea) { FireHandler(CodeRushEventKey.ReferenceAdded, ea); }
        internal static void OnReferenceChanged(ReferenceEventArgs ea) { FireHandler(CodeRushEventKey.ReferenceChanged, ea); }
        internal static void OnReferenceRemoved(ReferenceEventArgs ea) { FireHandler(CodeRushEventKey.ReferenceRemoved, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnRegionsCollapsed(RegionsCollapsedEventArgs ea) { FireHandler(CodeRushEventKey.RegionsCollapsed, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnRegionsExpanded(RegionsExpandedEventArgs ea) { FireHandler(CodeRushEventKey.RegionsExpanded, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSetNewOptionPage(SetNewOptionPageEventArgs ea) { FireHandler(CodeRushEventKey.SetNewOptionPage, ea); }
        internal static void OnShortcutsHintHide() { FireHandler(CodeRushEventKey.ShortcutsHintHide); }
        internal static void OnShortcutsHintShow() { FireHandler(CodeRushEventKey.ShortcutsHintShow); }
        internal static void OnSmartTagHiding() { FireHandler(CodeRushEventKey.SmartTagHiding); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSmartTagMenuHiding() { FireHandler(CodeRushEventKey.SmartTagMenuHiding); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTemplateUndoContextClosing() { FireHandler(CodeRushEventKey.TemplateUndoContextClosing); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTemplateUndoContextOpened() { FireHandler(CodeRushEventKey.TemplateUndoContextOpened); }
        internal static void OnTextChanged(TextChangedEventArgs ea) { FireHandler(CodeRushEventKey.PreTextChanged, ea); FireHandler(CodeRushEventKey.TextChanged, ea); FireHandler(CodeRushEventKey.PostTextChanged, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextExpansionsFinished() { FireHandler(CodeRushEventKey.TextExpansionsFinished); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextExpansionsStarted() { FireHandler(CodeRushEventKey.TextExpansionsStarted); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextFieldActivated(TextFieldEventArgs ea) { FireHandler(CodeRushEventKey.TextFieldActivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextFieldChanged(TextFieldEventArgs ea) { FireHandler(CodeRushEventKey.TextFieldChanged, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextFieldCommitted(TextFieldEventArgs ea) { FireHandler(CodeRushEventKey.TextFieldCommitted, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextFieldDeactivated(TextFieldEventArgs ea) { FireHandler(CodeRushEventKey.TextFieldDeactivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTextFieldDeleted(TextFieldEventArgs ea) { FireHandler(CodeRushEventKey.TextFieldDeleted, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTipWindowActivated() { FireHandler(CodeRushEventKey.TipWindowActivated); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnTipWindowDeactivated() { FireHandler(CodeRushEventKey.TipWindowDeactivated); }
        internal static void OnUndoExecuted(UndoExecutedEventArgs ea) { FireHandler(CodeRushEventKey.UndoExecuted, ea); }
        internal static void OnUndoExecuting(UndoExecutingEventArgs ea) { FireHandler(CodeRushEventKey.UndoExecuting, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnVsTextEditPaneCreate(HWND handle) { FireHandler(CodeRushEventKey.VsTextEditPaneCreate, handle); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnVsTextEditPaneDestroy(HWND handle) { FireHandler(CodeRushEventKey.VsTextEditPaneDestroy, handle); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnActivateOptions(EventArgs ea) { FireHandler(CodeRushEventKey.OptionsActivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnDeactivateOptions(EventArgs ea) { FireHandler(CodeRushEventKey.OptionsDeactivated, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnCloseOptions(EventArgs ea) { FireHandler(CodeRushEventKey.OptionsClosed, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnBeforeCheckRefactoringAvailability() { FireHandler(CodeRushEventKey.BeforeCheckRefactoringAvailability, null, EventArgs.Empty); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnAfterCheckRefactoringAvailability() { FireHandler(CodeRushEventKey.AfterCheckRefactoringAvailability, null, EventArgs.Empty); }
        internal static void OnAfterPreprocessMacro(string fileName, TextDocument textDocument, LanguageElement element) { FireHandler(CodeRushEventKey.AfterPreprocessMacro, new AfterParseEventArgs(fileName, textDocument, element, null)); }
        internal static void OnCodeRushStateChanged(CodeRushState oldState, CodeRushState newState, CodeRushStateCause cause) { FireHandler(CodeRushEventKey.CodeRushStateChanged, new CodeRushStateChangedEventArgs(oldState, newState, cause)); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnCodeIssuesChecked(object sender, CodeIssuesCheckedEventArgs ea) { FireHandler(CodeRushEventKey.CodeIssueChecked, sender, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnFileChecked(object sender, CodeIssuesCheckedEventArgs ea) { FireHandler(CodeRushEventKey.FileChecked, sender, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnChangeChecked(object sender, ChangeCheckedEventArgs ea) { FireHandler(CodeRushEventKey.ChangeChecked, sender, ea); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnCodeIssueSuppressionChanged(object sender, CodeIssueSuppressionChangedEventArgs ea) { FireHandler(CodeRushEventKey.CodeIssueSuppressionChanged, sender, ea); }
        internal static void OnDecorateLanguageElement(object sender, DecorateLanguageElementEventArgs ea) { FireHandler(EventKey.DecorateLanguageElement, sender, ea); }
        internal static void OnFarCacheChanged() { FireHandler(EventKey.FarCacheChanged, null, EventArgs.Empty); }
        internal static void OnFarCacheInSync() { FireHandler(EventKey.FarCacheInSync, null, EventArgs.Empty); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnGetAutoDeclareInfo(AutoDeclareInfoEventArgs ea) { FireHandler(CodeRushEventKey.GetAutoDeclareInfo, ea); }
        internal static void OnProjectItemAdded(ProjectItem projectItem) { FireHandler(EventKey.ProjectItemAdded, projectItem); }
        internal static void OnProjectItemRemoved(ProjectItem projectItem) { FireHandler(EventKey.ProjectItemRemoved, projectItem); }
        internal static void OnProjectItemRenamed(ProjectItem projectItem, string oldName) { FireHandler(EventKey.ProjectItemRenamed, projectItem, oldName); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSolutionParsed() { FireHandler(CodeRushEventKey.SolutionParsed, null, EventArgs.Empty); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSolutionWideAnalysisStarted() { FireHandler(CodeRushEventKey.SolutionWideAnalysisStarted, null, EventArgs.Empty); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSolutionWideAnalysisStopped() { FireHandler(CodeRushEventKey.SolutionWideAnalysisStopped, null, EventArgs.Empty); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSolutionWideAnalysisDone() { FireHandler(CodeRushEventKey.SolutionWideAnalysisDone, null, EventArgs.Empty); }
    }
}
