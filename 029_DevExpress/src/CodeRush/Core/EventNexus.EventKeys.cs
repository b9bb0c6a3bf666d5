/*
 * Declares numeric keys for events, nested in the static partial class EventNexus: EventKey and
 * CodeRushEventKey list events by name, and VSEventGroup lists event groups. No member after the
 * first of each enum has an explicit value, so each member takes the previous value plus one and
 * the order of declaration fixes every number. Inserting or removing a member therefore shifts
 * every later value.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public static partial class EventNexus
    {
        /// <summary>
        /// EditorBrowsable Never hides the enum from IntelliSense completion lists in other
        /// projects; code can still name and use it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum EventKey
        {
            /// <summary>
            /// Counting starts at 0, so BuildDone is 1, DebuggerContextChanged is 4 and
            /// DocumentClosing is 14.
            /// </summary>
            BuildBegin = 0,
            BuildDone,
            BuildProjectBegin,
            BuildProjectDone,
            DebuggerContextChanged,
            DebuggerEnterBreakMode,
            DebuggerEnterDesignMode,
            DebuggerEnterRunMode,
            DebuggerExceptionNotHandled,
            DebuggerExceptionThrown,
            /// <summary>
            /// The DTE keys take the values 10 to 13.
            /// </summary>
            DTEModeChanged,
            DTEBeginShutdown,
            DTEMacrosRuntimeReset,
            DTEStartupComplete,
            /// <summary>
            /// DocumentClosing and the three document keys after it also appear in
            /// CodeRushEventKey. The two enums are separate types with different values, so
            /// EventKey.DocumentClosing (14) and CodeRushEventKey.DocumentClosing (5) cannot be
            /// compared without a cast.
            /// </summary>
            DocumentClosing,
            DocumentOpened,
            DocumentOpening,
            DocumentSaved,
            FindDone,
            MiscFileAdded,
            MiscFileRemoved,
            MiscFileRenamed,
            OutputWindowPaneAdded,
            OutputWindowPaneClearing,
            OutputWindowPaneUpdated,
            /// <summary>
            /// ProjectItemAdded is 25, and the Solution keys after it run from SolutionAfterClosing
            /// at 29 to SolutionItemRenamed at 39.
            /// </summary>
            ProjectItemAdded,
            ProjectItemRemoved,
            ProjectItemRenamed,
            ProjectSelectionChange,
            SolutionAfterClosing,
            SolutionBeforeClosing,
            SolutionOpened,
            SolutionProjectAdded,
            SolutionProjectRemoved,
            SolutionProjectRenamed,
            SolutionQueryClose,
            SolutionRenamed,
            SolutionItemAdded,
            SolutionItemRemoved,
            SolutionItemRenamed,
            TextEditorLineChanged,
            WindowActivated,
            WindowClosing,
            WindowCreated,
            WindowMoved,
            /// <summary>
            /// FarCacheChanged is 45 and FarCacheInSync is 46, and the Decorate keys follow at 47
            /// to 49.
            /// </summary>
            FarCacheChanged,
            FarCacheInSync,
            DecorateLanguageElement,
            DecorateCodeIssue,
            DecorateEditor,
            ModalDialogActivated,
            ModalDialogDeActivated,
            BeforeProjectElementRemove,
            ReplacementStateChanged,
            FileChanged,
            /// <summary>
            /// The last member, SolutionOpenedEventFired, gets 55, so EventKey spans 0 to 55 with
            /// no gaps.
            /// </summary>
            SolutionOpenedEventFired
        }

        /// <summary>
        /// VSEventGroup has no hiding attribute, so unlike the other two enums it shows in
        /// completion lists; Build is 0 and VSCoreSolution, the last member, is 14.
        /// </summary>
        public enum VSEventGroup
        {
            Build,
            Command,
            Debugger,
            Document,
            DTE,
            Find,
            MiscellaneousFile,
            OutputWindow,
            ProjectItem,
            Selection,
            Solution,
            SolutionItem,
            TextEditor,
            Window,
            VSCoreSolution
        }

        /// <summary>
        /// Like EventKey, this enum is hidden from completion lists; its numbering is independent
        /// of EventKey, and both start at 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum CodeRushEventKey
        {
            /// <summary>
            /// CaretMoved is 0 and SelectionChanged is 1. Each member adds one, so DocumentClosing
            /// lands on 5 and EditorCharacterCancelled on 94.
            /// </summary>
            CaretMoved = 0,
            SelectionChanged,
            ClipboardChanged,
            BeforeCommandExecute,
            AfterCommandExecute,
            DocumentClosing,
            DocumentOpened,
            DocumentOpening,
            DocumentRenamed,
            DocumentSaved,
            InternalDocumentActivated,
            InternalDocumentDeactivated,
            DocumentActivated,
            DocumentDeactivated,
            InternalTextDocumentActivated,
            InternalTextDocumentDeactivated,
            TextDocumentActivated,
            TextDocumentDeactivated,
            TextDocumentReloaded,
            InternalEditorFontChanged,
            EditorFontChanged,
            EditorIdle,
            /// <summary>
            /// The editor mouse keys run consecutively from EditorMouseEnter at 22 to
            /// EditorMouseWheel at 29.
            /// </summary>
            EditorMouseEnter,
            EditorMouseLeave,
            EditorMouseHover,
            EditorMouseDown,
            EditorMouseDoubleClick,
            EditorMouseUp,
            EditorMouseMove,
            EditorMouseWheel,
            EditorSizeChanged,
            EditorZoomLevelChanged,
            CreateTile,
            EditorValidateClipRegion,
            EditorValidateLanguageElementClipRegion,
            EditorPaint,
            EditorPaintForeground,
            EditorPaintBackground,
            EditorScrolled,
            EditorSetCursor,
            EditorMappingChanged,
            /// <summary>
            /// CodeRushLoaded is 41, and the four Hook window keys after it take 42 to 45.
            /// </summary>
            CodeRushLoaded,
            HookWindowActivate,
            HookWindowCreate,
            HookWindowDestroy,
            HookWindowSetFocus,
            IntellisenseActivated,
            IntellisenseCollectingCompletions,
            IntellisenseCompletionCommit,
            IntellisenseSessionDismissed,
            IntellisenseDeactivated,
            IntellisensePresenterCreating,
            TipWindowActivated,
            TipWindowDeactivated,
            DesignerActivated,
            DesignerDeactivated,
            DesignerCreated,
            DesignerClosing,
            TextViewCreated,
            TextViewActivated,
            TextViewDeactivated,
            MenuActivated,
            MenuDeactivated,
            MarkerDropped,
            MarkerCollected,
            GetAutoDeclareInfo,
            BeforeAutoDeclare,
            ShortcutsHintShow,
            ShortcutsHintHide,
            BeforeParse,
            AfterParse,
            AfterPreprocessMacro,
            ProcessTemplateExpansion,
            BeforeTemplateExpand,
            AfterTemplateExpand,
            KeyPressed,
            KeyDown,
            KeyUp,
            ModifierKeyStateChanged,
            LockKeyStateChanged,
            OptionsChanged,
            DocumentExtensionChanged,
            DocumentLanguageChanged,
            /// <summary>
            /// PreTextChanged is 83, and the next four text change keys take 84 to 87.
            /// </summary>
            PreTextChanged,
            TextChanged,
            PreliminaryTextChangeCommit,
            FinalTextChangeCommit,
            PostTextChanged,
            EditorPaintLanguageElement,
            EditorPaintString,
            EditorPaintComment,
            EditorPaintXmlDocComment,
            EditorCharacterTyping,
            EditorCharacterTyped,
            EditorCharacterCancelled,
            /// <summary>
            /// An attribute on a member only hides that member from completion lists and takes no
            /// value of its own, so TemplateUndoContextOpened is 95 and the hidden run ends with
            /// TextExpansionsFinished at 102.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            TemplateUndoContextOpened,
            [EditorBrowsable(EditorBrowsableState.Never)]
            TemplateUndoContextClosing,
            [EditorBrowsable(EditorBrowsableState.Never)]
            ParserSuspended,
            [EditorBrowsable(EditorBrowsableState.Never)]
            ParserResumed,
            [EditorBrowsable(EditorBrowsableState.Never)]
            BeforeTextExpansion,
            [EditorBrowsable(EditorBrowsableState.Never)]
            AfterTextExpansion,
            [EditorBrowsable(EditorBrowsableState.Never)]
            TextExpansionsStarted,
            [EditorBrowsable(EditorBrowsableState.Never)]
            TextExpansionsFinished,
            /// <summary>
            /// CodeRushStateChanged follows the hidden run at 103, and values then climb one per
            /// member to VsTextEditPaneDestroy at 182.
            /// </summary>
            CodeRushStateChanged,
            VisualStudioDeactivated,
            VisualStudioActivated,
            ReferenceAdded,
            ReferenceChanged,
            ReferenceRemoved,
            ImportAdded,
            ImportRemoved,
            UndoExecuting,
            UndoExecuted,
            RedoExecuting,
            RedoExecuted,
            RegionsCollapsed,
            RegionsExpanded,
            LanguageElementActivated,
            GetAvailableShortcuts,
            PopupMemberMenu,
            LinkedIdentifierActivated,
            LinkedIdentifierDeactivated,
            LinkedIdentifierItemActivated,
            LinkedIdentifierItemDeactivated,
            LinkedIdentifierChanged,
            LinkedIdentifierCommitted,
            LinkedIdentifierDispose,
            RefactoringActivated,
            RefactoringDeactivated,
            BeforeContentProviderExecuted,
            ContentProviderExecuted,
            AchievementChanged,
            AchievementCheckEnabled,
            AchievementCheckDisabled,
            CriteriaUpdated,
            MenuShown,
            MenuHidden,
            MenuItemFocused,
            FeatureInvoked,
            SolutionConfigurationChanged,
            PreFilterKeyPressedEvent,
            SmartTagShowing,
            SmartTagHiding,
            SmartTagMenuHiding,
            LanguageOptionsChanged,
            SetNewOptionPage,
            SolutionParsed,
            ProjectParsed,
            /// <summary>
            /// The TextBuffer keys take 148 to 155, from TextBufferAdded to
            /// TextBufferChangesCommitted.
            /// </summary>
            TextBufferAdded,
            TextBufferRemoved,
            TextBufferRemoving,
            TextBufferChanging,
            TextBufferChanged,
            TextBufferChangeCancelled,
            TextBufferRenamed,
            TextBufferChangesCommitted,
            UndoActionExecuting,
            UndoActionExecuted,
            UndoActionCancelled,
            RedoActionExecuting,
            RedoActionExecuted,
            RedoActionCancelled,
            TextFieldActivated,
            TextFieldDeactivated,
            TextFieldChanged,
            TextFieldCommitted,
            TextFieldDeleted,
            AllTextFieldsCommitted,
            /// <summary>
            /// CommandExecuting (168) and CommandExecuted (169) are separate keys from
            /// BeforeCommandExecute (3) and AfterCommandExecute (4).
            /// </summary>
            CommandExecuting,
            CommandExecuted,
            AfterAddSolutionFiles,
            AfterRemoveSolutionFiles,
            AfterRenameSolutionFiles,
            AfterAddSolutionDirectories,
            AfterRemoveSolutionDirectories,
            AfterRenameSolutionDirectories,
            SolutionBuildStarting,
            SolutionBuildDone,
            /// <summary>
            /// ZenmeRixLoaded is 178, and ZenmeRixLoadedEventFired, a separate member declared
            /// later, is 204.
            /// </summary>
            ZenmeRixLoaded,
            ZenmeRixUnloading,
            VsTextEditPaneCreate,
            VsTextEditPaneBeforeDestroy,
            VsTextEditPaneDestroy,
            /// <summary>
            /// The hidden members from here on keep the count running: FontAndColorPrefsChanged is
            /// 183, CodeIssueChecked is 192 and ProjectConfigurationChanged is 201.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            FontAndColorPrefsChanged,
            [EditorBrowsable(EditorBrowsableState.Never)]
            AfterFontAndColorPrefsChanged,
            EditorContextMenuShowing,
            BeforeCheckRefactoringAvailability,
            AfterCheckRefactoringAvailability,
            ActiveLanguageChanged,
            StructureChanged,
            BeforeCacheElementUpdate,
            AfterCacheElementUpdate,
            [EditorBrowsable(EditorBrowsableState.Never)]
            CodeIssueChecked,
            [EditorBrowsable(EditorBrowsableState.Never)] 
            FileChecked,
            [EditorBrowsable(EditorBrowsableState.Never)]
            ChangeChecked,
            [EditorBrowsable(EditorBrowsableState.Never)]
            SolutionWideAnalysisStarted,
            [EditorBrowsable(EditorBrowsableState.Never)]
            SolutionWideAnalysisStopped,
            [EditorBrowsable(EditorBrowsableState.Never)]
            SolutionWideAnalysisDone,
            [EditorBrowsable(EditorBrowsableState.Never)]
            CodeIssueSuppressionChanged,
            [EditorBrowsable(EditorBrowsableState.Never)]
            ProjectItemParsed,
            [EditorBrowsable(EditorBrowsableState.Never)]
            ProjectItemLoaded,
            [EditorBrowsable(EditorBrowsableState.Never)]
            ProjectConfigurationChanged,
            DocumentSetText,
            FilesInvalidatedAfterConfigurationChange,
            ZenmeRixLoadedEventFired,
            FeatureAdvising,
            BeforeFeatureAdvise,
            AfterFeatureAdvise,
            /// <summary>
            /// MSPPTQuickFindUpdated is 208 and stays hidden, while the members after it up to
            /// HintsAppearanceChanged are visible.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            MSPPTQuickFindUpdated,
            BeforeActionExecute,
            AfterActionExecute,
            ColorSettingsChanged,
            /// <summary>
            /// The four ProjectContextActivated keys take 212 to 215 in the declared order.
            /// </summary>
            VCProjectContextActivated,
            VBProjectContextActivated,
            WebProjectContextActivated,
            CPSProjectContextActivated,
            HintsAppearanceChanged,
            [EditorBrowsable(EditorBrowsableState.Never)]
            DelegateMethodGenerated,
            OptionsClosed,
            OptionsActivated,
            OptionsDeactivated,
            CmdUIContextChanged,
            /// <summary>
            /// VSThemeChanged, the last member, is 222, so CodeRushEventKey spans 0 to 222 without
            /// gaps; appending new keys here leaves every earlier value unchanged.
            /// </summary>
            VSThemeChanged
        }
    }
}
