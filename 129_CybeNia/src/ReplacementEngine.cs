/*
 * Coordinates confirmation of multi-location text replacements inside the CodeRush editor host. It
 * decides per feature and language whether a batch is applied at once or shown for confirmation.
 * MakeReplacements and LinkRanges first Stop any earlier session, then ask GetCurrentFeatureMode.
 * That mode comes from stored per-language feature modes, or from the global ShowDialog option.
 * When confirmation is needed, ranges are linked as identifiers through the ReplacementsExecutor
 * singleton and a hint, smart hint or tool window is shown. Window events or the registered
 * actions end the session through CommitChanges or rollback, and Clear resets the shared session
 * fields. Editor events stop the session, while key and link events drive the inline preview
 * painter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;


namespace CybeNia
{
    /// <summary>
    /// Replacement engine.
    /// </summary>
    public class ReplacementEngine : StandardPlugIn, IConfirmChangesEngine
    {
        #region Initialization

        /// <summary>
        /// InitializeComponent creates the actions and context provider whose handlers appear at
        /// the end of the class.
        /// </summary>
        public ReplacementEngine()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Registers this instance as the host's confirm-changes engine; FinalizePlugIn
            // unregisters it.
            CodeRush.Interfaces.RegisterConfirmChangesEngine(this);
            // _Replacements must exist before HandleEvents, which subscribes to its
            // ReplacementStateChanged event.
            _Replacements = new ReplacementsInfo();
            HandleEvents();
        }

        public override void FinalizePlugIn()
        {
            // Teardown runs in reverse of initialization: events first, then registration, then
            // the UI manager.
            UnHandleEvents();
            CodeRush.Interfaces.UnRegisterConfirmChangesEngine();
            // The manager is created lazily, so it is still null if no UI was ever shown.
            if (_VSDependentUIManager != null)
            {
                _VSDependentUIManager.Stop();
            }
            base.FinalizePlugIn();
        }

        #endregion

        #region Events

        /// <summary>
        /// Both the whole-group and single-item activation events go to one handler, so either kind
        /// of link activation shows a preview.
        /// </summary>
        private void HandleEvents()
        {
            EventNexus.PostTextChanged += ehEventNexus_PostTextChanged;
            EventNexus.SmartTagShowing += ehEventNexus_SmartTagShowing;
            EventNexus.LinkedIdentifierItemDeactivated += new LinkedIdentifierEventHandler(ehEventNexus_LinkedIdentifierItemDeactivated);
            EventNexus.LinkedIdentifierActivated += new LinkedIdentifierEventHandler(ehEventNexus_LinkedIdentifierActivated);
            EventNexus.LinkedIdentifierItemActivated += new LinkedIdentifierEventHandler(ehEventNexus_LinkedIdentifierActivated);
            EventNexus.ShortcutsHintShow += new DefaultHandler(ehEventNexus_ShortcutsHintShow);
            EventNexus.BeforeSolutionClosing += new DefaultHandler(ehEventNexus_BeforeSolutionClosing);
            EventNexus.EditorSizeChanged += new EditorEventHandler(ehEventNexus_EditorSizeChanged);
            EventNexus.KeyDown += new KeyDownEventHandler(ehEventNexus_KeyDown);
            EventNexus.KeyUp += new KeyUpEventHandler(ehEventNexus_KeyUp);
            EventNexus.WindowMoved += new WindowMovedHandler(ehWindowMoved);
            // The subscription is tied to the current ReplacementsInfo instance, so code that
            // swaps the instance must move it.
            _Replacements.ReplacementStateChanged += new EventHandler<ReplacementStateChangedEventArgs>(ehReplacementStateChanged);
        }

        /// <summary>
        /// Removing with freshly constructed delegates works because .NET delegate equality
        /// compares target and method, not the instance.
        /// </summary>
        private void UnHandleEvents()
        {
            EventNexus.PostTextChanged -= ehEventNexus_PostTextChanged;
            EventNexus.SmartTagShowing -= ehEventNexus_SmartTagShowing;
            EventNexus.LinkedIdentifierItemDeactivated -= new LinkedIdentifierEventHandler(ehEventNexus_LinkedIdentifierItemDeactivated);
            EventNexus.LinkedIdentifierActivated -= new LinkedIdentifierEventHandler(ehEventNexus_LinkedIdentifierActivated);
            EventNexus.LinkedIdentifierItemActivated -= new LinkedIdentifierEventHandler(ehEventNexus_LinkedIdentifierActivated);
            EventNexus.ShortcutsHintShow -= new DefaultHandler(ehEventNexus_ShortcutsHintShow);
            EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehEventNexus_BeforeSolutionClosing);
            EventNexus.EditorSizeChanged -= new EditorEventHandler(ehEventNexus_EditorSizeChanged);
            EventNexus.KeyDown -= new KeyDownEventHandler(ehEventNexus_KeyDown);
            EventNexus.KeyUp -= new KeyUpEventHandler(ehEventNexus_KeyUp);
            EventNexus.WindowMoved -= new WindowMovedHandler(ehWindowMoved);
            _Replacements.ReplacementStateChanged -= new EventHandler<ReplacementStateChangedEventArgs>(ehReplacementStateChanged);
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Loaded on first use by the Options property and replaced by ehOptionsChanged.
        /// </summary>
        private ReplacementOptions _Options;
        /// <summary>
        /// The batch of the current session; Clear and MakeReplacements swap the instance rather
        /// than mutate it.
        /// </summary>
        private ReplacementsInfo _Replacements;

        /// <summary>
        /// Deferred commit work set only on the prompting path of MakeReplacements; CommitChanges
        /// invokes it once and nulls it.
        /// </summary>
        private ReplacementAction _CurrentReplacementAction;

        /// <summary>
        /// Links created by SetUpLinksOnRanges for the replacements awaiting confirmation;
        /// BreakAllLinks and Clear release it.
        /// </summary>
        private IMultiDocumentLinkedIdentifierContainter _CurrentLinkContainer;
        /// <summary>
        /// Container that receives the silent pass of MakeReplacements and the final full run;
        /// cancellation breaks it through BreakSilentReplacementsLinks.
        /// </summary>
        private IMultiDocumentLinkedIdentifierContainter _CurrentReplacementsLinkContainer;

        /// <summary>
        /// Feature whose name and mode select the confirmation mode in GetCurrentFeatureMode.
        /// </summary>
        private IFeatureInfo _CurrentFeature;
        private string _UndoDescription;
        private FeatureLanguages _FeatureLanguages;
        private VSDependentUIManager _VSDependentUIManager;

        /// <summary>
        /// Last propagation passed to SetUpLinksOnRanges; EntireFile makes Clear and
        /// BreakLinksNeeded break links unconditionally.
        /// </summary>
        private Propagation _Propagation;
        private LinkType _LinkType;
        private bool _IsNavFields;
        /// <summary>
        /// True only while ActivateUI runs, so UIIsActive reports active before a window has been
        /// assigned.
        /// </summary>
        private bool _UIActivation;

        private PreviewChangesPainter _PreviewPainter;
        private IConfirmChangesWindow _ConfirmChangesWindow;
        
        /// <summary>
        /// Set by ShowPreview only when changes were found and cleared by HidePreview; the key
        /// handlers branch on it.
        /// </summary>
        private bool _PreviewIsActive;
        /// <summary>
        /// Passed to the executor both when linking and when running, so links and final edits use
        /// the same selection.
        /// </summary>
        private LinkSelection _ActiveLinkSelection;
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false without a link container. Returns true for EntireFile propagation,
        /// otherwise only when the active text view has focus.
        /// </summary>
        private bool BreakLinksNeeded()
        {
            if (_CurrentLinkContainer == null)
            {
                return false;
            }

            if (_Propagation == Propagation.EntireFile)
                return true;
            TextView textView = CodeRush.TextViews.Active;
            return textView != null && textView.IsFocused;
        }

        private void Stop()
        {
            // Hides the UI and resets state; links are still broken by Clear when the propagation
            // is EntireFile.
            Stop(false);
        }

        private void Stop(bool breakLinksNeeded)
        {
            HideUI();
            Clear(breakLinksNeeded);
        }

        /// <summary>
        /// Window events are detached first so the engine stops reacting to this window before it
        /// is hidden.
        /// </summary>
        private void HideDialog()
        {
            if (_ConfirmChangesWindow == null)
                return;

            UnsubscribeWindowEvents(_ConfirmChangesWindow);

            // The tool window is hidden through its static HideWindow; hints go through the UI
            // manager below.
            if (_ConfirmChangesWindow is ConfirmChangesWindow)
                ConfirmChangesWindow.HideWindow();

            VSDependentUIManager.HideItem(_ConfirmChangesWindow as IVSDependentUI, true);
            // Nulling the field makes UIIsActive fall back to _UIActivation and makes Hint return
            // null.
            _ConfirmChangesWindow = null;
        }

        private void HideUI()
        {
            HideDialog();
            // After the dialog, the manager hides every other item it shows, including the preview
            // painter registered by the PreviewPainter property.
            VSDependentUIManager.HideUI();
        }

        private void SubscribeWindowEvents(IConfirmChangesWindow window)
        {
            // ShowConfirmChangesWindow calls this even when no window was created, for example
            // when ShowSmartHint finds no replacements.
            if (window == null)
                return;
            window.Committed += new EventHandler(ehWindow_Committed);
            window.Canceled += new EventHandler(ehWindow_Canceled);
            window.ChangeDialogMode += new EventHandler<ChangeDialogModeEventArgs>(ehWindow_ChangeWindowType);
            window.Disabled += new EventHandler(ehWindow_Disabled);
        }

        private void UnsubscribeWindowEvents(IConfirmChangesWindow window)
        {
            if (window == null)
                return;

            window.Committed -= new EventHandler(ehWindow_Committed);
            window.Canceled -= new EventHandler(ehWindow_Canceled);
            window.ChangeDialogMode -= new EventHandler<ChangeDialogModeEventArgs>(ehWindow_ChangeWindowType);
            window.Disabled -= new EventHandler(ehWindow_Disabled);
        }

        /// <summary>
        /// Resets all per-session state. Fields are nulled before the collections are cleared, and
        /// the executor is reset last. _Replacements is replaced with a fresh instance, not
        /// cleared, so a caller's batch is left untouched; ehReplacementStateChanged moves with it.
        /// </summary>
        private void Clear(bool breakLinksNeeded)
        {
            // Must run before _PreviewPainter is nulled, because HidePreview returns early once
            // the painter field is null.
            HidePreview();

            _PreviewPainter = null;
            _ConfirmChangesWindow = null;

            _CurrentFeature = null;
            _UndoDescription = null;
            _CurrentReplacementAction = null;
            
            if (_VSDependentUIManager != null)
            {
                _VSDependentUIManager.Clear();
            }
            // Detached from the old instance so it no longer raises into this engine after being
            // replaced.
            if ( (_Replacements != null) )
            {
                _Replacements.ReplacementStateChanged -= new EventHandler<ReplacementStateChangedEventArgs>(ehReplacementStateChanged);
            }
            _Replacements = new ReplacementsInfo();
            _Replacements.ReplacementStateChanged += new EventHandler<ReplacementStateChangedEventArgs>(ehReplacementStateChanged);
            // Links are broken for EntireFile propagation or on request. Shortcut hints are
            // refreshed whenever a container existed.
            if (_CurrentLinkContainer != null)
            {
                if ( (_Propagation == Propagation.EntireFile) || breakLinksNeeded)
                {
                    BreakAllLinks(_CurrentLinkContainer);
                }
                CodeRush.LinkedIdentifiers.UpdateShortcutHints(false);
            }
            _CurrentLinkContainer = null;
            _CurrentReplacementsLinkContainer = null;
            // The executor singleton is reset last, after the engine has dropped its references to
            // link containers.
            ReplacementsExecutor.Instance.Clear();
        }

        /// <summary>
        /// Breaks and forgets the current container; the private MakeReplacements calls this before
        /// every executor run.
        /// </summary>
        private void BreakAllLinks()
        {
            BreakAllLinks(_CurrentLinkContainer);
            _CurrentLinkContainer = null;
        }

        private void BreakAllLinks(IMultiDocumentLinkedIdentifierContainter container)
        {
            if (container == null)
            {
                return;
            }
            container.BreakAllLinks();
        }

        /// <summary>
        /// Runs the current _Replacements, filtered by options, into container, which is null on
        /// the no-confirmation path. With finalizeReplacements it ends the session through Stop;
        /// the prompting path passes false so the session survives until commit.
        /// </summary>
        private void MakeReplacements(IMultiDocumentLinkedIdentifierContainter container, ReplacementSet options, bool finalizeReplacements)
        {
            BreakAllLinks();
            ReplacementsExecutor.Instance.Run(_Replacements,
                                              container,
                                              _UndoDescription,
                                              _ActiveLinkSelection,
                                              options);
            if (finalizeReplacements)
            {
                Stop();
            }
        }

        /// <summary>
        /// Enabled maps to EnableLink and any other state maps to DisableLink, keyed by the file
        /// name and range of the change.
        /// </summary>
        private void ChangeLinkState(FileSourceRange range, ReplacementState state)
        {
            if (_CurrentLinkContainer == null || range == null)
            {
                return;
            }

            if(state == ReplacementState.Enabled)
                _CurrentLinkContainer.EnableLink(range.File.Name, range.Range);
            else
                _CurrentLinkContainer.DisableLink(range.File.Name, range.Range);
        }

        /// <summary>
        /// Stores the link parameters for later Clear and BreakLinksNeeded checks, then asks the
        /// executor to link the batch and keeps the returned container.
        /// </summary>
        private void SetUpLinksOnRanges(Propagation propagation, LinkType linkType, bool isNavFields, LinkSelection activeLinkSelection, ReplacementSet options)
        {
            _LinkType = linkType;
            _IsNavFields = isNavFields;
            _Propagation = propagation;
            _ActiveLinkSelection = activeLinkSelection;
            _CurrentLinkContainer = ReplacementsExecutor.Instance.LinkReplacements(_Replacements, _Propagation, _LinkType, _IsNavFields, _ActiveLinkSelection, options);
        }

        private ConfirmChangesMode GetReplacementMode()
        {
            return GetReplacementMode(_Replacements);
        }

        /// <summary>
        /// Zero or one replacement never prompts: a batch of 1 yields OFF, while a batch of 3
        /// defers to the feature mode.
        /// </summary>
        private ConfirmChangesMode GetReplacementMode( ReplacementsInfo info )
        {
            if (info == null || info.Count <= 1)
                return ConfirmChangesMode.OFF;

            return GetCurrentFeatureMode();
        }

        private ConfirmChangesMode GetReplacementMode(FileSourceRangeCollection ranges)
        {
            if (ranges == null || ranges.Count <= 1)
                return ConfirmChangesMode.OFF;
            return GetCurrentFeatureMode();
        }

        /// <summary>
        /// Three cases follow. A nameless feature uses the global ShowDialog option. A USE_DEFAULT
        /// feature uses its stored per-language mode, or the global option when that is
        /// USE_DEFAULT. A feature with an explicit mode is registered once and its own mode
        /// returned.
        /// </summary>
        private ConfirmChangesMode GetCurrentFeatureMode()
        {
            if (_CurrentFeature == null || string.IsNullOrEmpty(_CurrentFeature.Name))
                return Options.ShowDialog ? ConfirmChangesMode.ASK : ConfirmChangesMode.OFF;

            string language = CodeRush.Language.Active;
            if (_CurrentFeature.Mode == ConfirmChangesMode.USE_DEFAULT)
            {
                ConfirmChangesMode? mode = FeatureLanguages.GetFeatureMode(language, _CurrentFeature.Name);
                // First sighting of the feature for this language: it is registered, persisted,
                // and treated as USE_DEFAULT.
                if (!mode.HasValue)
                {
                    FeatureLanguages.RegisterReplacementFeature(language, _CurrentFeature);
                    // The using block disposes the storage right after the save.
                    using (DecoupledStorage storage = OptReplacement.Storage)
                    {
                        FeatureLanguages.Save(storage);
                    }
                    mode = ConfirmChangesMode.USE_DEFAULT;
                }

                if (mode.Value == ConfirmChangesMode.USE_DEFAULT)
                {
                    return Options.ShowDialog ? ConfirmChangesMode.ASK : ConfirmChangesMode.OFF;
                }

                return mode.Value;
            }

            // For an explicit mode the stored value is written only on first registration.
            // Afterwards the feature's own Mode is returned, so a feature declaring ASK returns
            // ASK even after SetMode stored OFF.
            if (!FeatureLanguages.IsFeatureRegistered(language, _CurrentFeature.Name))
            {
                FeatureLanguages.RegisterReplacementFeature(language, _CurrentFeature);
                FeatureLanguages.SetMode(language, _CurrentFeature.Name, _CurrentFeature.Mode);
                using (DecoupledStorage storage = OptReplacement.Storage)
                {
                    FeatureLanguages.Save(storage);
                }
            }
            return _CurrentFeature.Mode;
        }

        /// <summary>
        /// Hides any existing dialog first, so at most one confirmation window exists.
        /// holdFocuseInView refocuses the editor for hints, or reactivates the editor document for
        /// the tool window.
        /// </summary>
        private void ShowConfirmChangesWindow(DialogMode mode, Point location, bool holdFocuseInView)
        {
            HideDialog();
            TextView textView = CodeRush.TextViews.Active;
            switch (mode)
            {
                // ShowHint and ShowSmartHint assign _ConfirmChangesWindow themselves.
                case DialogMode.Hint:
                    ShowHint(location);
                    if (textView != null && !textView.IsFocused && holdFocuseInView)
                    {
                        textView.SetFocus();
                    }
                    break;
                case DialogMode.SmartHint:
                    ShowSmartHint(location);
                    if (textView != null && !textView.IsFocused && holdFocuseInView)
                    {
                        textView.SetFocus();
                    }
                    break;
                case DialogMode.ToolWindow:
                    _ConfirmChangesWindow = ConfirmChangesWindow.Activate(_Replacements);
                    if (textView != null && holdFocuseInView)
                    {
                        CodeRush.File.Activate(textView.TextDocument.FullName);
                    }
                    break;
            }

            // For a mode not listed in the switch, the field stays null from HideDialog, and this
            // call does nothing.
            SubscribeWindowEvents(_ConfirmChangesWindow);
        }

        /// <summary>
        /// Detaches the window and hides the preview, then runs the deferred action once.
        /// Exceptions are logged, and the finally block always resets state. When the action ran,
        /// it already broke and nulled _CurrentLinkContainer, so breakLinks only affects the
        /// LinkRanges path, where no action is set.
        /// </summary>
        private void CommitChanges(bool breakLinks)
        {
            try
            {
                UnsubscribeWindowEvents(_ConfirmChangesWindow);
                HidePreview();
                if (_CurrentReplacementAction != null)
                {
                    _CurrentReplacementAction();
                    _CurrentReplacementAction = null;
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                Clear(breakLinks);
            }
        }

        /// <summary>
        /// Only the tool window is checked, and only when it reports that positioning is needed.
        /// </summary>
        private void ValidateToolWindowBounds()
        {
            var dialog = _ConfirmChangesWindow as ConfirmChangesWindow;
            if (dialog == null || !dialog.IsPositioningNeeded)
                return;

            dialog.ValidateBounds();
        }

        /// <summary>
        /// With an empty location the hint is right-aligned to the text view and optionally moved
        /// to its top. Otherwise location is the hint's top-right corner: (800,120) with width 300
        /// gives left 500, top 120. A hint the user dragged is left alone.
        /// </summary>
        private void ValidateHintLocation(bool adjustToTheTop, Point location)
        {
            if (Hint == null || Hint.IsDraggedByUser)
                return;

            TextView textView = CodeRush.TextViews.Active;
            var bounds = Hint.Bounds;

            if (location.IsEmpty)
            {
                if (textView == null)
                    return;

                var textViewBounds = textView.ScreenBounds;
                bounds.X = textViewBounds.Right - bounds.Width;
                if (adjustToTheTop)
                {
                    bounds.Y = textViewBounds.Top;
                }
            }
            else
            {
                bounds.X = location.X - bounds.Width;
                bounds.Y = location.Y;
            }

            // When the hint overlaps the shortcuts hint, it moves to the text view top if the
            // space above the shortcuts fits it, or below them if the space below fits. Otherwise
            // the gaps inside the host window decide.
            Rectangle shortcutBounds = CodeRush.Hints.ShortcutsHintBounds;
            if (!shortcutBounds.IsEmpty && bounds.IntersectsWith(shortcutBounds))
            {
                var textViewBounds = textView.ScreenBounds;
                bounds.Y = textViewBounds.Top;
                var dy1 = shortcutBounds.Top - textViewBounds.Top;
                var dy2 = textViewBounds.Bottom - shortcutBounds.Bottom;
                if (dy1 >= bounds.Height)
                {
                    bounds.Y = textViewBounds.Top;
                }
                else if (dy2 >= bounds.Height)
                {
                    bounds.Y = shortcutBounds.Bottom;
                }
                else
                {
                    // Example: window top 0 and height 800, shortcuts at 130..680, hint height 80.
                    // Then dy1 is 130, which fits, so Y = 130 - 80 = 50 above the shortcuts.
                    var vsWindow = CodeRush.Windows.Active;
                    if (vsWindow != null)
                    {
                        dy1 = shortcutBounds.Top - vsWindow.Top;
                        dy2 = vsWindow.Top + vsWindow.Height - shortcutBounds.Bottom;
                        if (dy1 >= bounds.Height || dy1 > dy2)
                        {
                            bounds.Y = shortcutBounds.Top - bounds.Height;
                        }
                        else if (dy2 >= bounds.Height || dy2 <= dy1)
                        {
                            bounds.Y = shortcutBounds.Bottom;
                        }
                    }
                    else
                    {
                        // Without a host window the text-view gaps are compared: the hint goes
                        // above when more room is above, otherwise Y stays at the text view top
                        // set earlier.
                        if (dy1 > dy2)
                        {
                            bounds.Y = shortcutBounds.Top - bounds.Height;
                        }
                        else if (dy2 <= dy1)
                        {
                            bounds.Y = shortcutBounds.Bottom;
                        }
                    }
                }
            }

            Hint.Top = bounds.Y;
            Hint.Left = bounds.X;
        }

        /// <summary>
        /// The field is assigned before ValidateHintLocation because the Hint property reads
        /// _ConfirmChangesWindow; otherwise positioning would be skipped.
        /// </summary>
        private void ShowHint(Point location)
        {
            var hint = new ConfirmChangesHint();
            _ConfirmChangesWindow = hint;
            ValidateHintLocation(false, location);
            hint.Start(_Replacements);
            VSDependentUIManager.ShowUI(hint);
        }

        /// <summary>
        /// The flag keeps UIIsActive and the context provider true while the UI is being built, and
        /// the finally block resets it even on failure. The tool window is shown before linking;
        /// for any other DialogMode setting, links are set up first and the smart hint is shown.
        /// </summary>
        private void ActivateUI(Propagation propagation, LinkType linkType, bool isNavFields, LinkSelection activeLinkSelection, ReplacementSet options)
        {
            HideUI();
            try
            {
                _UIActivation = true;
                if (Options.DialogMode == DialogMode.ToolWindow)
                {
                    ShowConfirmChangesWindow(Options.DialogMode, Point.Empty, true);
                    SetUpLinksOnRanges(propagation, linkType, isNavFields, activeLinkSelection, options);
                    return;
                }

                SetUpLinksOnRanges(propagation, linkType, isNavFields, activeLinkSelection, options);
                ShowConfirmChangesWindow(DialogMode.SmartHint, Point.Empty, true);
            }
            finally
            {
                _UIActivation = false;
            }
        }

        /// <summary>
        /// The hint text is taken from the batch's prompt statistics once, at construction; as in
        /// ShowHint, the field is set before positioning.
        /// </summary>
        private void ShowSmartHint(Point location)
        {
            if (_Replacements == null)
                return;
            var hint = new SmartHint(_Replacements.GetPromptStatisticMessage());
            _ConfirmChangesWindow = hint;
            ValidateHintLocation(true, location);
            VSDependentUIManager.ShowUI(hint);
        }

        /// <summary>
        /// When the editor lacks focus, a full hint collapses into a smart hint anchored at the
        /// hint's top-right; any other window hands focus back to the editor. When the editor has
        /// focus, the tool window or full hint is focused, a smart hint expands into a full hint in
        /// place, and any other case opens a full hint at the default location.
        /// </summary>
        private void ToggleFocus()
        {
            if (_ConfirmChangesWindow == null)
                return;
            var textView = CodeRush.TextViews.Active;
            if (textView != null && !textView.IsFocused)
            {
                if (_ConfirmChangesWindow is ConfirmChangesHint)
                {
                    ShowConfirmChangesWindow(DialogMode.SmartHint, new Point(Hint.Right, Hint.Top), true);
                }
                else
                {
                    textView.SetFocus();
                }
            }
            else if(_ConfirmChangesWindow is ConfirmChangesWindow || _ConfirmChangesWindow is ConfirmChangesHint)
            {
                SetFocus(_ConfirmChangesWindow);
            }
            else if (_ConfirmChangesWindow is SmartHint)
            {
                ShowConfirmChangesWindow(DialogMode.Hint, new Point(Hint.Right, Hint.Top), false);
            }
            else
            {
                ShowConfirmChangesWindow(DialogMode.Hint, Point.Empty, false);
            }
        }

        /// <summary>
        /// Hints receive focus only if visible; the tool window is only re-shown when hidden.
        /// </summary>
        private void SetFocus(IConfirmChangesWindow window)
        {
            var win = window as MessageHintBase;
            if (win != null)
            {
                if (win.Visible)
                {
                    win.Focus();
                }
            }
            else
            {
                var dialog = window as ConfirmChangesWindow;
                if (dialog != null && !dialog.Visible)
                {
                    dialog.Show();
                }
            }
        }

        private void RollBackToUndoMarker()
        {
            ReplacementsExecutor.Instance.RollBackToUndoMarker();
        }

        /// <summary>
        /// Gets the bindings of the named action in the current context and builds the pressed
        /// key's name. It then compares them case-insensitively after removing one trailing "+"
        /// from each binding, so a binding "X+" matches key name "X". A missing binding, an empty
        /// key name or an exception all yield false.
        /// </summary>
        private bool ActionIsAvailableForKey(string actionName, int keyState, int keyCode, bool ctrlIsActive, bool shiftIsActive, bool altIsActive)
        {
            if (String.IsNullOrEmpty(actionName))
            {
                return false;
            }
            try
            {
                System.Collections.Specialized.NameValueCollection bindings = CodeRush.Key.GetAllContextMatchBindings(actionName);
                if ((bindings == null) || (bindings.Count == 0))
                {
                    return false;
                }
                string keyName = CodeRush.Key.GetName(keyState, keyCode, ctrlIsActive, shiftIsActive, altIsActive);
                if (String.IsNullOrEmpty(keyName))
                {
                    return false;
                }
                foreach (string name in bindings.AllKeys)
                {
                    string key = name;
                    if (!String.IsNullOrEmpty(key))
                    {
                        if (key.EndsWith("+"))
                        {
                            key = key.Remove(key.Length - 1);
                        }
                        if (String.Compare(key, keyName, true) == 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return false;
            }
        }

        /// <summary>
        /// True only when the batch reports at least one change for the range.
        /// </summary>
        private bool HasReplacementWithChanges(string filePath, SourceRange range)
        {
            FileChangeCollection changes = _Replacements.GetChanges(filePath, range);
            return changes != null && changes.Count > 0;
        }
        #endregion

        #region Private Properties

        private ReplacementOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    _Options = new ReplacementOptions();
                    _Options.Load();
                }
                return _Options;
            }
        }

        /// <summary>
        /// Creating the painter also registers it with the UI manager. Clear nulls the field, so
        /// the next preview builds a new painter.
        /// </summary>
        private PreviewPainter PreviewPainter
        {
            get
            {
                if (_PreviewPainter == null)
                {
                    _PreviewPainter = new PreviewChangesPainter();
                    VSDependentUIManager.ShowUI(_PreviewPainter);
                }
                return _PreviewPainter;
            }
        }

        private MessageHintBase Hint
        {
            // Null when no window is open or when the open window is the tool window.
            get { return _ConfirmChangesWindow as MessageHintBase; }
        }

        private FeatureLanguages FeatureLanguages
        {
            get
            {
                if (_FeatureLanguages == null)
                {
                    _FeatureLanguages = new FeatureLanguages();
                }
                return _FeatureLanguages;
            }
        }

        private VSDependentUIManager VSDependentUIManager
        {
            get
            {
                if (_VSDependentUIManager == null)
                {
                    _VSDependentUIManager = new VSDependentUIManager();
                }
                return _VSDependentUIManager;
            }
        }

        #endregion

        #region Public Interfaces

        #region IConfirmChangesEngine

        /// <summary>
        /// Uses a null undo description.
        /// </summary>
        public void MakeReplacements(IFeatureInfo feature, ReplacementsInfo replacements)
        {
            MakeReplacements(feature, replacements, null);
        }

        /// <summary>
        /// Stop runs before the empty check, so even an empty call ends the previous session. The
        /// caller's batch becomes the session batch, and the state-changed subscription moves with
        /// it.
        /// </summary>
        public void MakeReplacements(IFeatureInfo feature, ReplacementsInfo replacements, string undoDescription)
        {
            Stop();
            if (replacements == null || replacements.Count == 0)
                return;

            _CurrentFeature = feature;
            _UndoDescription = undoDescription;
            _Replacements.ReplacementStateChanged -= new EventHandler<ReplacementStateChangedEventArgs>(ehReplacementStateChanged);
            _Replacements = replacements;
            _Replacements.ReplacementStateChanged += new EventHandler<ReplacementStateChangedEventArgs>(ehReplacementStateChanged);
            _ActiveLinkSelection = LinkSelection.FocusCursor;
            // With no confirmation, every replacement is applied immediately without a link
            // container, and the session ends.
            if (GetReplacementMode() == ConfirmChangesMode.OFF)
            {
                MakeReplacements(null, ReplacementSet.All, true);
                return;
            }
            _CurrentReplacementsLinkContainer = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
            // The Silent set is run into a new container while the batch is bound for prompting,
            // so those edits appear right away and the prompt set waits for confirmation.
            ReplacementsInfoEx.Bind(_Replacements, ReplacementSet.Prompt);
            MakeReplacements(_CurrentReplacementsLinkContainer, ReplacementSet.Silent, false);
            ReplacementsInfoEx.Unbind(_Replacements);
            // On commit, the batch is rebound and rolled back to the executor's undo marker. The
            // whole set is then rerun into the same container and the session finalized.
            _CurrentReplacementAction =  delegate 
            {
                ReplacementsInfoEx.Bind(_Replacements, ReplacementSet.Prompt);
                ReplacementsExecutor.Instance.RollBackToUndoMarker();
                ReplacementsInfoEx.Unbind(_Replacements);
                MakeReplacements(_CurrentReplacementsLinkContainer, ReplacementSet.All, true);
            };
            // Links the prompt set across the entire file with navigation fields, then shows the
            // UI.
            ActivateUI(Propagation.EntireFile, LinkType.Conditional, true, _ActiveLinkSelection, ReplacementSet.Prompt);
        }

        public IMultiDocumentLinkedIdentifierContainter LinkRanges( IFeatureInfo feature, FileSourceRangeCollection ranges, LinkType linkType, LinkSelection activeLinkSelection )
        {
            // Stop ends any earlier session; the feature is recorded before the empty check, so a
            // null return still leaves it current.
            Stop();

            _CurrentFeature = feature;
            if (ranges == null || ranges.Count == 0)
                return null;

            // Without confirmation, a throwaway batch is linked and its container returned. Engine
            // state stays cleared, and the caller owns the links.
            if (GetReplacementMode(ranges) == ConfirmChangesMode.OFF)
            {
                var rInfo = new ReplacementsInfo();
                rInfo.AddReplacements(ranges);
                return ReplacementsExecutor.Instance.LinkReplacements(rInfo, Propagation.File, linkType, false, activeLinkSelection, ReplacementSet.All);
            }
            // Stop above left a fresh _Replacements with the state-changed handler attached,
            // so the subscription applies to these ranges.
            _Replacements.AddReplacements(ranges);
            ActivateUI(Propagation.File, LinkType.Conditional, false, activeLinkSelection, ReplacementSet.All);
            // ActivateUI filled this field through SetUpLinksOnRanges.
            return _CurrentLinkContainer;
        }

        /// <summary>
        /// These members forward to the current session batch. State changes it reports through
        /// ReplacementStateChanged reach ehReplacementStateChanged, which toggles the matching
        /// link.
        /// </summary>
        public FileChangeCollection GetChanges(string filePath, SourceRange range)
        {
            return _Replacements.GetChanges(filePath, range);
        }

        public bool HasChanges(string filePath, SourceRange range)
        {
            return _Replacements.ContainsReplacement(filePath, range);
        }

        public ReplacementState GetState(string filePath, SourceRange range)
        {
            return _Replacements.GetReplacementState(filePath, range);
        }

        public void DisableChange(string filePath, SourceRange range)
        {
            _Replacements.SetReplacementState(filePath, range, ReplacementState.Disabled);
        }

        public void EnableChange(string filePath, SourceRange range)
        {
            _Replacements.SetReplacementState(filePath, range, ReplacementState.Enabled);
        }

        /// <summary>
        /// Replaces any current preview with the combined changes of all ranges. The active flag is
        /// set only when at least one change exists, and the preview is painted on the active text
        /// view.
        /// </summary>
        public void ShowPreview(string filePath, SourceRangeCollection ranges)
        {
            HidePreview();
            if (String.IsNullOrEmpty(filePath) )
                return;

            var changes = new FileChangeCollection();
            foreach (SourceRange range in ranges)
            {
                var rangeChanges = GetChanges(filePath, range);
                if(rangeChanges != null)
                {
                    changes.AddRange(rangeChanges);
                }
            }
            if (changes == null || changes.Count == 0)
                return;

            _PreviewIsActive = true;
            PreviewPainter.AddPreviewForChanges(changes);
            PreviewPainter.ShowPreview(CodeRush.TextViews.Active);
        }

        public void ShowPreview(string filePath, SourceRange range)
        {
            HidePreview();
            // An empty path or range shows nothing, and the preview stays hidden.
            if (String.IsNullOrEmpty(filePath) || range.IsEmpty)
                return;

            FileChangeCollection changes = GetChanges(filePath, range);
            if (changes == null || changes.Count == 0)
                return;
            _PreviewIsActive = true;

            PreviewPainter.AddPreviewForChanges(changes);
            PreviewPainter.ShowPreview(CodeRush.TextViews.Active);
        }

        public void HidePreview()
        {
            // The flag is cleared even when no painter exists. Otherwise preview windows are
            // hidden, along with the painted items in every open text view.
            _PreviewIsActive = false;
            if (_PreviewPainter == null)
                return;
            _PreviewPainter.HidePreviewWindows();

            foreach (TextView view in CodeRush.TextViews)
            {
                _PreviewPainter.HidePreviewItems(view);
            }
        }

        public void CloseUI(bool commitChanges)
        {
            // Evaluated before HideUI, so the result reflects focus while the confirmation UI was
            // still shown.
            bool breakLinks = BreakLinksNeeded();
            HideUI();
            // Without commit, only the UI is hidden; links, batch and deferred action remain until
            // something else clears them.
            if (commitChanges)
            {
                CommitChanges(breakLinks);
            }
        }

        /// <summary>
        /// Returns a stored explicit mode, or USE_DEFAULT when the feature is unregistered or
        /// stored as default.
        /// </summary>
        public ConfirmChangesMode GetReplacementsMode(string provider)
        {
            string language = CodeRush.Language.Active;
            ConfirmChangesMode? mode = FeatureLanguages.GetFeatureMode(language, provider);
            if (mode.HasValue && mode.Value != ConfirmChangesMode.USE_DEFAULT)
            {
                return mode.Value;
            }

            return ConfirmChangesMode.USE_DEFAULT;
        }

        /// <summary>
        /// The mode is stored for the active language and saved to storage immediately.
        /// </summary>
        public void SetMode(string featureName, ConfirmChangesMode mode)
        {
            string language = CodeRush.Language.Active;
            FeatureLanguages.SetMode(language, featureName, mode);
            using (DecoupledStorage storage = OptReplacement.Storage)
            {
                FeatureLanguages.Save(storage);
            }
        }

        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Used on cancellation before rolling back, so the container holding the silent edits is
        /// released.
        /// </summary>
        private void BreakSilentReplacementsLinks()
        {
            if (_CurrentReplacementsLinkContainer == null)
                return;
            _CurrentReplacementsLinkContainer.BreakAllLinks();
            _CurrentReplacementsLinkContainer = null;
        }
        #endregion

        #region IConfirmChangesEngine Members


        /// <summary>
        /// Without a window, this reflects whether ActivateUI is in progress. An open context menu
        /// counts as inactive, the tool window counts as active, and a hint counts only while
        /// visible.
        /// </summary>
        public bool UIIsActive
        {
            get 
            {
                if (_ConfirmChangesWindow == null)
                    return _UIActivation;
                if (_ConfirmChangesWindow.IsContextMenuActive)
                    return false;
                return Hint == null || Hint.Visible;
            }
        }

        public bool PreviewIsActive
        {
            get { return _PreviewIsActive; }
        }

        public IEnumerable<KeyValuePair<FileSourceRange, ReplacementState>> ChangeStates
        {
            get
            {
                return _Replacements.ReplacementStates;
            }
        }

        public IEnumerable<FileSourceRange> DisabledChanges
        {
            get
            {
                return _Replacements.GetDisabledReplacements();
            }
        }

        public IEnumerable<FileSourceRange> EnabledReplacements
        {
            get
            {
                return _Replacements.GetEnabledReplacements();
            }
        }

        /// <summary>
        /// May register and save the feature as a side effect, through GetCurrentFeatureMode.
        /// </summary>
        public ConfirmChangesMode CurrentMode
        {
            get 
            {
                return GetReplacementMode();
            }
        }
        public string CurrentFeature
        {
            get
            {
                return _CurrentFeature == null ? null : _CurrentFeature.Name;
            }
        }

        /// <summary>
        /// Only ASK enables the dialog; every other mode, USE_DEFAULT included, disables it.
        /// Options are saved only when the value changes.
        /// </summary>
        public void SetDefaultMode(ConfirmChangesMode mode)
        {
            bool showDialog = (mode == ConfirmChangesMode.ASK);
            if (Options.ShowDialog == showDialog)
                return;
            Options.ShowDialog = showDialog;
            Options.Save();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Key repeats, an inactive preview and an unfocused editor are ignored. Pressing the key
        /// bound to the hide-preview action hides the preview.
        /// </summary>
        private void ehEventNexus_KeyDown(KeyDownEventArgs ea)
        {
            if (!_PreviewIsActive || ea.RepeatCount > 1 || !CodeRush.Editor.HasFocus)
                return;
            if (!ActionIsAvailableForKey(actHidePreview.ActionName, ea.KeyState, ea.KeyCode, ea.CtrlKeyDown, ea.ShiftKeyDown, ea.AltKeyDown))
                return;
            HidePreview();
        }

        /// <summary>
        /// Mirror of the key-down handler: when the preview is hidden, releasing the bound key
        /// shows it again for the active link, so the preview stays hidden only while the key is
        /// held.
        /// </summary>
        private void ehEventNexus_KeyUp(KeyUpEventArgs ea)
        {
            if (_PreviewIsActive || !CodeRush.Editor.HasFocus)
                return;
            ILinkedIdentifierInfo activeLink = CodeRush.LinkedIdentifiers.ActiveLink;
            if (activeLink == null || activeLink.File == null || activeLink.Range.IsEmpty)
                return;
            if (!ActionIsAvailableForKey(actHidePreview.ActionName, ea.KeyState, ea.KeyCode, ea.CtrlKeyDown, ea.ShiftKeyDown, ea.AltKeyDown))
                return;
            ShowPreview(activeLink.File.Name, activeLink.Range);
        }

        /// <summary>
        /// Activating a link previews the changes behind its range.
        /// </summary>
        private void ehEventNexus_LinkedIdentifierActivated(LinkedIdentifierEventArgs ea)
        {
            ILinkedIdentifierInfo link = ea.LinkedIdentifier;
            if (link == null || link.File == null || link.Range.IsEmpty)
                return;
            ShowPreview(link.File.Name, link.Range);
        }

        private void ehEventNexus_LinkedIdentifierItemDeactivated(LinkedIdentifierEventArgs ea)
        {
            if (_PreviewIsActive)
            {
                HidePreview();
            }
        }

        /// <summary>
        /// Cancellation detaches from the window and releases the silent-pass links. It then rolls
        /// back to the undo marker and clears with links broken; exceptions are logged rather than
        /// rethrown.
        /// </summary>
        private void ehWindow_Canceled(object sender, EventArgs e)
        {
            try
            {
                UnsubscribeWindowEvents(_ConfirmChangesWindow);
                BreakSilentReplacementsLinks();
                RollBackToUndoMarker();
                Clear(true);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void ehWindow_Committed(object sender, EventArgs e)
        {
            try
            {
                CommitChanges(true);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// The mode to remember (SaveMode) is persisted first; the window is then switched to
        /// TargetMode at TargetLocation without pulling focus back to the editor.
        /// </summary>
        private void ehWindow_ChangeWindowType(object sender, ChangeDialogModeEventArgs e)
        {
            try
            {
                Options.DialogMode = e.SaveMode;
                Options.Save();
                ShowConfirmChangesWindow(e.TargetMode, e.TargetLocation, false);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Turns confirmation off for the current feature and persists that, then commits the
        /// pending changes without forcing link breaking.
        /// </summary>
        private void ehWindow_Disabled(object sender, EventArgs e)
        {
            SetMode(CurrentFeature, ConfirmChangesMode.OFF);
            CommitChanges(false);
        }

        /// <summary>
        /// Reacts only when the replacement options page changed. The options are reloaded and the
        /// cached feature-language modes are replaced with a new instance.
        /// </summary>
        private void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages == null || !ea.OptionsPages.Contains(typeof(OptReplacement)))
                return;
            _Options = new ReplacementOptions();
            _Options.Load();
            _FeatureLanguages = new FeatureLanguages();
        }

        /// <summary>
        /// Toggles the matching link, then rebroadcasts the change with this engine as the sender.
        /// </summary>
        private void ehReplacementStateChanged(object sender, ReplacementStateChangedEventArgs e)
        {
            ChangeLinkState(e.Range, e.NewState);
            EventNexus.OnReplacementStateChanged(this, new ReplacementStateChangedEventArgs(e.Range, e.OldState, e.NewState));
        }

        /// <summary>
        /// Hint and tool window are repositioned so they do not cover the shortcuts hint that is
        /// appearing.
        /// </summary>
        private void ehEventNexus_ShortcutsHintShow()
        {
            if (Hint != null)
            {
                ValidateHintLocation(true, new Point(Hint.Right, Hint.Top));
            }
            ValidateToolWindowBounds();
        }

        private void ehEventNexus_EditorSizeChanged(EditorEventArgs ea)
        {
            ValidateHintLocation(false, Point.Empty);
        }

        private void ehWindowMoved(EnvDTE.Window window, int left, int top, int width, int height)
        {
            if (Hint != null)
            {
                ValidateHintLocation(true, Point.Empty);
            }
            ValidateToolWindowBounds();
        }

        /// <summary>
        /// Edits made while the executor is running are ignored. Any other text change ends the
        /// session without rolling back.
        /// </summary>
        private void ehEventNexus_PostTextChanged(TextChangedEventArgs ea)
        {
            if (!ReplacementsExecutor.Instance.IsActive)
            {
                Stop();
            }
        }

        private void ehEventNexus_SmartTagShowing(SmartTagShowingEventArgs ea)
        {
            Stop();
        }

        private void ehEventNexus_BeforeSolutionClosing()
        {
            Stop();
        }

        /// <summary>
        /// Same sequence as the window's Canceled handler, but Stop(true) also hides the UI.
        /// </summary>
        private void actReplacementsCancel_Execute(ExecuteEventArgs ea)
        {
            BreakSilentReplacementsLinks();
            RollBackToUndoMarker();
            Stop(true);
        }

        private void actReplacementsApply_Execute(ExecuteEventArgs ea)
        {
            // Equivalent to committing from the window, with link breaking decided by
            // BreakLinksNeeded.
            CloseUI(true);
        }

        /// <summary>
        /// Lets key bindings and other features condition on the confirmation UI being active.
        /// </summary>
        private void ctxReplacementUIActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = UIIsActive;
        }

        private void actReplacementsToggleFocus_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = UIIsActive;
        }

        private void actReplacementsToggleFocus_Execute(ExecuteEventArgs ea)
        {
            ToggleFocus();
        }

        private void actReplacementsHidePreview_Execute(ExecuteEventArgs ea)
        {
            HidePreview();
        }

        /// <summary>
        /// Available only when the active link has pending changes, which also limits when the
        /// preview key handlers find a matching binding.
        /// </summary>
        private void actReplacementsHidePreview_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ILinkedIdentifierInfo activeLink = CodeRush.LinkedIdentifiers.ActiveLink;
            ea.Available = activeLink != null && activeLink.File != null && HasReplacementWithChanges(activeLink.File.Name, activeLink.Range);
        }

        #endregion

        #region Components
        /// <summary>
        /// Creates the actions and context provider and wires each to its handler above. The
        /// ActionName strings are the names that ActionIsAvailableForKey looks up bindings for.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            actCancel = new DevExpress.CodeRush.Core.Action(components);
            actApply = new DevExpress.CodeRush.Core.Action(components);
            ctxUIActive = new DevExpress.CodeRush.Extensions.ContextProvider(components);
            actToggleFocus = new DevExpress.CodeRush.Core.Action(components);
            actHidePreview = new DevExpress.CodeRush.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actApply)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ctxUIActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actToggleFocus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actHidePreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actCancel
            // 
            this.actCancel.ActionName = "Confirm Changes Cancel";
            this.actCancel.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCancel.Description = "Cancels changes and stops navigation.";
            this.actCancel.ImageBackColor = System.Drawing.Color.Empty;
            this.actCancel.ToolbarItem.ButtonIsPressed = false;
            this.actCancel.ToolbarItem.Caption = null;
            this.actCancel.ToolbarItem.Image = null;
            this.actCancel.UseFeatureUI = false;
            this.actCancel.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actReplacementsCancel_Execute);
            // 
            // actApply
            // 
            this.actApply.ActionName = "Confirm Changes Apply";
            this.actApply.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actApply.Description = "Applies confirmed changes.";
            this.actApply.ImageBackColor = System.Drawing.Color.Empty;
            this.actApply.ToolbarItem.ButtonIsPressed = false;
            this.actApply.ToolbarItem.Caption = null;
            this.actApply.ToolbarItem.Image = null;
            this.actApply.UseFeatureUI = false;
            this.actApply.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actReplacementsApply_Execute);
            // 
            // ctxUIActive
            // 
            this.ctxUIActive.Description = "Satisfied when the Confirm Changes UI is active.";
            this.ctxUIActive.ProviderName = "System\\Confirm Changes UI is Active";
            this.ctxUIActive.Register = true;
            this.ctxUIActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxReplacementUIActive_ContextSatisfied);
            // 
            // actToggleFocus
            // 
            this.actToggleFocus.ActionName = "Confirm Changes UI Toggle Focus";
            this.actToggleFocus.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleFocus.Description = "Move the focus from the editor to the Confirm Changes dialog and vice versa.";
            this.actToggleFocus.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleFocus.ToolbarItem.ButtonIsPressed = false;
            this.actToggleFocus.ToolbarItem.Caption = null;
            this.actToggleFocus.ToolbarItem.Image = null;
            this.actToggleFocus.UseFeatureUI = false;
            this.actToggleFocus.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actReplacementsToggleFocus_Execute);
            this.actToggleFocus.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actReplacementsToggleFocus_CheckAvailability);
            // 
            // actHidePreview
            // 
            this.actHidePreview.ActionName = "Confirm Changes Hide Preview";
            this.actHidePreview.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actHidePreview.Description = "Hold keys down to hide code preview.";
            this.actHidePreview.ImageBackColor = System.Drawing.Color.Empty;
            this.actHidePreview.ToolbarItem.ButtonIsPressed = false;
            this.actHidePreview.ToolbarItem.Caption = null;
            this.actHidePreview.ToolbarItem.Image = null;
            this.actHidePreview.UseFeatureUI = false;
            this.actHidePreview.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actReplacementsHidePreview_Execute);
            this.actHidePreview.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actReplacementsHidePreview_CheckAvailability);
            // 
            // ReplacementEngine
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ehOptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actApply)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ctxUIActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actToggleFocus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actHidePreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Disposing the container also disposes the actions and context provider created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Fields

        /// <summary>
        /// The container.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Gets or sets actCancel.
        /// </summary>
        /// <value>The act cancel.</value>
        private DevExpress.CodeRush.Core.Action actCancel;

        /// <summary>
        /// Gets or sets actApply.
        /// </summary>
        /// <value>The act apply.</value>
        private DevExpress.CodeRush.Core.Action actApply;

        /// <summary>
        /// Gets or sets ctxUIActive.
        /// </summary>
        /// <value>The CTX UI active.</value>
        private ContextProvider ctxUIActive;

        /// <summary>
        /// Gets or sets act toggle focus.
        /// </summary>
        /// <value>The act toggle focus.</value>
        private DevExpress.CodeRush.Core.Action actToggleFocus;

        /// <summary>
        /// Delegate ReplacementAction
        /// </summary>
        private delegate void ReplacementAction();

        /// <summary>
        /// Gets or sets act hide preview.
        /// </summary>
        /// <value>The act hide preview.</value>
        private DevExpress.CodeRush.Core.Action actHidePreview;
        #endregion
    }
}
