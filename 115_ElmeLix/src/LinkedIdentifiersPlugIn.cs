/*
 * Keeps linked identifiers (groups of text ranges that are edited together), nav links and nav
 * fields working in the active text document. Each document gets one LinkedIdentifierStorage,
 * attached to its Storage. Document activation events set _ActiveStorage and _ActiveTextDocument,
 * and caret, selection, undo, redo and break commands call CheckActive. CheckActive finds which
 * links entered or left the active set, applies deferred propagations, commits, raises events and
 * refreshes hints and adornments. An edit is tracked in three steps: TextBufferChanging records
 * the link under the edit, TextChanged handles deletions, and PostTextChanged copies the edited
 * link's text to its peers. The Link, TypeLink, TextLink, TagLink and PrimaryLink text commands
 * create links during a template expansion, and nesting counters keep the plug-in's own edits from
 * being treated as user edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
using static DevExpress.ZenmeRix.Localization.UI;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
    public partial class LinkedIdentifiersPlugIn : StandardPlugIn, ILinkedIdentifierEngine
    {
        #region NamingConventions

        /// <summary>
        /// Action names of the nav-field actions and hint rows; ValidateRowsVisibility hides rows
        /// with these names while a nav link is active.
        /// </summary>
        private const string STR_NavFieldNext = "NavFieldNext";
        private const string STR_NavFieldPrevious = "NavFieldPrevious";
        private const string STR_NavFieldCommit = "NavFieldCommit";
        private const string STR_NavFieldCancel = "NavFieldCancel";

        /// <summary>
        /// Action names of the nav-link actions and hint rows; ValidateRowsVisibility hides rows
        /// with these names while a nav field is active.
        /// </summary>
        private const string STR_NavLinkAccept = "NavLinkAccept";
        private const string STR_NavLinkAcceptAll = "NavLinkAcceptAll";
        private const string STR_NavLinkNext = "NavLinkNext";
        private const string STR_NavLinkPrevious = "NavLinkPrevious";

        /// <summary>
        /// Description of the parent undo unit that groups a propagating edit, opened in
        /// PrepareForTextInsertion.
        /// </summary>
        private const string UNDO_DESCRIPTION = "Linked identifier change";
        /// <summary>
        /// Key under which a document's LinkedIdentifierStorage is attached to
        /// TextDocument.Storage, so each document keeps its own links across activations.
        /// </summary>
        private const string STR_LinkedIdentifiers = "#CR.LinkedIdentifiers#";

        #endregion

        #region PrivateFields

        /// <summary>
        /// Storage of the active document; null while no text document is active. It is set on
        /// TextDocumentActivated and ZenmeRixLoaded, and cleared on deactivation and on closing of
        /// the active document.
        /// </summary>
        private LinkedIdentifierStorage _ActiveStorage;
        private TextDocument _ActiveTextDocument;
        /// <summary>
        /// True between BeforeExpand and AfterExpand of a link text command; caret and selection
        /// handlers skip CheckActive while it is set.
        /// </summary>
        private bool _IsExpanding;
        /// <summary>
        /// Re-entry guard for TriggerLinkedIdentifierCommitted; while true, both text-change paths
        /// and nested commits do nothing.
        /// </summary>
        private bool _IsCommiting;
        /// <summary>
        /// During one expansion, maps each link name to the list built for it, so repeated names
        /// join one list; null outside an expansion.
        /// </summary>
        private Hashtable _AllExpansionLists;
        /// <summary>
        /// Context-menu buttons added on right mouse up; the previous pair is deleted before a new
        /// pair is added.
        /// </summary>
        private IMenuButton _RemoveLinkBtn;
        private IMenuButton _RemoveAllLinksBtn;
        /// <summary>
        /// Nesting count from LockDelete and UnlockDelete; while above zero, DeleteLocked is true
        /// and ProcessTextDeletion leaves link ranges alone.
        /// </summary>
        private int _DeleteLockCount;
        private LinkColorInfo _ColorInfo;
        private bool _IntellisenseWasPropogated;
        /// <summary>
        /// Link whose edit is being copied to its peers; it is cleared when propagation finishes,
        /// when a reset is needed, or on undo, formatting or column selection.
        /// </summary>
        private LinkedIdentifier _PropogatingLink;
        /// <summary>
        /// Set by a right mouse down and consumed by the next mouse up, which builds the Break Link
        /// buttons.
        /// </summary>
        private bool _RightMouseButtonClicked;
        /// <summary>
        /// Text of the active link when its list was activated or last committed; a commit fires
        /// only when the link's text differs from it.
        /// </summary>
        private string _OriginalText;
        /// <summary>
        /// Set by SetOriginalText so that Activate keeps the supplied baseline instead of reading
        /// it from the first active link.
        /// </summary>
        private bool _OriginalTextOverriden;
        /// <summary>
        /// Nesting depth of BeginChanges and EndChanges; Changing is true while it is above zero.
        /// </summary>
        private int _ChangesCount;
        /// <summary>
        /// Ensures at most one selection-restore callback is waiting on the synchronization
        /// context.
        /// </summary>
        private bool _RestoreSelectionPosted;
        /// <summary>
        /// Records that ForbidReformatting suppressed pretty listing, so RestoreReformatting
        /// restores it exactly once.
        /// </summary>
        private bool _ReformattingWasSupressed;
        /// <summary>
        /// Nesting depth of BeginPropogation and EndPropogation; Propogating is true while it is
        /// above zero.
        /// </summary>
        private int _PropogationsCount;
        /// <summary>
        /// Nesting depth of line indenting; the first BeginLineIndenting and the last
        /// EndLineIndenting switch link starts to and from pushable.
        /// </summary>
        private int _IndentingsCount;
        /// <summary>
        /// Nesting depth of the interface's lid-change rollback; RollingBackLidChanges is true
        /// while it is above zero.
        /// </summary>
        private int m_RollingBackLidChangesCount;
        /// <summary>
        /// True only while Edit.InsertTab runs on behalf of an intercepted Enter, so
        /// CommandExecuted knows to restore the saved selection.
        /// </summary>
        private bool _InsertTabExecuting;
        /// <summary>
        /// Selection saved before an edit to an active link; restored by RestoreSelection, or
        /// discarded once a break has moved the selection elsewhere.
        /// </summary>
        private ISavedSelection _SavedSelection;
        public static int InnerChanges = 0;

        /// <summary>
        /// Lookup lists for ValidateRowsVisibility, built from the constants above so row filtering
        /// and action names stay in step.
        /// </summary>
        private readonly List<string> STR_NavFieldActions = new List<string>(new[] { STR_NavFieldNext, STR_NavFieldPrevious, STR_NavFieldCommit, STR_NavFieldCancel });
        private readonly List<string> STR_NavLinkActions = new List<string>(new[] { STR_NavLinkAccept, STR_NavLinkAcceptAll, STR_NavLinkNext, STR_NavLinkPrevious });

        #endregion

        #region NestedClasses

        /// <summary>
        /// Orders links so that the first item after sorting is the nearest link after a reference
        /// link. Links in the reference link's file come first. Within one file, links after the
        /// reference start come before links before it, and each part keeps document order.
        /// </summary>
        private class LinkedIdentifierInfoComparer : IComparer<ILinkedIdentifierInfo>
        {
            private readonly ILinkedIdentifier _ActiveLink;

            public LinkedIdentifierInfoComparer(ILinkedIdentifier activeLink)
            {
                _ActiveLink = activeLink;
            }

            private int CompareLocations(ILinkedIdentifierInfo first, ILinkedIdentifierInfo second)
            {
                var firstLocation = first.Range.Start;
                var secondLocation = second.Range.Start;

                if (_ActiveLink != null && !_ActiveLink.Range.Start.IsEmpty)
                {
                    var linkPoint = _ActiveLink.Range.Start;
                    if (firstLocation > linkPoint && secondLocation < linkPoint)
                        return -1;
                    if (secondLocation > linkPoint && firstLocation < linkPoint)
                        return 1;
                }

                if (firstLocation < secondLocation)
                    return -1;
                else if (firstLocation > secondLocation)
                    return 1;
                else
                    return 0;
            }

            /// <summary>
            /// Puts a file first only when its name matches the active link's file, compared
            /// case-insensitively; for every other pair, and when a name or the active file is
            /// missing, it returns 0.
            /// </summary>
            private int CompareFiles(string firstFile, string secondFile)
            {
                if (string.IsNullOrEmpty(firstFile) || string.IsNullOrEmpty(secondFile))
                    return 0;
                if (_ActiveLink == null || _ActiveLink.File == null)
                    return 0;

                var activeFileName = _ActiveLink.File.Name;
                if (string.IsNullOrEmpty(activeFileName))
                    return 0;

                if (string.Compare(activeFileName, firstFile, true) == 0)
                    return -1;
                else if (string.Compare(activeFileName, secondFile, true) == 0)
                    return 1;
                else
                    return 0;
            }

            /// <summary>
            /// Names are compared case-insensitively, so the same path in different case counts as
            /// one file and goes on to the location comparison.
            /// </summary>
            public int Compare(ILinkedIdentifierInfo first, ILinkedIdentifierInfo second)
            {
                if (first == null || second == null || first.File == null || second.File == null)
                    return -1;

                var firstFile = first.File.Name;
                var secondFile = second.File.Name;

                if (string.Compare(firstFile, secondFile, true) != 0)
                    return CompareFiles(firstFile, secondFile);

                return CompareLocations(first, second);
            }
        }

        private enum ExecuteCommandResult
        {
            Executed,
            NotExecuted
        }

        #endregion
        #region Constructor
        /// <summary>
        /// InitializeComponent must run first: it creates the hints and wires all handlers, and
        /// LoadUserInterfaceText then overwrites the literal designer texts of those hints.
        /// </summary>
        public LinkedIdentifiersPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        private void LoadUserInterfaceText()
        {
            // Each row is addressed by its action name; the English string is passed to
            // Loc.GetString as the fallback text.
            navLinkShortcuts.ChangeBehaviorDescription(STR_NavLinkAccept, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavLinkAccept_Description, "Accepts this NavLink and activates next one."));
            navLinkShortcuts.ChangeBehaviorDescription(STR_NavLinkAcceptAll, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavLinkAcceptAll_Description, "Accepts all NavLinks."));
            navLinkShortcuts.ChangeBehaviorDescription(STR_NavLinkNext, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavLinkNext_Description, "Activates the next NavLink."));
            navLinkShortcuts.ChangeBehaviorDescription(STR_NavLinkPrevious, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavLinkPrevious_Description, "Activates the previous NavLink."));
            navLinkShortcuts.Title = Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavLink_Title, "Nav Link Active");
            // Column captions and placeholder texts come from the statically imported ShortCutHint
            // strings, the same for both hints.
            navLinkShortcuts.Key = ShortCutHint.Key;
            navLinkShortcuts.Behavior = ShortCutHint.Behavior;
            navLinkShortcuts.UndefinedText = ShortCutHint.UndefinedText;
            navLinkShortcuts.OrText = ShortCutHint.OrText;

            navFieldShortcuts.ChangeBehaviorDescription(STR_NavFieldNext, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavFieldNext_Description, "Highlights the next reference."));
            navFieldShortcuts.ChangeBehaviorDescription(STR_NavFieldPrevious, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavFieldPrevious_Description, "Highlights the previous reference."));
            navFieldShortcuts.ChangeBehaviorDescription(STR_NavFieldCommit, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavFieldCommit_Description, "Closes all NavFields and removes the initial marker."));
            navFieldShortcuts.ChangeBehaviorDescription(STR_NavFieldCancel, Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavFieldCancel_Description, "Cancels reference navigation and collects the initial marker."));
            navFieldShortcuts.Title = Loc.GetString(ZenmeRixStringId.CR_LinkedIdentifiers_NavField_Title, "Nav Field Active");
            navFieldShortcuts.Key = ShortCutHint.Key;
            navFieldShortcuts.Behavior = ShortCutHint.Behavior;
            navFieldShortcuts.UndefinedText = ShortCutHint.UndefinedText;
            navFieldShortcuts.OrText = ShortCutHint.OrText;
        }
        #endregion

        #region Init/Finalize
        /// <summary>
        /// Registers this object as the linked identifier engine, so other code reaches it through
        /// CodeRush.Interfaces, then subscribes to the global EventNexus events. FinalizePlugIn
        /// removes the same handlers; delegates compare equal when target and method match, so the
        /// new delegates there remove these.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            CodeRush.Interfaces.RegisterLinkedIdentifierEngine(this);
            RegisterLinkedIdentifiersColorGroup();
            EventNexus.TemplateUndoContextOpened += new DefaultHandler(ehTemplateUndoContextOpened);
            EventNexus.PostTextChanged += new TextChangedEventHandler(ehPostTextChanged);
            EventNexus.IntellisenseDeactivated += new DefaultHandler(ehIntellisenseDeactivated);
            EventNexus.TextBufferChanging += new TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehEventNexus_ZenmeRixLoaded);
            EventNexus.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
        }
        /// <summary>
        /// Unsubscribes before unregistering the engine, so no global event reaches a plug-in that
        /// is no longer registered.
        /// </summary>
        public override void FinalizePlugIn()
        {
            EventNexus.TemplateUndoContextOpened -= new DefaultHandler(ehTemplateUndoContextOpened);
            EventNexus.PostTextChanged -= new TextChangedEventHandler(ehPostTextChanged);
            EventNexus.IntellisenseDeactivated -= new DefaultHandler(ehIntellisenseDeactivated);
            EventNexus.TextBufferChanging -= new TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
            EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehEventNexus_ZenmeRixLoaded);
            EventNexus.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
            CodeRush.Interfaces.UnregisterLinkedIdentifierEngine();
            base.FinalizePlugIn();
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// This predicate and the next two classify the single link from GetActiveLid: a plain
        /// linked identifier is neither a nav link nor a nav field. The context providers use them.
        /// </summary>
        private bool LinkedIdentifierIsActive()
        {
            LinkedIdentifier lid = GetActiveLid();
            return lid != null && !lid.IsNavLink && !lid.IsNavField;
        }
        private bool NavLinkIsActive()
        {
            LinkedIdentifier lid = GetActiveLid();
            return lid != null && lid.IsNavLink;
        }
        private bool NavFieldIsActive()
        {
            LinkedIdentifier lid = GetActiveLid();
            return lid != null && lid.IsNavField;
        }
        private bool ArrayIsNullOrEmpty(Array array)
        {
            return array == null || array.Length == 0;
        }
        /// <summary>
        /// Runs FieldAccept only when the active document has a last active field, so breaking all
        /// links also accepts the template field the user is in.
        /// </summary>
        private void AcceptActiveField()
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument != null && activeDocument.LastActiveField != null)
                CodeRush.Command.Execute("FieldAccept");
        }
        /// <summary>
        /// Opens CodeRush.Source.BeginUpdate, which Deactivate closes with EndUpdate. It then
        /// records the first active link's text as the commit baseline, unless SetOriginalText
        /// overrode it, and raises an activation event for each active link.
        /// </summary>
        private void Activate()
        {
            CodeRush.Source.BeginUpdate();
            LinkedIdentifier[] activeLids = GetActiveLids();
            if (activeLids.Length == 0)
                return;

            if (!_OriginalTextOverriden)
                _OriginalText = activeLids[0].Text;

            for (int lidIndex = 0; lidIndex < activeLids.Length; lidIndex++)
                EventNexus.OnLinkedIdentifierActivated(new LinkedIdentifierEventArgs(activeLids[lidIndex]));
        }
        /// <summary>
        /// Commits and raises deactivation events for the given links, then closes the source
        /// update opened by Activate.
        /// </summary>
        private void Deactivate(LinkedIdentifier[] deactivatedLIDs)
        {
            HandleDeactivatedLids(deactivatedLIDs);
            CodeRush.Source.EndUpdate();
        }
        /// <summary>
        /// Uses the active list's previously active identifiers, read before the storage changes.
        /// </summary>
        private void Deactivate()
        {
            Deactivate(GetPreviouslyActiveIdentifiers());
        }
        /// <summary>
        /// Only the first link that is neither disposing nor disposed is committed; if every link
        /// is disposed, null is passed and the commit only resets the baseline. The deactivation
        /// event is still raised for every link, disposed ones included.
        /// </summary>
        private void HandleDeactivatedLids(LinkedIdentifier[] deactivatedLIDs)
        {
            if (ArrayIsNullOrEmpty(deactivatedLIDs))
                return;

            LinkedIdentifier firstAliveLid = null;
            foreach (LinkedIdentifier lid in deactivatedLIDs)
            {
                if (!lid.IsDisposing && !lid.IsDisposed)
                {
                    firstAliveLid = lid;
                    break;
                }
            }

            TriggerLinkedIdentifierCommitted(firstAliveLid, null);
            for (int lidIndex = 0; lidIndex < deactivatedLIDs.Length; lidIndex++)
                EventNexus.OnLinkedIdentifierDeactivated(new LinkedIdentifierEventArgs(deactivatedLIDs[lidIndex]));
        }
        /// <summary>
        /// With no old link, a disabled link, unchanged text or a nav field there is nothing to
        /// commit, so only the baseline moves to the new link's text, or to empty. Example:
        /// baseline "count" and the link now reading "total" gives a commit event carrying "count"
        /// and the link's out text.
        /// </summary>
        private void TriggerLinkedIdentifierCommitted(LinkedIdentifier oldLid, LinkedIdentifier newLid)
        {
            if (oldLid == null || !oldLid.IsEnabled || oldLid.Text == _OriginalText || oldLid.IsNavField)
            {
                _OriginalText = newLid != null ? newLid.Text : string.Empty;
                _OriginalTextOverriden = false;
                return;
            }

            // While already committing or inside BeginChanges, it returns without touching
            // _OriginalText, so the pending change can still be committed later.
            if (_IsCommiting || Changing)
                return;

            _IsCommiting = true;
            // Locking deletes keeps the affix and deferred-propagation edits below from being
            // handled as user deletions by ProcessTextDeletion.
            LockDelete();
            try
            {
                InsertAffix(oldLid);
                LinkedIdentifierList list = oldLid.List as LinkedIdentifierList;
                if (list != null)
                {
                    // Raising the propagation count makes ProcessTextChanging and
                    // ProcessTextDeletion ignore the text changes made by
                    // ApplyDeferredPropogations.
                    BeginPropogation();
                    try
                    {
                        list.ApplyDeferredPropogations();
                        // Clearing the propagating link makes the next user edit start a fresh
                        // propagation.
                        _PropogatingLink = null;
                    }
                    finally
                    {
                        EndPropogation();
                    }
                }

                // The out text is read after the affix and the deferred propagations, so the event
                // reports the final text.
                string outText = oldLid.GetLinkOutText();
                EventNexus.OnLinkedIdentifierCommitted(new LinkedIdentifierCommittedEventArgs(oldLid, _OriginalText, outText));
                // The new link's text becomes the baseline for its own later commit; with no new
                // link the baseline is empty.
                _OriginalText = newLid != null ? newLid.Text : string.Empty;
                _OriginalTextOverriden = false;
            }
            finally
            {
                UnlockDelete();
                _IsCommiting = false;
            }
        }
        /// <summary>
        /// Inserts the link's affix text inside one multi-file compound action, which the finally
        /// block always closes. Nothing happens while the undo stack is undoing or redoing. The
        /// multi-document engine is asked first, and if it reports true the list's own insertion is
        /// skipped; exceptions are logged and not rethrown.
        /// </summary>
        private void InsertAffix(LinkedIdentifier id)
        {
            if (id == null)
                return;

            bool undoing = CodeRush.UndoStack.IsUndoing;
            bool redoing = CodeRush.UndoStack.IsRedoing;
            if (undoing || redoing)
                return;

            MultiDocumentLidEnginePlugIn multiDocumentEngine = MultiDocumentLidEnginePlugIn.Instance;

            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction("Insert LID Affix on Commit");
            try
            {
                if (multiDocumentEngine != null && multiDocumentEngine.InsertAffix(id))
                    return;

                LinkedIdentifierList list = id.List as LinkedIdentifierList;
                list.InsertAffix();
            }
            catch (Exception ex)
            {
                Log.SendException("Exception occured while adding affix text on commit", ex);
            }
            finally
            {
                compoundAction.Close();
            }
        }
        private void MakeLinkVisible(ILinkedIdentifierInfo lid)
        {
            MakeLinkVisible(lid, null);
        }
        /// <summary>
        /// Activates the link's file and then works on whichever view is active after that. The
        /// range read before activation is selected first and then the link's current range, so the
        /// final selection follows the link's range as read after the switch. Focus moves to the
        /// new view only when the caller's view had focus and the link lives in another file.
        /// </summary>
        private void MakeLinkVisible(ILinkedIdentifierInfo lid, TextView view)
        {
            if (lid == null)
                return;

            bool restoreFocus = false;
            SourceRange linkRange = lid.Range;
            try
            {
                restoreFocus = view != null && view.IsFocused && view.FileNode.Name != lid.File.Name;
                CodeRush.File.Activate(lid.File.Name);
                view = CodeRush.Documents.ActiveTextView;
            }
            finally
            {
                // This runs in finally so scrolling and selection still happen if activation
                // throws; in that case view is still the caller's view.
                if (view != null)
                {
                    view.MakeVisible(linkRange);
                    view.Selection.Set(linkRange);
                    view.Selection.Set(lid.Range);
                    if (restoreFocus && !view.IsFocused)
                        view.SetFocus();
                }
            }
        }
        /// <summary>
        /// Visiting is skipped inside BeginChanges, because EndChanges visits every active link
        /// once the outermost change ends.
        /// </summary>
        private void VisitLink(LinkedIdentifier link)
        {
            if (Changing || link == null)
                return;

            link.Visit();
        }
        /// <summary>
        /// Only valid during an expansion, while _AllExpansionLists exists and a storage is active.
        /// The key is the link name before any InProvider formatting, so two Link commands with the
        /// same name add both ranges to one new list from the active storage.
        /// </summary>
        private LinkedIdentifierList GetExpansionList(string name)
        {
            LinkedIdentifierList list = _AllExpansionLists[name] as LinkedIdentifierList;
            if (list == null)
            {
                list = (LinkedIdentifierList)_ActiveStorage.NewList();
                _AllExpansionLists.Add(name, list);
            }
            return list;
        }
        /// <summary>
        /// The settings' Changed event goes to the same handler as the nav color groups, so any
        /// link color change refreshes ColorInfo and repaints the active document.
        /// </summary>
        private void RegisterLinkedIdentifiersColorGroup()
        {
            _LinkedIdentifierSettings = new LinkedIdentifierSettings();
            _LinkedIdentifierSettings.RegisterExtension();
            _LinkedIdentifierSettings.Changed += clgNavigationLinks_Changed;
            _LinkedIdentifierSettings.PreparePreviewProvider += linkedIdentifierSettings_PreparePreviewProvider;
        }
        /// <summary>
        /// Does nothing until ColorInfo has created _ColorInfo; afterwards it converts the four
        /// settings colors into the platform color type used by the storage.
        /// </summary>
        private void UpdateLinkColorInfo()
        {
            if (_ColorInfo == null)
                return;

            _ColorInfo.LinkFillColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<System.Drawing.Color>(LinkedIdentifierSettings.FillColor);
            _ColorInfo.LinkColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<System.Drawing.Color>(LinkedIdentifierSettings.BorderColor);
            _ColorInfo.NavLinkColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<System.Drawing.Color>(clrsNavigationLinks.Color);
            _ColorInfo.NavFieldColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<System.Drawing.Color>(clrsNavigationFields.Color);
        }
        /// <summary>
        /// Raises the Changed event and then copies the link's text to its peers under the
        /// propagation count, so the edits PropogateText makes are not taken as new user edits.
        /// </summary>
        private void PropogateLidChanges(LinkedIdentifier lid, bool isAsyncChange)
        {
            if (lid == null)
                return;

            BeginPropogation();
            EventNexus.OnLinkedIdentifierChanged(new LinkedIdentifierEventArgs(lid));
            try
            {
                lid.PropogateText(isAsyncChange);
            }
            finally
            {
                EndPropogation();
            }
        }
        /// <summary>
        /// Returns the distinct lists of the given links in order of first appearance, skipping
        /// links without a list. Example: links a and b in list L1 and c in L2 give [L1, L2]; null
        /// input gives null.
        /// </summary>
        private ILinkedIdentifierList[] GetLinkedIdentifierLists(ILinkedIdentifier[] links)
        {
            if (links == null)
                return null;

            Hashtable dictionary = new Hashtable();
            ArrayList list = new ArrayList();

            foreach (ILinkedIdentifier link in links)
            {
                ILinkedIdentifierList list2 = link.List;
                if ((list2 != null) && !dictionary.ContainsKey(list2))
                {
                    dictionary.Add(list2, list2);
                    list.Add(list2);
                }
            }
            return (ILinkedIdentifierList[])list.ToArray(typeof(ILinkedIdentifierList));
        }
        /// <summary>
        /// Pretty listing is suppressed before the null check, and WrapupTextInsertion always
        /// restores it, so every call here must be paired with a WrapupTextInsertion call even when
        /// it returns null.
        /// </summary>
        private IParentUndoUnit PrepareForTextInsertion(LinkedIdentifier activeLid, bool addUndoUnit)
        {
            CodeRush.VSSettings.SuppressVBPrettyListing();

            if (activeLid == null)
                return null;

            return PrepareForTextInsertion(new LinkedIdentifier[] { activeLid }, addUndoUnit);
        }
        private IParentUndoUnit PrepareForTextInsertion(LinkedIdentifier[] activeLids, bool addUndoUnit)
        {
            var links = GetLinkedIdentifierLists(activeLids);
            // With addUndoUnit set, the edits made while propagating are collected under one
            // parent undo unit named UNDO_DESCRIPTION that covers the affected lists.
            IParentUndoUnit undoUnit = addUndoUnit ? new PropogatingLidChangeUndoUnit(this, links, UNDO_DESCRIPTION) : null;
            if (undoUnit != null)
                CodeRush.UndoStack.OpenParentUnit(undoUnit);
            return undoUnit;
        }
        /// <summary>
        /// Commits the parent unit when one was opened, then restores the pretty listing suppressed
        /// by PrepareForTextInsertion.
        /// </summary>
        private void WrapupTextInsertion(IParentUndoUnit undoUnit)
        {
            if (undoUnit != null)
                CodeRush.UndoStack.CommitParentUnit(undoUnit);

            CodeRush.VSSettings.RestoreVBPrettyListing();
        }
        private bool HintIntersectsRange(SourceRange range)
        {
            if (range.IsEmpty)
                return false;

            var boundsInDocumentCoordinates = CodeRush.Hints.ShortcutsHintBounds;
            if (boundsInDocumentCoordinates.IsEmpty)
                return false;

            TextView view = CodeRush.Documents.ActiveTextView;
            return false;
        }
        /// <summary>
        /// Only acts while the confirm-changes hint is shown, and refreshes the toggle row's text
        /// after the link's enabled state changed.
        /// </summary>
        private void InvalidateConfirmChangesShortcuts()
        {
            if (!CodeRush.Hints.IsShortcutsHintVisible(confirmChangesShortcuts))
                return;

            ValidateDescriptions(confirmChangesShortcuts);
            CodeRush.Hints.RefreshForm();
        }
        /// <summary>
        /// True only for an active link that carries replacement info and is enabled, meaning it is
        /// currently included in the refactoring.
        /// </summary>
        private bool IsActiveLidEnabled()
        {
            LinkedIdentifier lid = GetActiveLid();
            return lid != null && lid.HasReplacementInfo() && lid.IsEnabled;
        }
        /// <summary>
        /// The toggle row describes what the toggle will do next: an enabled link shows the exclude
        /// text, a disabled one shows the include text.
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
        /// <summary>
        /// Shows the hint chosen for the link, unless that hint is already visible and
        /// HintIntersectsRange reports no overlap with the link's range.
        /// </summary>
        private void ShowShortcutsHint(LinkedIdentifier link)
        {
            if (link == null)
                return;

            ShortcutsHint hint = GetShortcutsHintForLink(link);
            if (hint == null || (CodeRush.Hints.IsShortcutsHintVisible(hint) && !HintIntersectsRange(link.Range)))
                return;

            hint.Show();
        }
        /// <summary>
        /// Links with replacement info get the confirm-changes hint, titled with the current
        /// feature name or the default title and with its rows filtered. Other nav fields get the
        /// nav-field hint, and all other links, plain ones included, get the nav-link hint.
        /// </summary>
        private ShortcutsHint GetShortcutsHintForLink(LinkedIdentifier link)
        {
            if (link == null)
                return null;

            if (link.HasReplacementInfo())
            {
                var feature = CodeRush.ConfirmChanges.CurrentFeature;
                if (string.IsNullOrEmpty(feature))
                    feature = STR_ConfirmChangesUIActive;
                confirmChangesShortcuts.Title = feature;
                ValidateRowsVisibility(confirmChangesShortcuts, link.IsNavField);
                ValidateDescriptions(confirmChangesShortcuts);
                return confirmChangesShortcuts;
            }

            if (link.IsNavField)
                return navFieldShortcuts;

            return navLinkShortcuts;
        }
        /// <summary>
        /// A row is hidden when its action is unavailable, or when it belongs to the other mode:
        /// nav-link rows are hidden on a nav field and nav-field rows on anything else. Rows
        /// without an action name or a registered action keep their current visibility.
        /// </summary>
        private void ValidateRowsVisibility(ShortcutsHint hint, bool isNavField)
        {
            if (hint == null)
                return;

            foreach(ShortcutsHintRow row in hint.Shortcuts)
            {
                if (row == null || string.IsNullOrEmpty(row.ActionName))
                    continue;

                DevExpress.CodeRush.Core.Action action = CodeRush.Actions[row.ActionName];
                if (action == null)
                    continue;

                if (!action.GetAvailability(""))
                    row.Visible = false;
                else if (isNavField && STR_NavLinkActions.Contains(row.ActionName))
                    row.Visible = false;
                else if (!isNavField && STR_NavFieldActions.Contains(row.ActionName))
                    row.Visible = false;
                else
                    row.Visible = true;
            }
        }
        /// <summary>
        /// Returns before touching any hint while CodeRush is not initialized, and hides only the
        /// hints that are currently visible.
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
        /// Updates shortcut hints visibility.
        /// </summary>
        public void UpdateShortcutHints(bool useDelay)
        {
            // With a delay, this only starts tmrShortcutsHint (200 ms in the designer); its Tick
            // stops the timer and calls this without delay, so several calls inside that window
            // result in one update.
            if (useDelay)
            {
                tmrShortcutsHint.Enabled = true;
                return;
            }

            var activeLinks = GetActiveLids();
            UpdateShortcutHints(activeLinks);
        }
        /// <summary>
        /// Hints are hidden when no link is active, and also when neither the editor nor the hint
        /// window has focus; otherwise the hint for the first link is shown.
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
        /// Deactivated links are handled before activated ones. For each link it clears async
        /// propagation state, raises the item event, invalidates for repaint and removes the
        /// adornment; activated links are also visited. Null entries are skipped.
        /// </summary>
        internal void GenerateLinkActivationEvents(LinkedIdentifier[] deactivatedLinks, LinkedIdentifier[] activatedLinks)
        {
            if (deactivatedLinks != null)
            {
                for (int linkIndex = 0; linkIndex < deactivatedLinks.Length; linkIndex++)
                {
                    LinkedIdentifier link = deactivatedLinks[linkIndex];
                    if (link == null)
                        continue;

                    link.ClearAsyncPropogationState();
                    EventNexus.OnLinkedIdentifierItemDeactivated(new LinkedIdentifierEventArgs(link));
                    link.GdiInvalidate(true);
                    link.RemoveLinkAdornment();
                }
            }
            if (activatedLinks != null)
            {
                for (int tmpLinkIndex = 0; tmpLinkIndex < activatedLinks.Length; tmpLinkIndex++)
                {
                    LinkedIdentifier link = activatedLinks[tmpLinkIndex];
                    if (link == null)
                        continue;

                    link.ClearAsyncPropogationState();

                    EventNexus.OnLinkedIdentifierItemActivated(new LinkedIdentifierEventArgs(activatedLinks[tmpLinkIndex]));
                    VisitLink(link);
                    link.GdiInvalidate(true);
                    link.RemoveLinkAdornment();
                }
            }
        }
        /// <summary>
        /// Current links minus previous ones, then minus disposed ones. Example: active [B] with
        /// previous [A] gives [B]; active [A] with previous [A] gives an empty array. The result is
        /// never null, and the previous links must not be null.
        /// </summary>
        internal LinkedIdentifier[] GetActivatedIdentifiers(LinkedIdentifier[] activeLinks, LinkedIdentifier[] prevActiveLinks)
        {
            ArrayList list = new ArrayList(activeLinks);
            for (int tmpLinkIndex = 0; tmpLinkIndex < prevActiveLinks.Length; tmpLinkIndex++)
            {
                int index = list.IndexOf(prevActiveLinks[tmpLinkIndex]);
                if (index >= 0)
                    list.RemoveAt(index);
            }
            for (int linkIndex = list.Count - 1; linkIndex >= 0; linkIndex--)
            {
                if (((LinkedIdentifier)list[linkIndex]).IsDisposed)
                    list.RemoveAt(linkIndex);
            }
            return (LinkedIdentifier[])list.ToArray(typeof(LinkedIdentifier));
        }
        /// <summary>
        /// Mirror of GetActivatedIdentifiers: previous links minus current ones, minus disposed
        /// ones. Example: previous [A] with active [B] gives [A].
        /// </summary>
        internal LinkedIdentifier[] GetDeactivatedIdentifiers(LinkedIdentifier[] activeLinks, LinkedIdentifier[] prevActiveLinks)
        {
            ArrayList list = new ArrayList(prevActiveLinks);
            for (int tmpLinkIndex = 0; tmpLinkIndex < activeLinks.Length; tmpLinkIndex++)
            {
                int index = list.IndexOf(activeLinks[tmpLinkIndex]);
                if (index >= 0)
                    list.RemoveAt(index);
            }
            for (int linkIndex = list.Count - 1; linkIndex >= 0; linkIndex--)
            {
                if (((LinkedIdentifier)list[linkIndex]).IsDisposed)
                    list.RemoveAt(linkIndex);
            }
            return (LinkedIdentifier[])list.ToArray(typeof(LinkedIdentifier));
        }
        /// <summary>
        /// Returns true only for the outermost call. Example: Begin gives 1 and true, a nested
        /// Begin gives 2 and false, End gives 1 and false, and the last End gives 0 and true, which
        /// also visits the active links.
        /// </summary>
        public bool BeginChanges()
        {
            _ChangesCount++;
            return _ChangesCount == 1;
        }
        public bool EndChanges()
        {
            _ChangesCount--;
            bool changesWasFinished = _ChangesCount == 0;
            if (changesWasFinished)
                VisitActiveLinkedIdentifiers();
            return changesWasFinished;
        }
        private void VisitActiveLinkedIdentifiers()
        {
            ILinkedIdentifier[] activeLinks = GetActiveLids();
            if (activeLinks != null)
                foreach (LinkedIdentifier tmpLink in activeLinks)
                    tmpLink.Visit();
        }
        /// <summary>
        /// Null when the link has no list, its list is not a LinkedIdentifierList, or the list's
        /// container is not a MultiDocumentLidContainer.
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
        /// Distinct containers of the given links in first-seen order; null for null or empty
        /// input, and an empty array when no link has a container.
        /// </summary>
        private MultiDocumentLidContainer[] GetContainers(LinkedIdentifier[] lids)
        {
            if (lids == null || (lids.Length == 0))
                return null;

            ArrayList containers = new ArrayList();
            for (int lidIndex = 0; lidIndex < lids.Length; lidIndex++)
            {
                MultiDocumentLidContainer container = GetContainer(lids[lidIndex]);
                if (container != null && !containers.Contains(container))
                    containers.Add(container);
            }
            return (MultiDocumentLidContainer[])containers.ToArray(typeof(MultiDocumentLidContainer));
        }
        /// <summary>
        /// Containers of the deactivated links that do not also hold an activated link, i.e.
        /// multi-document groups left without an active link. Example: deactivated link in C1 and
        /// activated link in C1 give an empty result; if the activated link sits in C2 the result
        /// is [C1].
        /// </summary>
        private MultiDocumentLidContainer[] GetDeactivatedContainers(LinkedIdentifier[] deactivated, LinkedIdentifier[] activated)
        {
            MultiDocumentLidContainer[] deactivatedContainers = GetContainers(deactivated);
            if (deactivatedContainers == null || (deactivatedContainers.Length == 0))
                return null;
            MultiDocumentLidContainer[] activatedContainers = GetContainers(activated);
            ArrayList resultList = new ArrayList(deactivatedContainers);
            if (activatedContainers != null && (activatedContainers.Length != 0))
            {
                for (int containerIndex = 0; containerIndex < activatedContainers.Length; containerIndex++)
                    if (resultList.Contains(activatedContainers[containerIndex]))
                        resultList.Remove(activatedContainers[containerIndex]);
            }
            return (MultiDocumentLidContainer[])resultList.ToArray(typeof(MultiDocumentLidContainer));
        }
        /// <summary>
        /// Nav fields of those containers are cleared only while the Confirm Changes UI is
        /// inactive, so that UI keeps its fields.
        /// </summary>
        private void ClearDeactivatedContainersIfNeeded(MultiDocumentLidContainer[] containers)
        {
            if (containers == null)
                return;

            int containersCount = containers.Length;
            if (!CodeRush.ConfirmChanges.UIIsActive)
            {
                for (int containerIndex = 0; containerIndex < containersCount; containerIndex++)
                    containers[containerIndex].ClearNavFields();
            }
        }
        internal void CheckActive()
        {
            CheckActive(false, true);
        }
        /// <summary>
        /// Central re-evaluation of which links are active; it returns at once when no storage is
        /// active. With clearOnTyping every link is treated as deactivated, and updateHints
        /// controls whether hints are refreshed.
        /// </summary>
        internal void CheckActive(bool clearOnTyping, bool updateHints)
        {
            if (_ActiveStorage == null)
                return;

            LinkedIdentifier oldActiveLink = null;
            LinkedIdentifier newActiveLink = null;

            // The old list, its previously active links and its active link are read before
            // _ActiveStorage.CheckActive recomputes the state, so the difference between before
            // and after can be taken.
            LinkedIdentifierList oldActiveList = _ActiveStorage.GetActiveList();
            LinkedIdentifier[] oldActiveLinks = oldActiveList != null ? oldActiveList.GetPreviouslyActiveIdentifiers() : new LinkedIdentifier[] { };
            if (oldActiveList != null)
                oldActiveLink = oldActiveList.ActiveLink;

            _ActiveStorage.CheckActive();
            LinkedIdentifierList newActiveList = _ActiveStorage.GetActiveList();
            LinkedIdentifier[] activeLinks = GetActiveLids();

            if (newActiveList != null)
                newActiveLink = newActiveList.ActiveLink;

            // A change of list, or clearOnTyping, is handled as a switch of lists. clearOnTyping
            // empties the current set, so typing in a nav field reports that field as deactivated.
            bool buffersChanged = oldActiveList != newActiveList || clearOnTyping;
            if (clearOnTyping)
                activeLinks = new LinkedIdentifier[] { };

            // prevActiveLinks holds the links that left the active set and activeLinksCount those
            // that entered it.
            var prevActiveLinks = GetDeactivatedIdentifiers(activeLinks, oldActiveLinks);
            var activeLinksCount = GetActivatedIdentifiers(activeLinks, oldActiveLinks);

            // Deferred propagations of the links being left are applied under the propagation
            // count, so their edits are not seen as user edits, and the propagating link is then
            // cleared.
            if (prevActiveLinks != null)
            {
                BeginPropogation();
                try
                {
                    foreach (var prevActiveLink in prevActiveLinks)
                        prevActiveLink.ApplyDeferredPropogations();
                    _PropogatingLink = null;
                }
                finally
                {
                    EndPropogation();
                }
            }

            bool linkWasActivatedOrDeactivated = !ArrayIsNullOrEmpty(prevActiveLinks) || !ArrayIsNullOrEmpty(activeLinksCount);

            if (linkWasActivatedOrDeactivated)
                GenerateLinkActivationEvents(prevActiveLinks, activeLinksCount);

            // On a list switch the old list is deactivated (commit and EndUpdate) and the new one
            // activated (BeginUpdate), or only deactivated when the storage is no longer active.
            if (buffersChanged)
            {
                if (!_ActiveStorage.Active)
                {
                    Deactivate(prevActiveLinks);
                }
                else
                {
                    if (oldActiveList != null)
                        Deactivate(prevActiveLinks);
                    Activate();
                }
            }
            else
            {
                // Within the same list, a commit happens when the propagation group changed or the
                // new active link is disabled, but never while undoing or redoing.
                if (!CodeRush.UndoStack.IsUndoing && !CodeRush.UndoStack.IsRedoing)
                {
                    if (PropagationGroupWasChanged(oldActiveLink, newActiveLink) || (newActiveLink != null && !newActiveLink.IsEnabled))
                        TriggerLinkedIdentifierCommitted(oldActiveLink, newActiveLink);
                }
            }

            if (updateHints)
                UpdateShortcutHints(activeLinks);

            var containersWithoutActiveLink = GetDeactivatedContainers(prevActiveLinks, activeLinksCount);
            ClearDeactivatedContainersIfNeeded(containersWithoutActiveLink);

            // Only when links changed and the list switched does the old list drop its adornments
            // and undo info and the new list save its undo info.
            if (linkWasActivatedOrDeactivated)
                if (buffersChanged)
                {
                    if (oldActiveList != null)
                    {
                        oldActiveList.RemoveAdornments();
                        oldActiveList.ClearUndoInfo();
                    }
                    if (newActiveList != null)
                    {
                        newActiveList.SaveUndoInfo();
                    }
                }

            // Adornments of the current list are refreshed on every call, not only when links
            // changed.
            if (newActiveList != null)
            {
                newActiveList.UpdateAdornments(false);
            }

            UpdatePrettyListing();
        }
        /// <summary>
        /// Two missing links, or two links that both have no group, count as unchanged. One missing
        /// link or one empty group counts as changed; otherwise the names are compared
        /// case-sensitively. Example: "A" to "A" is false, "A" to "B" is true, "" to "A" is true.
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
        /// Acts only for Basic code and only once, so the suppress and restore calls to the host
        /// stay balanced.
        /// </summary>
        private void ForbidReformatting()
        {
            if (_ReformattingWasSupressed)
                return;
            if (!CodeRush.Language.IsBasic)
                return;

            _ReformattingWasSupressed = true;
            CodeRush.VSSettings.SuppressVBPrettyListing();
        }
        private void RestoreReformatting()
        {
            if (!_ReformattingWasSupressed)
                return;

            _ReformattingWasSupressed = false;
            CodeRush.VSSettings.RestoreVBPrettyListing();
        }
        /// <summary>
        /// Pretty listing stays suppressed while any link is active and is restored once none is.
        /// </summary>
        private void UpdatePrettyListing()
        {
            var lid = GetActiveLid();
            if (lid == null)
            {
                RestoreReformatting();
                return;
            }

            ForbidReformatting();
        }
        /// <summary>
        /// Requires a non-null _ActiveStorage; it refreshes adornments of the active list only.
        /// </summary>
        private void UpdateActiveLinkAdornments()
        {
            LinkedIdentifierList list = _ActiveStorage.GetActiveList();
            if (list != null)
                list.UpdateAdornments();
        }
        /// <summary>
        /// Returns true for the outermost call; Propogating is true while the count is above zero.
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
        private bool Propogating
        {
            get { return _PropogationsCount > 0; }
        }
        /// <summary>
        /// The first nesting level makes the start of every link in the storage pushable, and
        /// EndLineIndenting restores them when the count returns to zero. Example: Begin, Begin,
        /// End, End switches the state once in each direction.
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
        /// <summary>
        /// Affects all links of the active storage, not only the active one; null entries are
        /// skipped.
        /// </summary>
        private void MakeLinksPushable()
        {
            if (_ActiveStorage == null)
                return;
            LinkedIdentifier[] lids = _ActiveStorage.GetLids();
            if (lids == null)
                return;
            for (int lidIndex = 0, lidsCount = lids.Length; lidIndex < lidsCount; lidIndex++)
                if (lids[lidIndex] != null)
                    lids[lidIndex].MakeStartPushable();
        }
        private void RestoreLinksPushableState()
        {
            if (_ActiveStorage == null)
                return;
            LinkedIdentifier[] lids = _ActiveStorage.GetLids();
            if (lids == null)
                return;
            for (int lidIndex = 0, lidsCount = lids.Length; lidIndex < lidsCount; lidIndex++)
                if (lids[lidIndex] != null)
                    lids[lidIndex].RestoreStartPushableState();
        }
        #endregion
        #region IPlugIn Implementation
        #region User Methods
        /// <summary>
        /// Asks the list of the first active link for the identifier after the caret and selects it
        /// in the current view; it does nothing without storage, an active link, a view or a next
        /// identifier.
        /// </summary>
        private void SelectNextLID()
        {
            if (_ActiveStorage == null)
                return;

            ILinkedIdentifier[] activeLinks = GetActiveLids();
            if (ArrayIsNullOrEmpty(activeLinks))
                return;

            TextView currentView = CodeRush.TextViews.Active;
            if (currentView == null)
                return;

            ILinkedIdentifier lidToSelect = ((LinkedIdentifierList)activeLinks[0].List).GetNextIdentifier(currentView.Caret.SourcePoint);
            if (lidToSelect == null)
                return;

            MakeLinkVisible(lidToSelect, currentView);
        }
        /// <summary>
        /// Same as SelectNextLID but asks the list for the identifier before the caret.
        /// </summary>
        private void SelectPrevLID()
        {
            if (_ActiveStorage == null)
                return;

            ILinkedIdentifier[] activeLinks = GetActiveLids();
            if (ArrayIsNullOrEmpty(activeLinks))
                return;

            TextView currentView = CodeRush.TextViews.Active;
            if (currentView == null)
                return;

            ILinkedIdentifier lidToSelect = ((LinkedIdentifierList)activeLinks[0].List).GetPreviousIdentifier(currentView.Caret.SourcePoint);
            if (lidToSelect == null)
                return;

            MakeLinkVisible(lidToSelect, currentView);
        }
        /// <summary>
        /// Position of the link in its own list by reference equality, found by enumeration; -1
        /// when the link has no list or is not in it.
        /// </summary>
        private int GetLinkIndex(LinkedIdentifier link)
        {
            if (link == null || link.List == null)
                return -1;

            int index = -1;
            foreach (ILinkedIdentifier lidInfo in link.List)
            {
                index++;
                if (lidInfo == link)
                    return index;
            }
            return -1;
        }
        /// <summary>
        /// One index per link, in the same order as the input; null for null or empty input.
        /// </summary>
        private int[] GetLinkIndexes(LinkedIdentifier[] links)
        {
            if (links == null || links.Length == 0)
                return null;

            var indexes = new int[links.Length];
            for (int index = 0; index < links.Length; index++)
                indexes[index] = GetLinkIndex(links[index]);

            return indexes;
        }
        /// <summary>
        /// Breaks every cross-document link of the list's container; lists without a container are
        /// left alone.
        /// </summary>
        private void BreakCrossDocumentLinks(LinkedIdentifierList list)
        {
            if (list == null || list.MultiDocumentContainer == null)
                return;

            list.MultiDocumentContainer.BreakAllLinks();
        }
        /// <summary>
        /// Breaks each link in its list's container, passing the index recorded before disposal, or
        /// -1 when the index array is missing or shorter than the link array.
        /// </summary>
        private void BreakCrossDocumentLinks(LinkedIdentifier[] links, int[] indexes)
        {
            if (links == null)
                return;

            for (int index = 0; index < links.Length; index++)
            {
                LinkedIdentifier link = links[index];
                var list = link.List;
                if (list == null || list.MultiDocumentContainer == null)
                    continue;

                var linkIndex = -1;
                if (indexes != null && index < indexes.Length)
                    linkIndex = indexes[index];

                list.MultiDocumentContainer.BreakLink(link, linkIndex);
            }
        }
        /// <summary>
        /// Flips the active link's propagation state, then propagates again so the peers reflect
        /// the new state, and refreshes adornments.
        /// </summary>
        private void ToggleCurrentLID()
        {
            var activeLid = GetActiveLid();
            if (activeLid == null)
            {
                Log.SendWarning("Attempted to toggle current linked identifier but none was active.");
                return;
            }

            activeLid.TogglePropagationState();
            PropogateLidChanges(activeLid, false);
            UpdateActiveLinkAdornments();
        }
        /// <summary>
        /// Keeps links whose IsNavLink equals the flag, so false keeps plain links and nav fields;
        /// empty input gives an empty array, never null.
        /// </summary>
        private LinkedIdentifier[] FilterLinks(LinkedIdentifier[] links, bool isNavLink)
        {
            if (ArrayIsNullOrEmpty(links))
                return new LinkedIdentifier[] { };

            ArrayList list = new ArrayList();
            int linksCount = links.Length;
            for (int index = 0; index < linksCount; index++)
                if (links[index].IsNavLink == isNavLink)
                    list.Add(links[index]);

            return (LinkedIdentifier[])list.ToArray(typeof(LinkedIdentifier));
        }
        /// <summary>
        /// Disposes the whole active list through BreakLIDsOrLIDLists, then breaks all
        /// cross-document links of its container; when there is no storage or no active list it
        /// only logs a warning.
        /// </summary>
        private void BreakAllLIDs()
        {
            if (_ActiveStorage == null)
            {
                Log.SendWarning("Attempted to break all linked identifiers but active linked identifiers storage is null.");
                return;
            }

            LinkedIdentifierList activeList = _ActiveStorage.GetActiveList();
            if (activeList == null)
            {
                Log.SendWarning("Attempted to break all linked identifiers but none were active.");
                return;
            }

            BreakLIDsOrLIDLists(new LinkedIdentifierList[] { activeList });
            BreakCrossDocumentLinks(activeList);
        }
        /// <summary>
        /// Returns the links sharing the link's propagation group, across the whole multi-document
        /// container when there is one. A null link gives an empty array and an empty group name; a
        /// link without a list gives only itself.
        /// </summary>
        private ILinkedIdentifierInfo[] GetLidsInGroup(LinkedIdentifier link, out string groupName)
        {
            groupName = string.Empty;
            if (link == null)
                return new ILinkedIdentifierInfo[] { };

            groupName = link.PropagationGroup;
            LinkedIdentifierList list = link.List as LinkedIdentifierList;
            if (list == null)
                return new ILinkedIdentifierInfo[] { link };

            var ownerContainer = list.MultiDocumentContainer;
            if (ownerContainer != null)
                return ownerContainer.GetLinksInGroup(groupName);

            return list.GetLinksInGroup(groupName);
        }
        /// <summary>
        /// Links of the list itself, or, when the list belongs to a multi-document container, every
        /// link of that container.
        /// </summary>
        private List<ILinkedIdentifierInfo> GetAllLinks(LinkedIdentifierList list)
        {
            if (list == null)
                return new List<ILinkedIdentifierInfo>();

            var allLinks = new List<ILinkedIdentifierInfo>();
            if (list.MultiDocumentContainer == null)
            {
                foreach (LinkedIdentifier link in list)
                    allLinks.Add(link);
            }
            else
            {
                MultiDocumentLidContainer ownerContainer = list.MultiDocumentContainer as MultiDocumentLidContainer;
                if (ownerContainer != null)
                    allLinks.AddRange(ownerContainer.GetAllLinks());
            }
            return allLinks;
        }

        private ILinkedIdentifierInfo GetNextLinkFromOppsiteGroup(ILinkedIdentifier link, ILinkedIdentifierInfo[] linksToRemove)
        {
            if (link == null || linksToRemove == null || linksToRemove.Length == 0)
                return null;

            LinkedIdentifierList list = link.List as LinkedIdentifierList;
            if (list == null)
                return null;

            List<ILinkedIdentifierInfo> allLinks = GetAllLinks(list);
            if (allLinks == null || allLinks.Count == 0)
                return null;

            allLinks.Sort(new LinkedIdentifierInfoComparer(link));
            foreach (ILinkedIdentifierInfo info in linksToRemove)
                allLinks.Remove(info);

            if (allLinks.Count == 0)
                return null;

            return allLinks[0];
        }
        /// <summary>
        /// Nav fields, links without a group name and groups that cover every link all fall back to
        /// breaking the whole list. Otherwise the group is removed from its container and disposed,
        /// the next link outside it is selected, and the saved selection is dropped so it cannot be
        /// restored over the new selection.
        /// </summary>
        private void BreakActiveLinkGroup()
        {
            LinkedIdentifier currentLid = GetActiveLid();
            if (currentLid != null && currentLid.IsNavField)
            {
                BreakAllLIDs();
                return;
            }
            string groupName;
            ILinkedIdentifierInfo[] links = GetLidsInGroup(currentLid, out groupName);
            if (links == null || links.Length == 0 || string.IsNullOrEmpty(groupName))
            {
                BreakAllLIDs();
                return;
            }

            ILinkedIdentifierInfo info = links[0];
            LinkedIdentifierList list = currentLid.List as LinkedIdentifierList;
            MultiDocumentLidContainer ownerContainer = list.MultiDocumentContainer as MultiDocumentLidContainer;
            ILinkedIdentifierInfo newActiveLink = GetNextLinkFromOppsiteGroup(currentLid, links);
            if (newActiveLink == null)
            {
                BreakAllLIDs();
                return;
            }

            if (ownerContainer != null)
                ownerContainer.Remove(links);

            BreakLIDsOrLIDLists(links);
            MakeLinkVisible(newActiveLink);
            if (_SavedSelection != null)
                _SavedSelection.Dispose();
            _SavedSelection = null;
        }
        /// <summary>
        /// Clears the whole multi-document container; null is ignored.
        /// </summary>
        private void BreakAllLIDs(MultiDocumentLidContainer container)
        {
            if (container == null)
                return;

            container.Clear();
        }
        /// <summary>
        /// considerNavLink picks nav links only, otherwise all other active links. The next file
        /// path, container and link indexes are read before the links are disposed. When a nav
        /// link's container has no links left in the next file, the container is cleared.
        /// Otherwise, with selectNextLink, the next link is looked for in the same list after the
        /// caret, then in the container's first identifier for the file (called with true, then
        /// false).
        /// </summary>
        private void BreakCurrentLID(bool considerNavLink, bool selectNextLink)
        {
            LinkedIdentifier[] activeLinks = GetActiveLids();
            if (activeLinks.Length == 0)
            {
                Log.SendWarning("Attempted to break current linked identifier but none was active.");
                return;
            }

            if (considerNavLink)
            {
                activeLinks = FilterLinks(activeLinks, true);
            }
            else
            {
                activeLinks = FilterLinks(activeLinks, false);
            }

            if (activeLinks.Length == 0)
                return;

            TextView currentView = CodeRush.TextViews.Active;
            if (currentView == null)
                return;

            var activeList = (LinkedIdentifierList)activeLinks[0].List;
            string filePath = activeList.GetNextFilePath();
            MultiDocumentLidContainer ownerContainer = activeList.MultiDocumentContainer as MultiDocumentLidContainer;
            var indexes = GetLinkIndexes(activeLinks);

            BreakLIDsOrLIDLists(activeLinks);
            BreakCrossDocumentLinks(activeLinks, indexes);
            if (ownerContainer != null && considerNavLink && !ownerContainer.HasLinksInFile(filePath))
            {
                BreakAllLIDs(ownerContainer);
                return;
            }

            ILinkedIdentifier lidToSelect = null;
            if (selectNextLink)
            {
                if (activeList != null)
                {
                    lidToSelect = activeList.GetNextIdentifier(currentView.Caret.SourcePoint, true);
                }
                if (lidToSelect == null && ownerContainer != null)
                {
                    lidToSelect = ownerContainer.GetFirstIdentifier(filePath, true);
                }
                if (lidToSelect == null && ownerContainer != null)
                {
                    lidToSelect = ownerContainer.GetFirstIdentifier(filePath, false);
                }
                if (lidToSelect != null)
                    MakeLinkVisible(lidToSelect);
            }
            // The saved selection is dropped because the selection has moved; restoring it later
            // would undo that move.
            if (_SavedSelection != null)
                _SavedSelection.Dispose();
            _SavedSelection = null;
        }
        /// <summary>
        /// Commits and deactivates the currently active links before disposing, disposes from last
        /// to first, then calls CheckActive so state, hints and adornments match the remaining
        /// links.
        /// </summary>
        private void BreakLIDsOrLIDLists(IDisposable[] lids)
        {
            if (ArrayIsNullOrEmpty(lids))
                return;
            HandleDeactivatedLids(GetActiveLids());
            for (int index = lids.Length - 1; index >= 0; index--)
                lids[index].Dispose();
            CheckActive();
        }
        /// <summary>
        /// First active link, or null when none.
        /// </summary>
        private LinkedIdentifier GetActiveLid()
        {
            LinkedIdentifier[] activeLids = GetActiveLids();
            if (ArrayIsNullOrEmpty(activeLids))
                return null;
            else
                return activeLids[0];
        }
        private LinkedIdentifier[] GetActiveLids()
        {
            return GetActiveLids(_ActiveStorage);
        }
        /// <summary>
        /// Returns at most one link, the storage's active link, and an empty array, never null, for
        /// a null storage or no active link; loops over active links therefore see zero or one
        /// item.
        /// </summary>
        private LinkedIdentifier[] GetActiveLids(LinkedIdentifierStorage storage)
        {
            LinkedIdentifier[] result = new LinkedIdentifier[] { };
            if (storage == null)
                return result;
            LinkedIdentifier activeLink = storage.GetActiveLink();
            if (activeLink == null)
                return result;
            return new LinkedIdentifier[] { activeLink };
        }
        /// <summary>
        /// Previously active identifiers of the active list, or an empty array when there is no
        /// storage or active list.
        /// </summary>
        private LinkedIdentifier[] GetPreviouslyActiveIdentifiers()
        {
            if (_ActiveStorage == null)
                return new LinkedIdentifier[] { };

            LinkedIdentifierList currentActiveLinks = _ActiveStorage.GetActiveList();
            if (currentActiveLinks == null)
                return new LinkedIdentifier[] { };

            return currentActiveLinks.GetPreviouslyActiveIdentifiers();
        }
        /// <summary>
        /// Returns the storage attached to the document, creating and attaching one on first use so
        /// later calls and later activations get the same object; creating one also creates
        /// ColorInfo. A null document throws.
        /// </summary>
        private LinkedIdentifierStorage GetStorageFromTextDocument(TextDocument textDoc)
        {
            if (textDoc == null)
                throw new ArgumentNullException("textDoc");

            LinkedIdentifierStorage activeStorage;
            if (textDoc.Storage.Contains(STR_LinkedIdentifiers))
            {
                activeStorage = (LinkedIdentifierStorage)textDoc.Storage[STR_LinkedIdentifiers];
            }
            else
            {
                activeStorage = new LinkedIdentifierStorage(textDoc, ColorInfo);
                textDoc.Storage.AttachObject(STR_LinkedIdentifiers, activeStorage);
            }
            return activeStorage;
        }
        #endregion
        #region Propogation
        /// <summary>
        /// Link under the start of the pending change and its RecentRange before the change, set in
        /// EventNexus_TextBufferChanging, read in ProcessTextChanging and cleared in
        /// ehPostTextChanged.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceRange _ChangingLinkRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
        private LinkedIdentifier _ChangingLink = null;

        #endregion

        #region Commands
        #region Commands Definitions
        /// <summary>
        /// Command names matched in CommandExecuting and CommandExecuted.
        /// </summary>
        private const string CMD_EditDeleteBackwards = "Edit.DeleteBackwards";
        private const string CMD_EditBreakLine = "Edit.BreakLine";
        private const string CMD_EditInsertTab = "Edit.InsertTab";
        private const string CMD_RenameVS = "EditorContextMenus.CodeWindow.Rename";
        /// <summary>
        /// Descriptions for the toggle row, chosen in ValidateDescriptions from the active link's
        /// enabled state.
        /// </summary>
        private const string STR_IncludeTheCode = "Includes the code in this refactoring.";
        private const string STR_ExcludeTheCode = "Excludes the code from this refactoring.";
        /// <summary>
        /// Default title of the confirm-changes hint, used when the Confirm Changes UI reports no
        /// feature name.
        /// </summary>
        private const string STR_ConfirmChangesUIActive = "Confirm Changes UI active";

        /// <summary>
        /// Breaks the active list, reports the feature and accepts an active template field.
        /// </summary>
        private void BreakAllNavLink()
        {
            BreakAllLIDs();
            EventNexus.OnFeatureInvoked("Navigation", "Break All NavLinks");
            AcceptActiveField();
        }
        /// <summary>
        /// Breaks only the active nav links and moves to the next one.
        /// </summary>
        private void BreakActiveNavLink()
        {
            BreakCurrentLID(true, true);
            EventNexus.OnFeatureInvoked("Navigation", "Break Active NavLink");
        }
        #endregion

        #region actBreakLID
        /// <summary>
        /// Breaks only the active links that are not nav links and leaves the selection where it
        /// is.
        /// </summary>
        private void actBreakLID_Execute(ExecuteEventArgs e)
        {
            BreakCurrentLID(false, false);
            EventNexus.OnFeatureInvoked("Navigation", "Break Active Link");
        }

        /// <summary>
        /// Nothing happens while the refactoring menu is open. In replacement mode the Confirm
        /// Changes UI is committed instead of breaking links; otherwise only the active propagation
        /// group is broken, when it has one.
        /// </summary>
        private void actBreakAllLIDs_Execute(ExecuteEventArgs e)
        {
            if (CodeRush.Refactoring.IsMenuActive)
                return;

            var confirmChangesUIIsActive = ReplacementModeIsActive();
            if (confirmChangesUIIsActive)
            {
                CommitReplacements();
                return;
            }

            BreakActiveLinkGroup();
            EventNexus.OnFeatureInvoked("Navigation", "Break All Links");
            AcceptActiveField();
        }

        private void actSelectNextLID_Execute(ExecuteEventArgs e)
        {
            SelectNextLID();
            EventNexus.OnFeatureInvoked("Navigation", "Select Next Link");
        }

        private void actSelectPreviousLID_Execute(ExecuteEventArgs e)
        {
            SelectPrevLID();
            EventNexus.OnFeatureInvoked("Navigation", "Select Previous Link");
        }
        #endregion

        #region Form NavLink
        /// <summary>
        /// Accepting a nav link breaks it and moves to the next one.
        /// </summary>
        private void actNavLinkAccept_Execute(ExecuteEventArgs ea)
        {
            BreakActiveNavLink();
        }


        /// <summary>
        /// Ignored while the refactoring menu is open, like the other break-all actions.
        /// </summary>
        private void actNavLinkAcceptAll_Execute(ExecuteEventArgs ea)
        {
            if (CodeRush.Refactoring.IsMenuActive)
                return;

            BreakAllNavLink();
        }

        /// <summary>
        /// Nav links and nav fields move in the same way as linked identifiers, through the active
        /// list relative to the caret.
        /// </summary>
        private void actNavLinkNext_Execute(ExecuteEventArgs ea)
        {
            SelectNextLID();
            EventNexus.OnFeatureInvoked("Navigation", "Select Next NavLink");
        }

        private void actNavLinkPrevious_Execute(ExecuteEventArgs ea)
        {
            SelectPrevLID();
            EventNexus.OnFeatureInvoked("Navigation", "Select Previous NavLink");
        }
        #endregion

        #region arctToggleNavTextLink
        /// <summary>
        /// Flips the propagation state of the active link and re-propagates its text.
        /// </summary>
        private void actToggleNavTextLink_Execute(ExecuteEventArgs ea)
        {
            ToggleCurrentLID();
            EventNexus.OnFeatureInvoked("Navigation", "Toggle Active Link");
        }
        #endregion

        #region Form NavField
        private void actNavFieldNext_Execute(ExecuteEventArgs ea)
        {
            SelectNextLID();
            EventNexus.OnFeatureInvoked("Navigation", "Select Next NavField");
        }

        private void actNavFieldPrevious_Execute(ExecuteEventArgs ea)
        {
            SelectPrevLID();
            EventNexus.OnFeatureInvoked("Navigation", "Select Previous NavField");
        }

        /// <summary>
        /// Replacement mode is read before breaking, because after BreakAllLIDs no link is active
        /// and ReplacementModeIsActive would return false.
        /// </summary>
        private void actCommitReferenceNav_Execute(ExecuteEventArgs ea)
        {
            if (CodeRush.Refactoring.IsMenuActive)
                return;

            bool confirmChangesUIIsActive = ReplacementModeIsActive();
            BreakAllLIDs();
            if (confirmChangesUIIsActive)
                CommitReplacements();
            EventNexus.OnFeatureInvoked("Navigation", STR_NavFieldCommit);
        }

        /// <summary>
        /// Breaks all links and runs MarkerCollect, which takes the caret back to the marker set
        /// where navigation started.
        /// </summary>
        private void actCancelReferenceNav_Execute(ExecuteEventArgs ea)
        {
            if (CodeRush.Refactoring.IsMenuActive)
                return;

            BreakAllLIDs();
            EventNexus.OnFeatureInvoked("Navigation", STR_NavFieldCancel);
            CodeRush.Command.Execute("MarkerCollect");
        }

        /// <summary>
        /// Only makes the action unavailable while the expression visualizer context holds;
        /// otherwise the availability is left as it was.
        /// </summary>
        private void actCancelReferenceNav_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            if (CodeRush.Context.Satisfied("System\\Expression Visualizer is Active") == ContextResult.Yes)
            {
                ea.Available = false;
                return;
            }
        }

        /// <summary>
        /// The timer is stopped first so each start gives a single update, and exceptions are
        /// logged so they do not escape the timer callback.
        /// </summary>
        private void tmrShortcutsHint_Tick(object sender, EventArgs e)
        {
            try
            {
                tmrShortcutsHint.Enabled = false;
                UpdateShortcutHints(false);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        #endregion

        #region Weak/Strong/Never Propogation Support
        #region actPreviewLink
        /// <summary>
        /// Wired as the availability check of the toggle action; available only when the active
        /// link carries replacement info.
        /// </summary>
        private void actPreviewLink_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            LinkedIdentifier link = GetActiveLid();
            ea.Available = link != null && link.HasReplacementInfo();
        }
        /// <summary>
        /// Switches the active link between included and excluded, then refreshes the toggle row's
        /// text in the hint.
        /// </summary>
        private void actToggleLink_Execute(ExecuteEventArgs ea)
        {
            LinkedIdentifier link = GetActiveLid();
            if (link != null)
            {
                if (link.IsEnabled)
                    link.Disable();
                else
                    link.Enable();
                InvalidateConfirmChangesShortcuts();
            }
        }
        #endregion

        #region txtCmdLink

        /// <summary>
        /// Shared AfterExpand handler of all five link text commands: it makes the ends of all
        /// links built in this expansion pushable, then drops the lists and clears the expanding
        /// flag.
        /// </summary>
        private void txtCmdLink_AfterExpand(AfterTextExpansionEventArgs ea)
        {
            MakeExpansionLinksPushable();
            _AllExpansionLists = null;
            _IsExpanding = false;
        }

        /// <summary>
        /// Opens a fresh name-to-list table, so links from different expansions never share a list.
        /// </summary>
        private void txtCmdLink_BeforeExpand(BeforeTextExpansionEventArgs ea)
        {
            _IsExpanding = true;
            _AllExpansionLists = new Hashtable();
        }

        /// <summary>
        /// The list is chosen by the raw identifier, and then the text, formatted by InProvider
        /// when one is given, is inserted. The range spans the insertion point before and after the
        /// insert. An empty identifier inserts nothing.
        /// </summary>
        private void txtCmdLink_Execute(DevExpress.CodeRush.Core.ExecuteTextCommandEventArgs ea)
        {
            string identifier = txtCmdLink.Parameters.GetString("Identifier");
            string inProvider = txtCmdLink.Parameters["InProvider"].Value as string;
            string outProvider = txtCmdLink.Parameters["OutProvider"].Value as string;

            if (CodeRush.StrUtil.IsNullOrEmpty(identifier))
                return;

            LinkedIdentifierList list = GetExpansionList(identifier);
            if (inProvider != null && inProvider != string.Empty)
                identifier = CodeRush.Strings.Get(inProvider, identifier);

            SourcePoint startPoint = ea.InsertionPoint.ToSourcePoint();
            ea.InsertionPoint.Insert(identifier);
            SourcePoint endPoint = ea.InsertionPoint.ToSourcePoint();
            list.Add(new SourceRange(startPoint, endPoint), inProvider, outProvider, true);
        }
        /// <summary>
        /// Shared by TypeLink, TagLink and TextLink. The list is chosen by the raw text, and the
        /// link type selects the language client; Identifier links always propagate. Any other link
        /// type inserts the text without adding a link.
        /// </summary>
        private void AdvancedLinkCmdExecute(ExecuteTextCommandEventArgs ea, string text, LinkType linkType, string formatIn, string formatOut)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(text))
                return;

            LinkedIdentifierList list = GetExpansionList(text);
            if (formatIn != null && formatIn != string.Empty)
                text = CodeRush.Strings.Get(formatIn, text);

            SourcePoint startPoint = ea.InsertionPoint.ToSourcePoint();
            ea.InsertionPoint.Insert(text);
            SourcePoint endPoint = ea.InsertionPoint.ToSourcePoint();
            var range = new SourceRange(startPoint, endPoint);
            if (linkType == LinkType.Text)
            {
                list.Add(range, CodeRush.Language.GetTextLinkClient(), formatIn, formatOut, true);
                return;
            }
            if (linkType == LinkType.Type)
            {
                list.Add(range, CodeRush.Language.GetTypeLinkClient(), formatIn, formatOut, true);
                return;
            }
            if (linkType == DevExpress.CodeRush.Core.LinkType.Identifier)
            {
                list.Add(range, LinkType.Identifier, Propagation.Always, true, formatIn, formatOut, true);
                return;
            }
            if (linkType == LinkType.Tag)
            {
                list.Add(range, CodeRush.Language.GetTagLinkClient(), formatIn, formatOut, true);
                return;
            }
        }
        /// <summary>
        /// Reads the TypeName parameter and both optional providers, then creates a type link
        /// through the shared path.
        /// </summary>
        private void txtCmdTypeLink_Execute(ExecuteTextCommandEventArgs ea)
        {
            string typeName = txtCmdTypeLink.Parameters.GetString("TypeName");
            string inProvider = txtCmdTypeLink.Parameters["InProvider"].Value as string;
            string outProvider = txtCmdTypeLink.Parameters["OutProvider"].Value as string;
            AdvancedLinkCmdExecute(ea, typeName, LinkType.Type, inProvider, outProvider);
        }

        /// <summary>
        /// The tag is read from the Identifier parameter, as declared for TagLink in the designer.
        /// </summary>
        private void txtCmdTagLink_Execute(ExecuteTextCommandEventArgs ea)
        {
            string tag = txtCmdTagLink.Parameters.GetString("Identifier");
            string inProvider = txtCmdTagLink.Parameters["InProvider"].Value as string;
            string outProvider = txtCmdTagLink.Parameters["OutProvider"].Value as string;
            AdvancedLinkCmdExecute(ea, tag, LinkType.Tag, inProvider, outProvider);
        }

        /// <summary>
        /// Reads the Text parameter and both optional providers, then creates a text link through
        /// the shared path.
        /// </summary>
        private void txtCmdTextLink_Execute(ExecuteTextCommandEventArgs ea)
        {
            string text = txtCmdTextLink.Parameters.GetString("Text");
            string inProvider = txtCmdTextLink.Parameters["InProvider"].Value as string;
            string outProvider = txtCmdTextLink.Parameters["OutProvider"].Value as string;
            AdvancedLinkCmdExecute(ea, text, LinkType.Text, inProvider, outProvider);
        }

        /// <summary>
        /// LinkType and Propagation are parsed by enum member name, case-sensitively, before any
        /// text is inserted. Example: "Type" and "Weak" parse; a misspelt name is logged and
        /// nothing is inserted. The propagation group string is passed as given, empty included.
        /// </summary>
        private void txtPrimaryLink_Execute(ExecuteTextCommandEventArgs ea)
        {
            string identifier = txtPrimaryLink.Parameters.GetString("Identifier");
            if (CodeRush.StrUtil.IsNullOrEmpty(identifier))
                return;

            string linkType = txtPrimaryLink.Parameters.GetString("LinkType");
            string propagation = txtPrimaryLink.Parameters.GetString("Propagation");
            string propagationGroup = txtPrimaryLink.Parameters.GetString("PropagationGroup");
            string inProvider = txtPrimaryLink.Parameters["InProvider"].Value as string;
            string outProvider = txtPrimaryLink.Parameters["OutProvider"].Value as string;

            LinkType linkTypeEnum;
            Propagation propagationEnum;

            try
            {
                linkTypeEnum = (DevExpress.CodeRush.Core.LinkType)Enum.Parse(typeof(LinkType), linkType);
                propagationEnum = (DevExpress.CodeRush.Core.Propagation)Enum.Parse(typeof(Propagation), propagation);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return;
            }

            LinkedIdentifierList list = GetExpansionList(identifier);
            if (inProvider != null && inProvider != string.Empty)
                identifier = CodeRush.Strings.Get(inProvider, identifier);

            SourcePoint startPoint = ea.InsertionPoint.ToSourcePoint();
            ea.InsertionPoint.Insert(identifier);
            SourcePoint endPoint = ea.InsertionPoint.ToSourcePoint();
            list.Add(new SourceRange(startPoint, endPoint),
                linkTypeEnum,
                propagationEnum,
                propagationGroup,
                false,
                inProvider, outProvider,
                true);
        }
        #endregion

        #region ctxInLinkedIdentifier
        /// <summary>
        /// The three context providers require the plug-in to be Active (document, storage and
        /// active storage) and the matching kind of link to be active.
        /// </summary>
        private void ctxInLinkedIdentifier_ContextSatisfied(ContextSatisfiedEventArgs e)
        {
            e.Satisfied = Active && LinkedIdentifierIsActive();
        }

        private void ctxInNavLink_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = Active && NavLinkIsActive();
        }

        private void ctxInNavField_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = Active && NavFieldIsActive();
        }
        #endregion
        #endregion

        #region MakeLinksPushable methods
        private void MakeLinksPushable(SourceRange[] ranges)
        {
            if (ArrayIsNullOrEmpty(ranges))
                return;
            for (int rangeIndex = 0; rangeIndex < ranges.Length; rangeIndex++)
                MakeLinksPushable(ranges[rangeIndex]);
        }
        /// <summary>
        /// Finds links touching the range, except those that only start at its start, and makes
        /// their ends pushable.
        /// </summary>
        private void MakeLinksPushable(SourceRange range)
        {
            if (range.IsEmpty || _ActiveStorage == null)
                return;
            ILinkedIdentifier[] lidsInRange = _ActiveStorage.Find(range, LinkedIdentifierFindOptions.ExclusiveAtStart);
            if (ArrayIsNullOrEmpty(lidsInRange))
                return;
            for (int lidIndex = 0; lidIndex < lidsInRange.Length; lidIndex++)
            {
                LinkedIdentifier lid = lidsInRange[lidIndex] as LinkedIdentifier;
                if (lid != null)
                    lid.MakeEndPushable();
            }
        }

        /// <summary>
        /// Makes the end of every link built in the current expansion pushable; does nothing
        /// outside an expansion.
        /// </summary>
        private void MakeExpansionLinksPushable()
        {
            if (_AllExpansionLists == null)
                return;
            foreach (LinkedIdentifierList list in _AllExpansionLists.Values)
                foreach (LinkedIdentifier lid in list)
                    lid.MakeEndPushable();
        }
        #endregion

        #region Events
        #region TemplateUndoContextOpened
        /// <summary>
        /// When a template undo context opens while links are active, each active link records an
        /// undo step that restores its range.
        /// </summary>
        private void ehTemplateUndoContextOpened()
        {
            if (_ActiveStorage == null || !_ActiveStorage.Active)
                return;

            TextView activeView = CodeRush.TextViews.Active;
            if (activeView == null)
                return;

            LinkedIdentifier[] activeLids = GetActiveLids();

            foreach (LinkedIdentifier tmpLid in activeLids)
                tmpLid.AddRangeRestoreUndo();
        }
        #endregion

        #region Remove/RemoveAll Buttons
        /// <summary>
        /// Context-menu button handlers; they break the active plain links, or the whole active
        /// list.
        /// </summary>
        private void ehRemoveLinkBtn_Click(object sender, MenuButtonClickEventArgs e)
        {
            BreakCurrentLID(false, false);
        }

        private void ehRemoveAllLinksBtn_Click(object sender, MenuButtonClickEventArgs e)
        {
            BreakAllLIDs();
        }
        #endregion

        #region Editor Character Typing
        /// <summary>
        /// Disposes any earlier saved selection before saving the active view's selection, so only
        /// one saved selection is held at a time.
        /// </summary>
        private void SaveSelection()
        {
            if (_SavedSelection != null)
            {
                _SavedSelection.Dispose();
                _SavedSelection = null;
            }

            TextView currentView = CodeRush.TextViews.Active;
            _SavedSelection = currentView != null ? currentView.Selection.Save() : null;
        }
        /// <summary>
        /// A saved selection is usable only while its view exists and is neither disposing nor
        /// disposed.
        /// </summary>
        private bool SelectionIsValid(ISavedSelection selection)
        {
            return selection != null && selection.TextView != null && !selection.TextView.IsDisposed && !selection.TextView.IsDisposing;
        }
        /// <summary>
        /// The view's scroll position is taken before the selection is restored and put back in
        /// finally, so restoring the selection does not leave the view scrolled. If Restore throws,
        /// the exception is logged and the saved selection is kept.
        /// </summary>
        private void RestoreSelection()
        {
            if (!SelectionIsValid(_SavedSelection))
                return;
            ViewPosition viewPosition = _SavedSelection.TextView.GetPosition();
            try
            {
                _SavedSelection.Restore();
                _SavedSelection.Dispose();
                _SavedSelection = null;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                if (viewPosition != null)
                {
                    viewPosition.Restore();
                    viewPosition.Dispose();
                }
            }
        }
        #endregion
        /// <summary>
        /// Ignored inside BeginChanges or while no active storage holds active links.
        /// </summary>
        private void LinkedIdentifiersPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
        {
            if (Changing || _ActiveStorage == null || !_ActiveStorage.Active)
                return;

            string commandName = ea.CommandName;

            switch (commandName)
            {
                // Enter with an active link while IntelliSense is open: a selected completion is
                // committed through Edit.InsertTab with the selection saved first, otherwise
                // IntelliSense is closed. Either way the default line break is cancelled.
                case CMD_EditBreakLine:
                    {
                        LinkedIdentifier activeLink = GetActiveLid();
                        if (activeLink != null && CodeRush.Windows.IsIntellisenseActive)
                        {
                            TextView activeView = _ActiveTextDocument.ActiveView;
                            DevExpress.CodeRush.Core.IIntellisenseEngine intellisense = CodeRush.Windows.IntellisenseEngine;
                            if (intellisense != null && intellisense.HasSelectedCompletionSet(activeView))
                            {
                                SaveSelection();
                                // The flag lets CommandExecuted restore the saved selection for
                                // this InsertTab only.
                                _InsertTabExecuting = true;
                                CodeRush.Command.Execute(CMD_EditInsertTab);
                                _InsertTabExecuting = false;
                            }
                            else
                            {
                                // Closes Intellisense, if open
                                CodeRush.Windows.CloseIntellisense(false);
                            }
                            ea.CancelDefault = true;
                        }
                    }
                    break;
                // The host's Rename command breaks every active link, and nothing else here runs
                // for it.
                case CMD_RenameVS:
                    {
                        BreakAllLinks();
                        return;
                    }
                // Refactor.Rename clears the active link's list.
                case "Refactor.Rename":
                    {
                        LinkedIdentifier link = GetActiveLid();
                        if (link != null && link.List != null)
                            link.List.Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores the selection saved before the intercepted InsertTab, and acts only while the
        /// flag set around that call is true.
        /// </summary>
        private void LinkedIdentifiersPlugIn_CommandExecuted(CommandExecutedEventArgs ea)
        {
            if (Changing)
                return;
            if (_ActiveTextDocument == null)
                return;
            if (!_InsertTabExecuting)
                return;

            var commandName = ea.CommandName;
            switch (commandName)
            {
                case CMD_EditInsertTab:
                    {
                        RestoreSelection();
                        break;
                    }
            }
        }

        /// <summary>
        /// Caret moves caused by a mouse click are skipped, and so are moves during changes or
        /// expansion; other moves re-evaluate the active link.
        /// </summary>
        private void LinkedIdentifiersPlugIn_CaretMoved(CaretMovedEventArgs ea)
        {
            if (Changing || _IsExpanding)
                return;
            if (ea.Reason == CaretMovedReason.MouseClick)
                return;
            if (_ActiveTextDocument == null)
                return;
            CheckActive();
        }

        /// <summary>
        /// Only the active document matters. The propagating link and the document are cleared
        /// first, so Deactivate runs with no edit in progress, and the storage reference is then
        /// dropped.
        /// </summary>
        private void LinkedIdentifiersPlugIn_DocumentClosing(DocumentEventArgs e)
        {
            if (_ActiveTextDocument != e.Document)
                return;
            _PropogatingLink = null;
            _ActiveTextDocument = null;
            if (_ActiveStorage != null && _ActiveStorage.Active)
                Deactivate();
            _ActiveStorage = null;
        }

        /// <summary>
        /// Saving commits the active link's pending change; null is passed as the new link, so the
        /// baseline becomes empty.
        /// </summary>
        private void LinkedIdentifiersPlugIn_DocumentSaved(DocumentEventArgs ea)
        {
            if (_ActiveTextDocument != ea.Document)
                return;
            if (_ActiveStorage != null && _ActiveStorage.Active)
                TriggerLinkedIdentifierCommitted(GetActiveLid(), null);
        }

        private void LinkedIdentifiersPlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs e)
        {
        }

        /// <summary>
        /// Only a right-button press arms the context-menu buttons built on mouse up.
        /// </summary>
        private void LinkedIdentifiersPlugIn_EditorMouseDown(EditorMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            _RightMouseButtonClicked = true;
        }

        /// <summary>
        /// Replaces the previous Break buttons with a new pair on the text editor menu when a link
        /// is active; the finally block clears the right-click flag even on the early return.
        /// </summary>
        private void LinkedIdentifiersPlugIn_EditorMouseUp(EditorMouseEventArgs ea)
        {
            if (!_RightMouseButtonClicked)
                return;

            if (_ActiveStorage == null)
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
                LinkedIdentifier activeLink = GetActiveLid();
                if (activeLink == null)
                    return;
                MenuBar bar = CodeRush.Menus.Bars[VsCommonBar.TextEditor];
                _RemoveLinkBtn = bar.AddButton();
                _RemoveLinkBtn.BeginGroup = true;
                _RemoveLinkBtn.Caption = "Break This Link";
                _RemoveLinkBtn.Click += new MenuButtonClickEventHandler(ehRemoveLinkBtn_Click);
                _RemoveAllLinksBtn = bar.AddButton();
                _RemoveAllLinksBtn.Caption = "Break All Links";
                _RemoveAllLinksBtn.Click += new MenuButtonClickEventHandler(ehRemoveAllLinksBtn_Click);
            }
            finally
            {
                _RightMouseButtonClicked = false;
            }
        }

        /// <summary>
        /// Painting is skipped during a rollback; colors are read from settings on every paint, so
        /// changes show at once.
        /// </summary>
        private void LinkedIdentifiersPlugIn_EditorPaint(EditorPaintEventArgs ea)
        {
            if (RollingBackLidChanges)
                return;
            if (_ActiveTextDocument == null)
                return;
            Color backColor = LinkedIdentifierSettings.FillColor;
            Color identifierColor = LinkedIdentifierSettings.BorderColor;
            Color navLinkColor = clrsNavigationLinks.Color;
            Color navFieldColor = clrsNavigationFields.Color;

            _ActiveStorage.GdiPaint(ea, identifierColor, backColor, navLinkColor, navFieldColor);
        }

        /// <summary>
        /// Lets the active storage add link areas to the region validated for repaint.
        /// </summary>
        private void LinkedIdentifiersPlugIn_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            if (_ActiveTextDocument == null)
                return;
            _ActiveStorage.GdiValidateClipRegion(ea);
        }

        /// <summary>
        /// Repaints the active document's views only when one of the three link option pages
        /// changed.
        /// </summary>
        private void LinkedIdentifiersPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptLinkedIdentifiers)) || ea.OptionsPages.Contains(typeof(OptNavLinks)) ||
                ea.OptionsPages.Contains(typeof(OptNavFields)))
                if (_ActiveTextDocument != null)
                    _ActiveTextDocument.RefreshViews();
        }

        /// <summary>
        /// Same filters as CaretMoved: mouse-click selections, changes and expansion are skipped.
        /// </summary>
        private void LinkedIdentifiersPlugIn_SelectionChanged(SelectionChangedEventArgs ea)
        {
            if (Changing || _IsExpanding)
                return;
            if (ea.Reason == SelectionChangedReason.MouseClick)
                return;
            if (_ActiveTextDocument == null)
                return;
            CheckActive();
        }

        /// <summary>
        /// Returns the cached storage for the active document, or the document's own storage
        /// (created when needed) for another document; null for a null document.
        /// </summary>
        private LinkedIdentifierStorage GetActiveStorate(TextDocument document)
        {
            LinkedIdentifierStorage result = null;
            if (_ActiveTextDocument != null && _ActiveTextDocument == document)
                result = _ActiveStorage;
            else if (document != null)
                result = GetStorageFromTextDocument(document);
            return result;
        }

        /// <summary>
        /// A pending reset flag is consumed and reported as no reset. Otherwise a reset is needed
        /// when the link text differs from FormattedText, compared case-sensitively. Example: Text
        /// "Foo" and FormattedText "foo" need a reset.
        /// </summary>
        private bool CheckResetLinkNecessity(LinkedIdentifier link)
        {
            if (link == null)
                return false;

            if (link.WasReset)
            {
                link.ClearResetState();
                return false;
            }

            return string.Compare(link.Text, link.FormattedText, false) != 0;
        }

        /// <summary>
        /// Runs inside BeginChanges, so events raised by these edits are ignored. When a reset is
        /// needed, nothing is propagated. An undo unit is opened only for non-async changes, and
        /// the link text is validated against the range before the change before it is propagated.
        /// </summary>
        private void CheckPropogation(LinkedIdentifier link, SourceRange initialLinkRange, bool isAsyncChange, out bool needResetText)
        {
            BeginChanges();
            try
            {
                needResetText = CheckResetLinkNecessity(link);
                if (needResetText)
                    return;

                var undoUnit = PrepareForTextInsertion(link, !isAsyncChange);
                try
                {
                    link.ValidateLinkText(initialLinkRange);
                    PropogateLidChanges(link, isAsyncChange);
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
        /// True when the link belongs to a list built by the current expansion; edits made while a
        /// template expands are not propagated.
        /// </summary>
        private bool LinkInActiveTemplate(LinkedIdentifier link)
        {
            if (link == null)
                return false;

            Hashtable lists = _AllExpansionLists;
            if (lists == null)
                return false;

            foreach (object obj2 in lists.Values)
            {
                LinkedIdentifierList list = obj2 as LinkedIdentifierList;
                if (list != null && list.Contains(link))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignored during rollback, propagation, changes or commits. An edit in a nav field re-runs
        /// CheckActive with clearOnTyping, which deactivates the field. For other links, the first
        /// edit to a link starts a propagation, and a further edit to the same link starts a new
        /// one. An edit in another link while one is propagating only counts down that link's inner
        /// propagations.
        /// </summary>
        private void ProcessTextChanging(TextDocument docunent, SourcePoint editPoint, bool isAsyncChange, out bool needResetText)
        {
            needResetText = false;
            if (docunent == null || RollingBackLidChanges || Propogating || Changing || _IsCommiting)
                return;
            LinkedIdentifierStorage storage = GetActiveStorate(docunent);
            if (storage == null)
                return;

            LinkedIdentifier tmpLid = storage.GetLinkAtPoint(editPoint) as LinkedIdentifier;
            bool linkIsNavField = tmpLid != null && tmpLid.IsNavField;
            if (linkIsNavField)
            {
                _PropogatingLink = null;
                CheckActive(linkIsNavField, true);
            }
            else
            {
                if (LinkInActiveTemplate(tmpLid))
                    return;

                if (_PropogatingLink != null && _PropogatingLink == tmpLid)
                    _PropogatingLink = null;

                bool startPropogation = false;
                if (_PropogatingLink == null)
                {
                    _PropogatingLink = tmpLid;
                    startPropogation = _PropogatingLink != null;
                }
                if (_PropogatingLink != null)
                {
                    // Undo, document formatting or a column selection abandon the propagation and
                    // only re-validate the edited link's text.
                    if (CodeRush.UndoStack.IsUndoing || CodeRush.Documents.Formatting || (CodeRush.Selection.Exists && CodeRush.Selection.State == SelectedState.Column))
                    {
                        _PropogatingLink = null;
                        if (tmpLid != null)
                            tmpLid.ValidateLinkText(DevExpress.CodeRush.StructuralParser.SourceRange.Empty, false);

                    }
                    else
                    {
                        if (startPropogation)
                        {
                            SourceRange linkRange = SourceRange.Empty;
                            // The range before the change is passed only when TextBufferChanging
                            // recorded this same link; otherwise an empty range is used.
                            if (_ChangingLink == _PropogatingLink)
                                linkRange = _ChangingLinkRange;
                            CheckPropogation(_PropogatingLink, linkRange, isAsyncChange, out needResetText);
                        }
                        else
                            _PropogatingLink.DecreaseInnerPropogationsCount();
                        // The propagating link is kept while inner propagations are pending or a
                        // reset is needed; ehPostTextChanged then resets it.
                        if (_PropogatingLink.InnerPropogationsCount <= 0 && !needResetText)
                            _PropogatingLink = null;
                    }
                }
                if (tmpLid != null)
                    tmpLid.ValidateEmptyLinkAdornment();
            }
        }

        /// <summary>
        /// Shrinks or removes link ranges hit by a deletion. It is skipped during rollback,
        /// propagation, changes, formatting, a delete lock or an empty deletion, and while the
        /// active link still has inner propagations pending.
        /// </summary>
        private void ProcessTextDeletion(TextDocument document, SourceRange deletion)
        {
            if (RollingBackLidChanges || Propogating || Changing || CodeRush.Documents.Formatting || DeleteLocked || deletion.IsEmpty)
                return;

            LinkedIdentifierStorage storage = GetActiveStorate(document);
            if (storage == null)
                return;

            LinkedIdentifier tmpLink = storage.GetActiveLink();
            if (tmpLink != null && tmpLink.InnerPropogationsCount > 0)
                return;

            storage.DeleteRange(deletion, true);
        }

        /// <summary>
        /// Before every buffer change, the previous record is cleared. For insertions and
        /// replacements, the link at the change start and its recent range are recorded for
        /// ProcessTextChanging.
        /// </summary>
        private void EventNexus_TextBufferChanging(TextBufferChangingEventArgs ea)
        {
            _ChangingLink = null;
            _ChangingLinkRange = SourceRange.Empty;
            if (ActiveStorage != null)
            {
                if (ea.TextChangeType == TextChangeType.Insertion || ea.TextChangeType == TextChangeType.DeletionAndInsertion)
                {
                    _ChangingLink = ((LinkedIdentifierStorage)ActiveStorage).GetLinkAtPoint(ea.DeletionRange.Start) as LinkedIdentifier;
                    _ChangingLinkRange = _ChangingLink != null ? _ChangingLink.RecentRange : SourceRange.Empty;
                }
            }
        }

        private void LinkedIdentifiersPlugIn_TextChanged(TextChangedEventArgs ea)
        {
            // Pure insertions are handled later in ehPostTextChanged; only deletions and
            // replacements are processed here.
            if (ea.ChangeType == TextChangeType.Deletion || ea.ChangeType == TextChangeType.DeletionAndInsertion)
            {
                // Process a deletion on text changed since we need to corect links after VS updates a document.
                ProcessTextDeletion(ea.TextDocument, ea.Deletion);
            }
        }


        /// <summary>
        /// The edit point is the insertion start, or the deletion start for a pure deletion. The
        /// selection is saved before processing when a link is active and no propagation is
        /// running. A needed reset clears the propagating link before resetting its text. Otherwise
        /// the selection restore is posted; the finally block always clears the record from
        /// TextBufferChanging.
        /// </summary>
        private void ehPostTextChanged(TextChangedEventArgs ea)
        {
            try
            {
                SourcePoint editPoint = ea.Insertion.Start;
                if (ea.ChangeType == TextChangeType.Deletion)
                    editPoint = ea.Deletion.Start;
                LinkedIdentifier currentLink = GetActiveLid();
                if (!Propogating && currentLink != null)
                    SaveSelection();
                bool needResetText;
                ProcessTextChanging(ea.TextDocument, editPoint, true, out needResetText);
                if (needResetText && _PropogatingLink != null)
                {
                    LinkedIdentifier link = _PropogatingLink;
                    _PropogatingLink = null;
                    link.ResetText();
                }
                else
                if (!Propogating)
                    PostRestoreSelectionCallback(currentLink);
            }
            finally
            {
                _ChangingLinkRange = SourceRange.Empty;
                _ChangingLink = null;
            }
        }

        /// <summary>
        /// Restores the current selection after UI thread is not busy.
        /// </summary>
        private void PostRestoreSelectionCallback(LinkedIdentifier lid)
        {
            // At most one restore is pending at a time, and none is posted during undo, redo or
            // template expansion. The callback runs later through the current synchronization
            // context and always clears the pending flag; without a context nothing is posted.
            if (lid == null)
                return;
            if (_RestoreSelectionPosted)
                return;

            bool undoing = CodeRush.UndoStack.IsUndoing;
            bool redoing = CodeRush.UndoStack.IsRedoing;
            bool inTemplate = CodeRush.TextExpansions.IsExpanding;
            if (undoing || redoing || inTemplate)
                return;
            _RestoreSelectionPosted = true;
            System.Threading.SendOrPostCallback lambda = (object state) =>
                    {
                        try
                        {
                            bool goOn = TextDocument.Active != null;
                            if (goOn)
                                RestoreSelection();
                        }
                        finally
                        {
                            _RestoreSelectionPosted = false;
                        }
                    };
            System.Threading.SynchronizationContext syncContext = System.Threading.SynchronizationContext.Current;
            if (syncContext != null)
                syncContext.Post(lambda, null);
        }

        private void ehIntellisenseDeactivated()
        {
        }

        /// <summary>
        /// Picks up or creates the document's storage. CheckActive without hint updates runs only
        /// for code windows. A storage that was active before and is still active afterwards is
        /// activated again, reopening the source update and raising activation events.
        /// </summary>
        private void LinkedIdentifiersPlugIn_TextDocumentActivated(TextDocumentEventArgs e)
        {
            _ActiveTextDocument = e.TextDocument;

            if (_ActiveTextDocument == null)
                return;

            _ActiveStorage = GetStorageFromTextDocument(e.TextDocument);
            bool wasActivated = _ActiveStorage.Active;

            if (_ActiveTextDocument.ActiveWindow != null && CodeRush.Windows.IsCodeWindow(_ActiveTextDocument.ActiveWindow))
                CheckActive(false, false);

            if (wasActivated && _ActiveStorage.Active)
                Activate();
        }

        /// <summary>
        /// Adopts the document that is active when loading finishes, without running CheckActive.
        /// </summary>
        private void ehEventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            _ActiveTextDocument = CodeRush.Documents.ActiveTextDocument;
            if (_ActiveTextDocument == null)
                return;

            _ActiveStorage = GetStorageFromTextDocument(this._ActiveTextDocument);
        }

        /// <summary>
        /// Closes the source update and commits through Deactivate when links were active, then
        /// forgets the document and storage.
        /// </summary>
        private void LinkedIdentifiersPlugIn_TextDocumentDeactivated(TextDocumentEventArgs e)
        {
            _ActiveTextDocument = null;

            if (_ActiveStorage != null && _ActiveStorage.Active)
                Deactivate();

            _ActiveStorage = null;
        }

        /// <summary>
        /// Updates hints after the timer delay when a view becomes active and a storage exists.
        /// </summary>
        private void LinkedIdentifiersPlugIn_TextViewActivated(TextViewEventArgs ea)
        {
            if (_ActiveStorage == null)
                return;

            UpdateShortcutHints(true);
        }

        /// <summary>
        /// Hints stay visible when focus moved into the hint window itself.
        /// </summary>
        private void LinkedIdentifiersPlugIn_TextViewDeactivated(TextViewEventArgs ea)
        {
            if (!CodeRush.Hints.ShortcutsHintIsFocused)
                HideShortcutHints();
        }

        /// <summary>
        /// Undo and redo re-evaluate the active link, since the other handlers ignore the edits
        /// they make.
        /// </summary>
        private void LinkedIdentifiersPlugIn_UndoExecuted(UndoExecutedEventArgs ea)
        {
            CheckActive();
        }

        private void LinkedIdentifiersPlugIn_RedoExecuted(RedoExecutedEventArgs ea)
        {
            CheckActive();
        }
        #endregion

        /// <summary>
        /// Only End and Home are handled, both through HandleLidSelection.
        /// </summary>
        private void ehKeyPressed(KeyPressedEventArgs ea)
        {
            switch (ea.KeyCode)
            {
                case (int)System.Windows.Forms.Keys.End:
                    HandleLidEndKey(ea);
                    break;

                case (int)System.Windows.Forms.Keys.Home:
                    HandleLidHomeKey(ea);
                    break;
            }
        }

        private void HandleLidHomeKey(KeyPressedEventArgs ea)
        {
            HandleLidSelection(ea, (lid) => lid.Range.Start);
        }

        private void HandleLidEndKey(KeyPressedEventArgs ea)
        {
            HandleLidSelection(ea, (lid) => lid.Range.End);
        }

        /// <summary>
        /// Moves the caret to the link's end or start, or with Shift extends the selection from its
        /// anchor (or from the caret) to that point, and eats the key. If the caret is already
        /// there the key passes through. Example: link spanning columns 5 to 12, caret at 8: End
        /// goes to 12; a second End is handled normally.
        /// </summary>
        private void HandleLidSelection(KeyPressedEventArgs ea, Func<LinkedIdentifier, SourcePoint> getLidPoint)
        {
            var lid = GetActiveLid();
            if (lid == null)
                return;

            var lidPoint = getLidPoint(lid);
            var caretPoint = CodeRush.Caret.SourcePoint;
            if (lidPoint == caretPoint)
                return;

            bool shiftKeyDown = ea.ShiftKeyDown;
            if (shiftKeyDown)
            {
                var anchorPoint = caretPoint;
                var activePoint = lidPoint;
                if (CodeRush.Selection.Exists)
                {
                    SourcePoint selectionAnchor, selectionActive;
                    CodeRush.Selection.GetPoints(out selectionAnchor, out selectionActive);
                    anchorPoint = selectionAnchor;
                }
                CodeRush.Selection.SelectRange(anchorPoint, activePoint);
            }
            else
            {
                CodeRush.Caret.MoveTo(lidPoint);
            }
            ea.EatKey();
        }

        #region Color settings
        /// <summary>
        /// Shared Changed handler for both nav color groups and the linked identifier settings; it
        /// refreshes ColorInfo, then repaints the active document's views.
        /// </summary>
        private void clgNavigationLinks_Changed(object sender, ColorSettingsChangedEventArgs e)
        {
            UpdateLinkColorInfo();
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument == null)
                return;

            activeDocument.RefreshViews();
        }

        /// <summary>
        /// Only for the default scheme: loads the nav-link options page settings and offers their
        /// line color as the default.
        /// </summary>
        private void clgNavigationLinks_CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs e)
        {
            if (e == null || !e.IsDefaultScheme)
                return;

            NavLinksSettings settings = new NavLinksSettings();
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptNavLinks)))
            {
                settings.Load(storage);
            }
            e.SetDefaultColor(clrsNavigationLinks, settings.LineColor);
        }

        /// <summary>
        /// Uses the nav-link options page as the color preview when the integrated options dialog
        /// exists.
        /// </summary>
        private void clgNavigationLinks_PreparePreviewProvider(object sender, PrepareColorSettingPreviewProviderEventArgs e)
        {
            if (CodeRush.Options.IntegratedOptionsDialog == null)
                return;

            e.Provider = CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptNavLinks)) as IColorSamplePreviewProvider;
        }

        /// <summary>
        /// Only for the default scheme: loads the nav-field options page settings and offers their
        /// line color as the default.
        /// </summary>
        private void clgNavigationFields_CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs e)
        {
            if (e == null || !e.IsDefaultScheme)
                return;

            NavFieldsSettings settings = new NavFieldsSettings();
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptNavFields)))
            {
                settings.Load(storage);
            }
            e.SetDefaultColor(clrsNavigationFields, settings.LineColor);
        }

        /// <summary>
        /// Uses the nav-field options page as the color preview when the integrated options dialog
        /// exists.
        /// </summary>
        private void clgNavigationFields_PreparePreviewProvider(object sender, PrepareColorSettingPreviewProviderEventArgs e)
        {
            if (CodeRush.Options.IntegratedOptionsDialog == null)
                return;

            e.Provider = CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptNavFields)) as IColorSamplePreviewProvider;
        }

        /// <summary>
        /// Uses the linked identifiers options page as the color preview when the integrated
        /// options dialog exists.
        /// </summary>
        private void linkedIdentifierSettings_PreparePreviewProvider(object sender, PrepareColorSettingPreviewProviderEventArgs e)
        {
            if (CodeRush.Options.IntegratedOptionsDialog == null)
                return;

            e.Provider = CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptLinkedIdentifiers)) as IColorSamplePreviewProvider;
        }
        #endregion
        #endregion
        #endregion
        #region ILinkedIdentifierEngine Implementation
        /// <summary>
        /// Creates the document's storage when it has none yet; a null document throws.
        /// </summary>
        public ILinkedIdentifier[] Find(TextDocument textDoc, SourceRange range, LinkedIdentifierFindOptions options)
        {
            if (textDoc == null)
                throw new ArgumentNullException("textDoc");

            ILinkedIdentifierStorage storage = GetStorageFromTextDocument(textDoc);
            if (storage == null)
                return new ILinkedIdentifier[] { };

            return storage.Find(range, options);
        }
        public ILinkedIdentifier[] Find(TextDocument textDoc, SourceRange range)
        {
            return Find(textDoc, range, LinkedIdentifierFindOptions.None);
        }
        public ILinkedIdentifierStorage GetStorage(TextDocument textDoc)
        {
            return GetStorageFromTextDocument(textDoc);
        }
        /// <summary>
        /// Re-evaluates link state only for the active document.
        /// </summary>
        public void Invalidate(TextDocument textDoc)
        {
            if (textDoc != _ActiveTextDocument)
                return;

            CheckActive();
        }
        /// <summary>
        /// Nesting counter; callers pair each LockDelete with UnlockDelete, as
        /// TriggerLinkedIdentifierCommitted does in finally.
        /// </summary>
        public void LockDelete()
        {
            _DeleteLockCount++;
        }
        public void UnlockDelete()
        {
            _DeleteLockCount--;
        }
        public void BreakAllLinks()
        {
            BreakAllLIDs();
        }
        /// <summary>
        /// Breaks links in the range of the given document's storage, then re-evaluates the active
        /// document even when it is a different one.
        /// </summary>
        public void BreakAllLinksInRange(TextDocument document, SourceRange range)
        {
            LinkedIdentifierStorage storage = GetStorageFromTextDocument(document);
            if (storage != null)
            {
                storage.BreakLinksInRange(range);
            }

            CheckActive();
        }

        /// <summary>
        /// Consolidates the links in the specified ranges upon one list in the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="ranges">The ranges.</param>
        public void ConsolidateLinks(TextDocument document, params SourceRange[] ranges)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (ranges == null)
                throw new ArgumentNullException("ranges");

            ILinkedIdentifierStorage storage = GetStorage(document);
            if (storage == null)
                return;
            ArrayList foundLids = new ArrayList();
            for (int tmpRangeIndex = 0; tmpRangeIndex < ranges.Length; tmpRangeIndex++)
                foundLids.AddRange(Find(document, ranges[tmpRangeIndex]));

            Hashtable lists = new Hashtable();
            foreach (ILinkedIdentifier tmpIdentifier in foundLids)
            {
                string text = tmpIdentifier.Text;
                if (!lists.ContainsKey(text))
                    lists.Add(text, storage.NewList(tmpIdentifier.List.Options));
                ILinkedIdentifierList tmpList = (ILinkedIdentifierList)lists[text];
                tmpList.Add(tmpIdentifier.Range);
            }
            foreach (LinkedIdentifier tmpLid in foundLids)
                if (!tmpLid.IsDisposed && !tmpLid.IsDisposing)
                    tmpLid.Dispose();
            CheckActive();
        }
        /// <summary>
        /// Drops the saved selection so no pending restore can move the caret.
        /// </summary>
        public void CancelSelectionRestoring()
        {
            if (_SavedSelection != null)
                _SavedSelection.Dispose();
            _SavedSelection = null;
        }
        /// <summary>
        /// Sets the commit baseline and marks it overridden, so Activate keeps it until the next
        /// commit clears the mark.
        /// </summary>
        void ILinkedIdentifierEngine.SetOriginalText(string text)
        {
            _OriginalText = text;
            _OriginalTextOverriden = true;
        }
        /// <summary>
        /// The outermost call disables the idle timer and navigation monitor and opens a source
        /// update; EndLidChangeRollback undoes them in reverse order.
        /// </summary>
        void ILinkedIdentifierEngine.BeginLidChangeRollback()
        {
            m_RollingBackLidChangesCount++;
            if (m_RollingBackLidChangesCount == 1)
            {
                CodeRush.DisableIdleTimer();
                CodeRush.DisableNavigationMonitor();
                CodeRush.Source.BeginUpdate();
            }
        }

        /// <summary>
        /// An End without a matching Begin is logged with its stack trace and ignored, so the count
        /// never goes below zero.
        /// </summary>
        void ILinkedIdentifierEngine.EndLidChangeRollback()
        {
            if (m_RollingBackLidChangesCount == 0)
            {
                Log.SendWarningWithStackTrace("Unbalanced call to ILinkedIdentifierEngine.BeginLidChangesRollback()/EndLidChangesRollback()");
                return;
            }

            m_RollingBackLidChangesCount--;
            if (m_RollingBackLidChangesCount == 0)
            {
                CodeRush.Source.EndUpdate();
                CodeRush.EnableNavigationMonitor();
                CodeRush.ResumeIdleTimer();
            }
        }
        #endregion


        #region LinkedIdentifiers engine methods
        #region Begin/EndChanges methods
        private bool Changing
        {
            get { return _ChangesCount > 0; }
        }
        #endregion

        #region ColorInfo and default LinkedIdentifiersColorGroup
        /// <summary>
        /// Created on first use and filled from the current settings; UpdateLinkColorInfo does
        /// nothing before that.
        /// </summary>
        private LinkColorInfo ColorInfo
        {
            get
            {
                if (_ColorInfo == null)
                {
                    _ColorInfo = new LinkColorInfo();
                    UpdateLinkColorInfo();
                }

                return _ColorInfo;
            }
        }
        private LinkedIdentifierSettings _LinkedIdentifierSettings;
        /// <summary>
        /// Normally created in RegisterLinkedIdentifiersColorGroup; the getter creates an
        /// unregistered instance if it is read first.
        /// </summary>
        public LinkedIdentifierSettings LinkedIdentifierSettings
        {
            get
            {
                if (_LinkedIdentifierSettings == null)
                    _LinkedIdentifierSettings = new LinkedIdentifierSettings();
                return _LinkedIdentifierSettings;
            }
        }

        #endregion
        #endregion
        #region ILinkedIdentifierEngine Members
        #region Properties
        /// <summary>
        /// Gets the active linked identifier storage.
        /// </summary>
        /// <value>The active linked identifier storage.</value>
        public ILinkedIdentifierStorage ActiveStorage
        {
            get { return _ActiveStorage; }
        }
        /// <summary>
        /// Gets the active text document.
        /// </summary>
        /// <value>The active text document.</value>
        public TextDocument ActiveTextDocument
        {
            get { return _ActiveTextDocument; }
        }
        /// <summary>
        /// Gets a value indicating whether sctive link is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active
        {
            // True only with an active document and a storage that reports active links; the
            // context providers require it.
            get { return _ActiveTextDocument != null && _ActiveStorage != null && _ActiveStorage.Active; }
        }
        /// <summary>
        /// Gets a value indicating whether engine delete is locked.
        /// </summary>
        /// <value><c>true</c> if delete is locked; otherwise, <c>false</c>.</value>
        public bool DeleteLocked
        {
            get { return _DeleteLockCount > 0; }
        }
        /// <summary>
        /// Gets the active link.
        /// </summary>
        /// <value>The active link.</value>
        public ILinkedIdentifierInfo ActiveLink
        {
            get
            {
                return GetActiveLid();
            }
        }
        public bool RollingBackLidChanges
        {
            get { return m_RollingBackLidChangesCount > 0; }
        }

        bool ILinkedIdentifierEngine.IntellisenseWasPropogated
        {
            get { return _IntellisenseWasPropogated; }
            set { _IntellisenseWasPropogated = value; }
        }

        bool ILinkedIdentifierEngine.Changing
        {
            get { return Changing; }
        }
        #endregion
        #endregion


        #region Confirm Changes

        /// <summary>
        /// True only while the Confirm Changes UI is open and the active link carries replacement
        /// info.
        /// </summary>
        private bool ReplacementModeIsActive()
        {
            bool confirmChangesUIIsActive = CodeRush.ConfirmChanges.UIIsActive;
            if (!confirmChangesUIIsActive)
                return false;
            LinkedIdentifier activeLid = GetActiveLid();
            return activeLid != null && activeLid.HasReplacementInfo();
        }
        /// <summary>
        /// Closes the Confirm Changes UI with true, which the break-all and commit actions use
        /// instead of breaking the links themselves.
        /// </summary>
        private void CommitReplacements()
        {
            CodeRush.ConfirmChanges.CloseUI(true);
        }
        #endregion
    }
}
