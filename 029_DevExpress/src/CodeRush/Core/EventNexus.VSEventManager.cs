using System;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Events;

namespace DevExpress.CodeRush.Core {
  /// <summary>The EventNexus is a CodeRush mechanism designed to overcome some of the limitations of Microsoft .NET events.  All CodeRush events are handled by the EventNexus.</summary>
  public static partial class EventNexus {
    internal static void OnFontAndColorPrefsChanged(EventArgs e) {
      // The EventArgs is wrapped in a one-element array. FireHandler passes the array elements to
      // subscribers as positional arguments.
      EventNexus.FireHandler(CodeRushEventKey.FontAndColorPrefsChanged, new object[] { e });
    }

    /// <summary>Occurs when colors or fonts change in the visual studio integrated environment.</summary>
    ///<seealso cref="AfterFontAndColorPrefsChanged">AfterFontAndColorPrefsChanged Event</seealso>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SimpleEventHandler FontAndColorPrefsChanged {
      add { AddHandler(CodeRushEventKey.FontAndColorPrefsChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.FontAndColorPrefsChanged, value); }
    }

    internal static void OnAfterFontAndColorPrefsChanged(EventArgs e) {
      // Raised separately from FontAndColorPrefsChanged under its own key, so the two lists of
      // subscribers are independent.
      EventNexus.FireHandler(CodeRushEventKey.AfterFontAndColorPrefsChanged, new object[] { e });
    }

    /// <summary>Occurs when colors or fonts change in the visual studio integrated environment.</summary>
    ///<seealso cref="FontAndColorPrefsChanged">FontAndColorPrefsChanged Event</seealso>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SimpleEventHandler AfterFontAndColorPrefsChanged {
      add { AddHandler(CodeRushEventKey.AfterFontAndColorPrefsChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterFontAndColorPrefsChanged, value); }
    }
    /// <summary>Fired when the current proejct has its structure changed. i.e. Items are added/removed.</summary>
    public static void OnStructureChanged(StructureChangedEventArgs ea) {
      // The args object is handed to every subscriber as is.
      EventNexus.FireHandler(CodeRushEventKey.StructureChanged, new object[] { ea });
    }
    /// <summary>Fired when the current proejct has its structure changed. i.e. Items are added/removed.</summary>
    public static event StructureChangedEventHandler StructureChanged {
      add { AddHandler(CodeRushEventKey.StructureChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.StructureChanged, value); }
    }

    /// <summary>Occurs before any cache update.</summary>
    ///<seealso cref="AfterCacheElementUpdate">AfterCacheElementUpdate Event</seealso>
    public static void OnBeforeCacheElementUpdate(CacheElementUpdateEventArgs ea) {
      // Pairs with OnAfterCacheElementUpdate. Both take the same CacheElementUpdateEventArgs type.
      EventNexus.FireHandler(CodeRushEventKey.BeforeCacheElementUpdate, new object[] { ea });
    }

    /// <summary>Occurs before any cache update.</summary>
    ///<seealso cref="AfterCacheElementUpdate">AfterCacheElementUpdate Event</seealso>
    public static event BeforeCacheElementUpdateEventHandler BeforeCacheElementUpdate {
      add { AddHandler(CodeRushEventKey.BeforeCacheElementUpdate, value); }
      remove { RemoveHandler(CodeRushEventKey.BeforeCacheElementUpdate, value); }
    }

    /// <summary>Occurs after any cache update.</summary>
    ///<seealso cref="BeforeCacheElementUpdate">BeforeCacheElementUpdate Event</seealso>
    public static void OnAfterCacheElementUpdate(CacheElementUpdateEventArgs ea) {
      // Fired under its own key with the same argument type as the Before event.
      EventNexus.FireHandler(CodeRushEventKey.AfterCacheElementUpdate, new object[] { ea });
    }

    /// <summary>Occurs after any cache update.</summary>
    ///<seealso cref="BeforeCacheElementUpdate">BeforeCacheElementUpdate Event</seealso>
    public static event AfterCacheElementUpdateEventHandler AfterCacheElementUpdate {
      add { AddHandler(CodeRushEventKey.AfterCacheElementUpdate, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterCacheElementUpdate, value); }
    }

    /// <summary>Fires when the parser completes the processing of a physical file.  WARNING: This event is in progress and may be removed or changed in a future release.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnProjectItemParsed(CacheElementUpdateEventArgs ea) {
      // Shares CacheElementUpdateEventArgs with the cache update events but is raised under a
      // separate key.
      EventNexus.FireHandler(CodeRushEventKey.ProjectItemParsed, new object[] { ea });
    }

    /// <summary>Fires when the parser completes the processing of a physical file.  WARNING: This event is in progress and may be removed or changed in a future release.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event ProjectItemParsedEventHandler ProjectItemParsed {
      add { AddHandler(CodeRushEventKey.ProjectItemParsed, value); }
      remove { RemoveHandler(CodeRushEventKey.ProjectItemParsed, value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnProjectItemLoaded(CacheElementUpdateEventArgs ea) {
      // Raised under its own key with CacheElementUpdateEventArgs.
      EventNexus.FireHandler(CodeRushEventKey.ProjectItemLoaded, new object[] { ea });
    }

    /// <summary>Fires when the parser completes the loading of a physical file.  WARNING: This event is in progress and may be removed or changed in a future release.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event ProjectItemLoadedEventHandler ProjectItemLoaded {
      add { AddHandler(CodeRushEventKey.ProjectItemLoaded, value); }
      remove { RemoveHandler(CodeRushEventKey.ProjectItemLoaded, value); }
    }
    internal static void OnAfterAddSolutionFiles(EventArgs e) {
      // The declared handler type is SolutionItemsChangedEventHandler, while the argument passed
      // here is typed only as EventArgs.
      EventNexus.FireHandler(CodeRushEventKey.AfterAddSolutionFiles, new object[] { e });
    }

    /// <summary>Fires when file items of the current solution are added.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SolutionItemsChangedEventHandler AfterAddSolutionFiles {
      add { AddHandler(CodeRushEventKey.AfterAddSolutionFiles, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterAddSolutionFiles, value); }
    }
    internal static void OnAfterRemoveSolutionFiles(EventArgs e) {
      EventNexus.FireHandler(CodeRushEventKey.AfterRemoveSolutionFiles, new object[] { e });
    }

    /// <summary>Fires when file items of the current solution are removed.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SolutionItemsChangedEventHandler AfterRemoveSolutionFiles {
      add { AddHandler(CodeRushEventKey.AfterRemoveSolutionFiles, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterRemoveSolutionFiles, value); }
    }
    internal static void OnAfterRenameSolutionFiles(EventArgs e) {
      // Subscribers use SolutionItemsRenamedEventHandler, and the single argument is forwarded as
      // given.
      EventNexus.FireHandler(CodeRushEventKey.AfterRenameSolutionFiles, new object[] { e });
    }

    /// <summary>Fires when file items are renamed for the current solution.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SolutionItemsRenamedEventHandler AfterRenameSolutionFiles {
      add { AddHandler(CodeRushEventKey.AfterRenameSolutionFiles, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterRenameSolutionFiles, value); }
    }
    internal static void OnAfterAddSolutionDirectories(EventArgs e) {
      EventNexus.FireHandler(CodeRushEventKey.AfterAddSolutionDirectories, new object[] { e });
    }

    /// <summary>Fires when the directories of the current solution are added.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SolutionItemsChangedEventHandler AfterAddSolutionDirectories {
      add { AddHandler(CodeRushEventKey.AfterAddSolutionDirectories, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterAddSolutionDirectories, value); }
    }
    internal static void OnAfterRemoveSolutionDirectories(EventArgs e) {
      EventNexus.FireHandler(CodeRushEventKey.AfterRemoveSolutionDirectories, new object[] { e });
    }

    /// <summary>Fires when the directories of the current solution are removed.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SolutionItemsChangedEventHandler AfterRemoveSolutionDirectories {
      add { AddHandler(CodeRushEventKey.AfterRemoveSolutionDirectories, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterRemoveSolutionDirectories, value); }
    }
    internal static void OnAfterRenameSolutionDirectories(EventArgs e) {
      EventNexus.FireHandler(CodeRushEventKey.AfterRenameSolutionDirectories, new object[] { e });
    }

    /// <summary>Fires when the directories of the current solution are renamed.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SolutionItemsRenamedEventHandler AfterRenameSolutionDirectories {
      add { AddHandler(CodeRushEventKey.AfterRenameSolutionDirectories, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterRenameSolutionDirectories, value); }
    }

    /// <summary>WARNING: This event is intended for internal use only. The signature is subject to changes at any time.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler<CodeIssuesCheckedEventArgs> CodeIssueChecked {
      // Only add and remove accessors are shown here, and subscribers are stored under
      // CodeRushEventKey.CodeIssueChecked.
      add { AddHandler(CodeRushEventKey.CodeIssueChecked, value); }
      remove { RemoveHandler(CodeRushEventKey.CodeIssueChecked, value); }
    }

    /// <summary>WARNING: This event is intended for internal use only. The signature is subject to changes at any time.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler<CodeIssueSuppressionChangedEventArgs> CodeIssueSuppressionChanged {
      add { AddHandler(CodeRushEventKey.CodeIssueSuppressionChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.CodeIssueSuppressionChanged, value); }
    }

    /// <summary>WARNING: This event is intended for internal use only. The signature is subject to changes at any time.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler<CodeIssuesCheckedEventArgs> FileChecked {
      // FileChecked uses the same argument type as CodeIssueChecked but is stored under a separate
      // key.
      add { AddHandler(CodeRushEventKey.FileChecked, value); }
      remove { RemoveHandler(CodeRushEventKey.FileChecked, value); }
    }

    /// <summary>WARNING: This event is intended for internal use only. The signature is subject to changes at any time.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler<ChangeCheckedEventArgs> ChangeChecked {
      add { AddHandler(CodeRushEventKey.ChangeChecked, value); }
      remove { RemoveHandler(CodeRushEventKey.ChangeChecked, value); }
    }

    /// <summary>DO NOT USE. This event is intended for internal use only. The signature is subject to changes at any time.</summary>
    public static event FilesInvalidatedAfterConfigurationChangeEventHandler FilesInvalidatedAfterConfigurationChange {
      add { AddHandler(CodeRushEventKey.FilesInvalidatedAfterConfigurationChange, value); }
      remove { RemoveHandler(CodeRushEventKey.FilesInvalidatedAfterConfigurationChange, value); }
    }

    /// <summary>Triggered when the solution wide analysis gets started (either when user hits Start button or due to some other code like configuration changes).</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler SolutionWideAnalysisStarted {
      add { AddHandler(CodeRushEventKey.SolutionWideAnalysisStarted, value); }
      remove { RemoveHandler(CodeRushEventKey.SolutionWideAnalysisStarted, value); }
    }

    /// <summary>Triggered when the solution wide analysis gets stopped (either when user hits Stop/Cleanup buttons).</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler SolutionWideAnalysisStopped {
      add { AddHandler(CodeRushEventKey.SolutionWideAnalysisStopped, value); }
      remove { RemoveHandler(CodeRushEventKey.SolutionWideAnalysisStopped, value); }
    }

    /// <summary>Triggered when the solution wide analysis completed execution (at least on one VS instance).</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler SolutionWideAnalysisDone {
      add { AddHandler(CodeRushEventKey.SolutionWideAnalysisDone, value); }
      remove { RemoveHandler(CodeRushEventKey.SolutionWideAnalysisDone, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event EventHandler CmdUIContextChanged {
      add { AddHandler(CodeRushEventKey.CmdUIContextChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.CmdUIContextChanged, value); }
    }

    internal static void OnCmdUIContextChanged() {
      // Handlers receive a null sender and EventArgs.Empty, so subscribers must not rely on the
      // sender.
      EventNexus.FireHandler(CodeRushEventKey.CmdUIContextChanged, new object[] { null, EventArgs.Empty });
    }
    
    /// <summary>Fires when the CodeRush text editor hint manager is updating and needs decoration.</summary>
    public static event DecorateLanguageElementEventHandler DecorateLanguageElement {
      // This event and the two decoration events below are keyed by EventKey rather than
      // CodeRushEventKey, so they live in a separate key set.
      add { AddHandler(EventKey.DecorateLanguageElement, value); }
      remove { RemoveHandler(EventKey.DecorateLanguageElement, value); }
    }

    /// <summary>Fires when the CodeRush text editor hint manager is updating and needs decoration.</summary>
    public static event DecorateCodeIssueEventHandler DecorateCodeIssue {
      add { AddHandler(EventKey.DecorateCodeIssue, value); }
      remove { RemoveHandler(EventKey.DecorateCodeIssue, value); }
    }

    /// <summary>Fires when the CodeRush text editor hint manager is updating and needs decoration.</summary>
    public static event DecorateEditorEventHandler DecorateEditor {
      add { AddHandler(EventKey.DecorateEditor, value); }
      remove { RemoveHandler(EventKey.DecorateEditor, value); }
    }

    /// <summary>Fires when a modal DevExpress dialog activated.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SimpleEventHandler ModalDialogActivated {
      // Keyed by EventKey. There is no raiser in this file.
      add { AddHandler(EventKey.ModalDialogActivated, value); }
      remove { RemoveHandler(EventKey.ModalDialogActivated, value); }
    }

    /// <summary>Fires when a modal DevExpress dialog deactivated.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event SimpleEventHandler ModalDialogDeActivated {
      add { AddHandler(EventKey.ModalDialogDeActivated, value); }
      remove { RemoveHandler(EventKey.ModalDialogDeActivated, value); }
    }

    /// <summary>Fires after the element is parsed but before the element is removed from the cache.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event ProjectElementEventHandler BeforeProjectElementRemove {
      // Subscribers run before the element leaves the cache, so the element is still reachable
      // from the handler.
      add { AddHandler(EventKey.BeforeProjectElementRemove, value); }
      remove { RemoveHandler(EventKey.BeforeProjectElementRemove, value); }
    }

    /// <summary>Fires when the mouse enters a replaceable piece of code while the alt key is pressed.</summary>
    public static event EventHandler<ReplacementStateChangedEventArgs> ReplacementStateChanged {
      add { AddHandler(EventKey.ReplacementStateChanged, value); }
      remove { RemoveHandler(EventKey.ReplacementStateChanged, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnFeatureAdvising(FeatureAdvisingEventArgs ea) {
      EventNexus.FireHandler(CodeRushEventKey.FeatureAdvising, new object[] { ea });
    }
    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event FeatureAdvisingEventHandler FeatureAdvising {
      add { AddHandler(CodeRushEventKey.FeatureAdvising, value); }
      remove { RemoveHandler(CodeRushEventKey.FeatureAdvising, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnBeforeFeatureAdvise() {
      // No arguments are supplied, matching a handler signature that takes none.
      EventNexus.FireHandler(CodeRushEventKey.BeforeFeatureAdvise);
    }
    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event BeforeFeatureAdviseEventHandler BeforeFeatureAdvise {
      add { AddHandler(CodeRushEventKey.BeforeFeatureAdvise, value); }
      remove { RemoveHandler(CodeRushEventKey.BeforeFeatureAdvise, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnAfterFeatureAdvise() {
      // Fired without arguments, like BeforeFeatureAdvise.
      EventNexus.FireHandler(CodeRushEventKey.AfterFeatureAdvise);
    }
    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event AfterFeatureAdviseEventHandler AfterFeatureAdvise {
      add { AddHandler(CodeRushEventKey.AfterFeatureAdvise, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterFeatureAdvise, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnMSPPTQuickFindUpdated() {
      // Fired without arguments.
      EventNexus.FireHandler(CodeRushEventKey.MSPPTQuickFindUpdated);
    }
    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event MSPPTQuickFindUpdatedEventHandler MSPPTQuickFindUpdated {
      add { AddHandler(CodeRushEventKey.MSPPTQuickFindUpdated, value); }
      remove { RemoveHandler(CodeRushEventKey.MSPPTQuickFindUpdated, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnBeforeActionExecute(ExecuteEventArgs ea) {
      // Subscribers can tell which action is starting from ExecuteEventArgs.CommandName.
      EventNexus.FireHandler(CodeRushEventKey.BeforeActionExecute, new object[] { ea });
    }
    /// <summary>Fires when a CodeRush or Refactor! Pro action is executed. In the handler of this event, check the ExecuteEventArgs.CommandName value, to determine which action is launched.</summary>
    public static event CommandExecuteEventHandler BeforeActionExecute {
      add { AddHandler(CodeRushEventKey.BeforeActionExecute, value); }
      remove { RemoveHandler(CodeRushEventKey.BeforeActionExecute, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnAfterActionExecute(ExecuteEventArgs ea) {
      // Raised with the same ExecuteEventArgs type as BeforeActionExecute.
      EventNexus.FireHandler(CodeRushEventKey.AfterActionExecute, new object[] { ea });
    }
    /// <summary>Fires when a CodeRush or Refactor! Pro action is executed. In the handler of this event, check the ExecuteEventArgs.CommandName value, to determine which action is launched.</summary>
    public static event CommandExecuteEventHandler AfterActionExecute {
      add { AddHandler(CodeRushEventKey.AfterActionExecute, value); }
      remove { RemoveHandler(CodeRushEventKey.AfterActionExecute, value); }
    }

    /// <summary>Fires when one of Rush's 'color' settings change.</summary>
    public static event ColorSettingsChangedEventHandler ColorSettingsChanged {
      add { AddHandler(CodeRushEventKey.ColorSettingsChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.ColorSettingsChanged, value); }
    }

    /// <summary> Fires when Visual C++(TM) Editor Context is activated in the Visual Studio IDE  </summary>
    public static void OnVCProjectContextActivated() {
      // Fired with EventArgs.Empty as the only argument, matching SimpleEventHandler.
      EventNexus.FireHandler(CodeRushEventKey.VCProjectContextActivated, new object[] { EventArgs.Empty });
    }

    /// <summary> Fires when Visual C++(TM) Editor Context is activated in the Visual Studio IDE  </summary>
    public static event SimpleEventHandler VCProjectContextActivated {
      add { AddHandler(CodeRushEventKey.VCProjectContextActivated, value); }
      remove { RemoveHandler(CodeRushEventKey.VCProjectContextActivated, value); }
    }

    /// <summary> Fires when Visual Basic Editor Context is activated in the Visual Studio IDE  </summary>
    public static void OnVBProjectContextActivated() {
      EventNexus.FireHandler(CodeRushEventKey.VBProjectContextActivated, new object[] { EventArgs.Empty });
    }

    /// <summary> Fires when Visual Basic Editor Context is activated in the Visual Studio IDE  </summary>
    public static event SimpleEventHandler VBProjectContextActivated {
      add { AddHandler(CodeRushEventKey.VBProjectContextActivated, value); }
      remove { RemoveHandler(CodeRushEventKey.VBProjectContextActivated, value); }
    }

    /// <summary> Fires when Web Editor Context is activated in the Visual Studio IDE </summary>
    public static void OnWebProjectContextActivated() {
      EventNexus.FireHandler(CodeRushEventKey.WebProjectContextActivated, new object[] { EventArgs.Empty });
    }

    /// <summary> Fires when Web Editor Context is activated in the Visual Studio IDE  </summary>
    public static event SimpleEventHandler WebProjectContextActivated {
      add { AddHandler(CodeRushEventKey.WebProjectContextActivated, value); }
      remove { RemoveHandler(CodeRushEventKey.WebProjectContextActivated, value); }
    }

    /// <summary> Fires when CPS-based project Editor Context is activated in the Visual Studio IDE  </summary>
    public static void OnCPSProjectContextActivated() {
      EventNexus.FireHandler(CodeRushEventKey.CPSProjectContextActivated, new object[] { EventArgs.Empty });
    }

    /// <summary> Fires when CPS-based project Editor Context is activated in the Visual Studio IDE  </summary>
    public static event SimpleEventHandler CPSProjectContextActivated {
      add { AddHandler(CodeRushEventKey.CPSProjectContextActivated, value); }
      remove { RemoveHandler(CodeRushEventKey.CPSProjectContextActivated, value); }
    }

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea) {
      // The raiser is hidden from editors, while the event itself stays browsable.
      EventNexus.FireHandler(CodeRushEventKey.HintsAppearanceChanged, new object[] { ea });
    }

    /// <summary>*** Intended for internal use only ***</summary>
    public static event HintsAppearanceChangedEventHandler HintsAppearanceChanged {
      add { AddHandler(CodeRushEventKey.HintsAppearanceChanged, value); }
      remove { RemoveHandler(CodeRushEventKey.HintsAppearanceChanged, value); }
    }

    /// <summary>Fires after CodeRush has generated a delegate method (prior to the MethodBodyAnchor having focus). Can be used to alter the generated method.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void OnDelegateMethodGenerated(DelegateMethodGeneratedEventArgs ea) {
      // The args are passed by reference, so changes subscribers make to the generated method are
      // visible to the caller afterwards.
      EventNexus.FireHandler(CodeRushEventKey.DelegateMethodGenerated, new object[] { ea });
    }

    /// <summary>Fires after CodeRush has generated a delegate method (prior to the MethodBodyAnchor having focus). Can be used to alter the generated method.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static event DelegateMethodGeneratedEventHandler DelegateMethodGenerated {
      add { AddHandler(CodeRushEventKey.DelegateMethodGenerated, value); }
      remove { RemoveHandler(CodeRushEventKey.DelegateMethodGenerated, value); }
    }    

    /// <summary>*** Intended for internal use only ***</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool DelegateMethodGeneratedHasHandler {
      get { return HandlerAssigned(217); }
    }

    /// <summary>All internal CodeRush packages are loaded. Occurs when both Visual Studio and CodeRush are completely initialized.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use OnZenmeRixLoaded")]
    public static void OnCodeRushLoaded() {
      // No argument array is passed. DefaultHandler subscribers get no event data.
      EventNexus.FireHandler(CodeRushEventKey.CodeRushLoaded, null);
    }

    /// <summary>All internal CodeRush packages are loaded. Occurs when both Visual Studio and CodeRush are completely initialized.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use ZenmeRixLoaded event")]
    public static event DefaultHandler CodeRushLoaded {
      // Routes through the same key as OnCodeRushLoaded, so subscribers added here are invoked
      // with no arguments.
      add { EventNexus.AddHandler(CodeRushEventKey.CodeRushLoaded, value); }
      remove { EventNexus.RemoveHandler(CodeRushEventKey.CodeRushLoaded, value); }
    }

    /// <summary>Fires before a Visual Studio command is executed.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use CommandExecuting event")]
    public static event BeforeExecuteEventHandler BeforeCommandExecute {
      add {
        // The Visual Studio command sink must be hooked before the handler is stored, or the
        // handler would never be called.
        EventNexus.EnsureVSEventGroup(VSEventGroup.Command);
        // Passing the group ties this handler to the Command event group.
        EventNexus.AddHandler(CodeRushEventKey.BeforeCommandExecute, VSEventGroup.Command, value);
      }
      remove {
        // Removing also ensures the group, so the sink is created and enabled even if no handler
        // was ever added.
        EventNexus.EnsureVSEventGroup(VSEventGroup.Command);
        EventNexus.RemoveHandler(CodeRushEventKey.BeforeCommandExecute, value);
      }
    }
    /// <summary>Fires after a Visual Studio command is executed.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use CommandExecuted event")]
    public static event AfterExecuteEventHandler AfterCommandExecute {
      add {
        // The command sink is hooked first so AfterCommandExecute handlers receive events as soon
        // as they are added.
        EventNexus.EnsureVSEventGroup(VSEventGroup.Command);
        EventNexus.AddHandler(CodeRushEventKey.AfterCommandExecute, VSEventGroup.Command, value);
      }
      remove {
        // Like BeforeCommandExecute, removal also ensures the Command group is enabled.
        EventNexus.EnsureVSEventGroup(VSEventGroup.Command);
        EventNexus.RemoveHandler(CodeRushEventKey.AfterCommandExecute, value);
      }
    }


    private partial class VSEventManager {
      /// <summary>
      /// Base for one group of Visual Studio automation events. Subclasses supply Start/Stop to
      /// attach and detach handlers and a Name used in log messages.
      /// </summary>
      private abstract class VSEventSink {
        private bool m_Enabled;

        /// <summary>
        /// Failures while hooking are logged and swallowed so one broken Visual Studio event source
        /// does not stop the caller from enabling others.
        /// </summary>
        private void InnerStart() {
          try {
            Start();
          }
          catch (Exception ex) {
            LogBase<Log>.SendException(string.Format("An exception was thrown while hooking Visual Studio's '{0}' events.", Name), ex);
          }
        }
        /// <summary>
        /// Unhooking failures are logged and swallowed, which lets DisableAll continue through the
        /// remaining sinks.
        /// </summary>
        private void InnerStop() {
          try {
            Stop();
          }
          catch (Exception ex) {
            LogBase<Log>.SendException(string.Format("An exception was thrown while unhooking Visual Studio's '{0}' events.", Name), ex);
          }
        }
        protected abstract void Start();
        protected abstract void Stop();
        protected abstract string Name { get; }
        public bool Enabled {
          get { return m_Enabled; }
          // Setting the same value twice does nothing, so Start and Stop each run at most once per
          // change of state.
          set {
            if (value == m_Enabled)
              return;
            // The flag is stored before Start or Stop runs. A Start that throws still leaves
            // Enabled true, and setting it to true again will not retry Start.
            m_Enabled = value;
            if (m_Enabled)
              InnerStart();
            else
              InnerStop();
          }
        }
      }
      private class BuildEventSink : VSEventSink {
        /// <summary>
        /// Holds the BuildEvents object that the sink attaches to.
        /// </summary>
        private EnvDTE.BuildEvents m_BuildEvents;
        void ehOnBuildBegin(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action) {
          // The idle timer is held off for the whole build. It resumes only in ehOnBuildDone, so
          // the two must stay paired.
          CodeRush.EditorIdleMonitor.DisableIdleTimer();
          EventNexus.FireHandler(EventKey.BuildBegin, new object[] { scope, action });
        }
        void ehOnBuildDone(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action) {
          // Handlers run before the idle timer resumes, so BuildDone subscribers still see the
          // timer disabled.
          EventNexus.FireHandler(EventKey.BuildDone, new object[] { scope, action });
          CodeRush.EditorIdleMonitor.ResumeIdleTimer();
        }
        void ehOnBuildProjConfigBegin(string project, string projectConfig, string platform, string solutionConfig) {
          // Arguments are forwarded in the order Visual Studio delivers them. BuildProjectBegin
          // handlers depend on this positional order.
          EventNexus.FireHandler(EventKey.BuildProjectBegin, new object[] { project, projectConfig, platform, solutionConfig });
        }
        void ehOnBuildProjConfigDone(string project, string projectConfig, string platform, string solutionConfig, bool success) {
          // Same positional order as BuildProjectBegin, with the success flag appended last.
          EventNexus.FireHandler(EventKey.BuildProjectDone, new object[] { project, projectConfig, platform, solutionConfig, success });
        }
        protected override string Name { get { return "Build"; } }
        protected override void Start() {
          m_BuildEvents = CodeRush.ApplicationObject.Events.BuildEvents;
          m_BuildEvents.OnBuildBegin += ehOnBuildBegin;
          m_BuildEvents.OnBuildDone += ehOnBuildDone;
          m_BuildEvents.OnBuildProjConfigBegin += ehOnBuildProjConfigBegin;
          m_BuildEvents.OnBuildProjConfigDone += ehOnBuildProjConfigDone;
        }
        protected override void Stop() {
          if (m_BuildEvents == null)
            return;
          m_BuildEvents.OnBuildBegin -= ehOnBuildBegin;
          m_BuildEvents.OnBuildDone -= ehOnBuildDone;
          m_BuildEvents.OnBuildProjConfigBegin -= ehOnBuildProjConfigBegin;
          m_BuildEvents.OnBuildProjConfigDone -= ehOnBuildProjConfigDone;
          m_BuildEvents = null;
        }
      }

      private partial class CommandEventSink : VSEventSink {
        /// <summary>
        /// Holds the CommandEvents object that the sink attaches to.
        /// </summary>
        private EnvDTE.CommandEvents m_CommandEvents;
        private static bool IsFilteredCommand(string guid, int id) {
          // An empty name means the guid/id pair is not a known command, and such commands are
          // never filtered.
          string name = DevExpress.ZenmeRix.Interop.VisualStudioCommands.GetCommandName(new Guid(guid), (uint)id);
          if (name == String.Empty)
            return false;
          // Array.BinarySearch needs this list sorted in the default string order. New names must
          // be inserted in sorted position, or lookups can miss them.
          string[] commands = new string[] { "File.Close", "File.CloseSolution", "File.OpenFile", "File.OpenProject", "View.FullScreen", "View.ViewCode" };
          int idx = Array.BinarySearch<string>(commands, name);
          return idx >= 0;
        }
        protected override string Name { get { return "Command"; } }
        /// <summary>
        /// An empty guid and id 0 ask the IDE for the events of every command.
        /// </summary>
        protected override void Start() {
          m_CommandEvents = CodeRush.ApplicationObject.Events.get_CommandEvents("{00000000-0000-0000-0000-000000000000}", 0);
          m_CommandEvents.BeforeExecute += ehBeforeExecute;
          m_CommandEvents.AfterExecute += ehAfterExecute;
        }
        protected override void Stop() {
          if (m_CommandEvents == null)
            return;
          m_CommandEvents.BeforeExecute -= ehBeforeExecute;
          m_CommandEvents.AfterExecute -= ehAfterExecute;
          m_CommandEvents = null;
        }
      }
      private object[] m_EventSinks;
      /// <summary>
      /// The sink table is filled at construction, so EnsureEventGroup and DisableAll always find
      /// an array.
      /// </summary>
      public VSEventManager() {
        InitializeEventSinks();
      }
      internal void FireSolutionOpened() {
        // Returns without error when the table has not been set up.
        if (m_EventSinks == null)
          return;
        // Until the Solution group has been ensured, this slot still holds a Type, so the cast
        // yields null and no solution-opened notification is raised.
        VSEventManager.SolutionEventSink obj = m_EventSinks[(int)VSEventGroup.Solution] as VSEventManager.SolutionEventSink;
        if (obj == null)
          return;
        obj.FireSolutionOpened();
      }
      private void InitializeEventSinks() {
        // The array is indexed by casting VSEventGroup values to int. That only works while the
        // enum values run from 0 with no gaps, so that its length covers every member.
        m_EventSinks = new object[Enum.GetValues(typeof(VSEventGroup)).Length];
        m_EventSinks[(int)VSEventGroup.Build] = typeof(BuildEventSink);
        m_EventSinks[(int)VSEventGroup.Command] = typeof(CommandEventSink);
        m_EventSinks[(int)VSEventGroup.Debugger] = typeof(DebuggerEventSink);
        m_EventSinks[(int)VSEventGroup.Document] = typeof(DocumentEventSink);
        m_EventSinks[(int)VSEventGroup.DTE] = typeof(DTEEventSink);
        m_EventSinks[(int)VSEventGroup.Find] = typeof(FindEventSink);
        m_EventSinks[(int)VSEventGroup.MiscellaneousFile] = typeof(MiscellaneousFileEventSink);
        m_EventSinks[(int)VSEventGroup.OutputWindow] = typeof(OutputWindowEventSink);
        m_EventSinks[(int)VSEventGroup.ProjectItem] = typeof(ProjectItemEventSink);
        m_EventSinks[(int)VSEventGroup.Selection] = typeof(SelectionEventSink);
        m_EventSinks[(int)VSEventGroup.Solution] = typeof(SolutionEventSink);
        m_EventSinks[(int)VSEventGroup.SolutionItem] = typeof(SolutionItemEventSink);
        m_EventSinks[(int)VSEventGroup.TextEditor] = typeof(TextEditorEventSink);
        m_EventSinks[(int)VSEventGroup.Window] = typeof(WindowEventSink);
        m_EventSinks[(int)VSEventGroup.VSCoreSolution] = typeof(VSCoreSolutionEventSink);
      }
      public void EnsureEventGroup(VSEventGroup group) {
        int idx = (int)group;
        // A group value outside the array is ignored without any error.
        if (idx < 0 || idx >= m_EventSinks.Length)
          return;
        // Each slot starts out holding a Type and is swapped for an instance the first time its
        // group is requested. Sinks are therefore only built and hooked into Visual Studio when
        // some subscriber needs them.
        Type t = m_EventSinks[idx] as Type;
        if (t != null)
          m_EventSinks[idx] = Activator.CreateInstance(t);
        VSEventSink sink = m_EventSinks[idx] as VSEventSink;
        // After the swap above, every non-null slot that was requested holds a VSEventSink.
        // Enabling it runs Start only on the first call.
        sink.Enabled = true;
      }
      public void DisableAll() {
        for (int i = 0; i < m_EventSinks.Length; i++) {
          // Slots that still hold a Type were never started, so the cast skips them. Disabled
          // sinks keep their instance in the slot, and a later EnsureEventGroup re-enables that
          // same object rather than creating a new one.
          VSEventSink sink = m_EventSinks[i] as VSEventSink;
          if (sink != null)
            sink.Enabled = false;
        }
      }
    }
  }
}
