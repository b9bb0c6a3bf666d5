/*
 * Base class for a content provider: a command shown as a smart tag menu item that decides through
 * a CheckAvailability handler whether it applies to the current editor context, then applies its
 * change through SetUp, Apply and TearDown handlers. GetAvailability runs a chain of gates and the
 * handler, then copies the handler's captions, hint text and sub menu items into state that the
 * ISmartTagItem members read later. Execute checks availability again and runs the handlers inside
 * a source update and an optional undo unit, either at once or after an assigned picker is
 * accepted. Preview calls pair a show that raises PreparePreview and shows the returned painter
 * with a hide that raises HidePreview and releases it. Most handler events are raised through
 * wrappers that log and swallow exceptions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.TextBuffers;
namespace DevExpress.CodeRush.Core {
    public abstract class ContentProvider : RefactoringProviderBase, ISmartTagItem, IComparable {
        #region Constants
        /// <summary>
        /// Appended to the menu and hint captions when EarlyExperience is true; for a DisplayName
        /// of "Foo" the menu caption becomes "Foo (beta)".
        /// </summary>
        const string STR_Beta = " (beta)";
        #endregion

        #region Consts
        /// <summary>
        /// Outcome of raising one handler event: Success when no handler is attached or it returns
        /// normally, Failure only when the handler throws.
        /// </summary>
        private enum TriggerResult {
            Success,
            Failure
        }
        #endregion
        #region Fields
        /// <summary>
        /// When false, and the provider is not nested, selection detection on a custom smart tag
        /// context is turned off around the availability check and the Apply call.
        /// </summary>
        bool _NeedsSelection;
        string _CodeIssueMessage = null;

        /// <summary>
        /// Read at both ends of InternalExecute, so its value must not change between OpenUndoUnit
        /// and CommitUndoUnit; the AutoUndo setter refuses changes while executing for that reason.
        /// </summary>
        bool _AutoUndo = false;
        PickerBase _Picker = null;
        /// <summary>
        /// True only while the CheckAvailability handler runs; SetDescription and SetDisplayName
        /// use it to detect a handler that renames the provider instead of filling in the event
        /// args.
        /// </summary>
        bool _CheckingAvailability = false;
        /// <summary>
        /// Set by SetDescription or SetDisplayName during an availability check; tells
        /// GetAvailabilityCore to build the UI strings from DisplayName and Description instead of
        /// from the event args.
        /// </summary>
        bool _UseOldUIProperties = false;
        /// <summary>
        /// Guards against re-entrant Execute calls and against changing AutoActivate, AutoUndo or
        /// Picker in the middle of an execution; set in BeginExecute and cleared in EndExecute.
        /// </summary>
        bool _Executing = false;
        /// <summary>
        /// Fixed in BeginExecute from whether a picker is assigned; when true, execution finishes
        /// from the picker's Accepted or Cancelled event instead of inside Execute.
        /// </summary>
        bool _Asynchronous = false;
        /// <summary>
        /// The compound action that groups the text changes of one execution; it is non-null only
        /// between OpenUndoUnit and CommitUndoUnit.
        /// </summary>
        ICompoundAction _UndoUnit = null;
        /// <summary>
        /// The sub menu item the user highlighted; it is passed to both the apply and the preview
        /// event args so handlers know which variant to perform.
        /// </summary>
        SubMenuItem _SelectedSubMenuItem = null;
        string _ActionHintText = string.Empty;
        bool _AutoActivate = true;
        /// <summary>
        /// Holds SubMenuItem objects only, refilled on every full availability check;
        /// GetSubMenuItems casts them back to SubMenuItem.
        /// </summary>
        ArrayList _SubMenuItems = new ArrayList();
        bool _RequiresSubMenuChoice = false;
        UIStrings _UIStrings;
        /// <summary>
        /// Hint text produced by the last availability check, kept so the hint can be restored when
        /// the highlighted sub menu item has no hint text of its own.
        /// </summary>
        string _OriginalHintText = null;
        bool _EarlyExperience = false;
        List<string> _SolvedIssues = null;
        SmartTagProviderBase _SmartTagProvider = null;
        /// <summary>
        /// Set by Execute only for a context that differs from the global smart tag context, handed
        /// to the Apply args, and cleared after every execution.
        /// </summary>
        SmartTagContext _CustomContext;
        TransparentBitmap _Image = null;
        #endregion
        #region Private Member Variables
        private static TimeSpan _ContentTimeTolerance = TimeSpan.FromSeconds(0.1);
        /// <summary>
        /// Availability cached while CodeRush.Content.IsUpdating is true, so repeated queries in
        /// one update pass skip the handler; ClearCheckedAvailability resets it.
        /// </summary>
        RefactoringAvailability? _CheckedAvailability = null;
        int _ImageIndex = -1;
        object _UnavailableReason = null;
        string _ParentMenu = null;
        FeatureApplicationSphere _ApplicationSphere;
        /// <summary>
        /// Guards against raising PreparePreview again while a preview is already shown; every hide
        /// path and Clear reset it.
        /// </summary>
        bool _ShowingPreview;
        /// <summary>
        /// Painter returned by the last PreparePreview handler, kept so the hide path can remove
        /// the same preview items and windows.
        /// </summary>
        PreviewPainter _PreviewPainter;
        bool _HasOwnPreview;
        #endregion
        #region Static
        /// <summary>
        /// Snapshot taken by SetAllowEditsWhileDebugging; while null, the AllowEditsWhileDebugging
        /// property reads the editor's current setting on every access.
        /// </summary>
        static private bool? _AllowEditsWhileDebugging = null;
        #endregion

        #region Construction
        /// <summary>
        /// Seeds the UI strings from DisplayName and Description as they are at construction time;
        /// an availability check overwrites them later.
        /// </summary>
        public ContentProvider() {
            InitUIStrings();
            _ApplicationSphere = new FeatureApplicationSphere();
        }
        #endregion
        #region Private methods

        /// <summary>
        /// True only for a non-null context that is not the global smart tag context, and false
        /// whenever the smart tag service is absent.
        /// </summary>
        private bool IsCustomContext(SmartTagContext context) {
            return (context != null) && (CodeRush.SmartTags != null) && (context != CodeRush.SmartTags.Context);
        }
        /// <summary>
        /// Paired with RestoreSelectionIfNeeded in a finally block, so a custom context never keeps
        /// selection detection off after the check or the apply step.
        /// </summary>
        private void SupressSelectionIfNeeded(SmartTagContext context) {
            if (IsCustomContext(context)) {
                if (!_NeedsSelection && !IsNestedProvider)
                    context.SupressSelectionDetecting = true;
            }
        }
        private void RestoreSelectionIfNeeded(SmartTagContext context) {
            if (IsCustomContext(context)) {
                if (!_NeedsSelection && !IsNestedProvider)
                    context.SupressSelectionDetecting = false;
            }
        }

        /// <summary>
        /// Menu caption and hint caption both start as DisplayName, and the hint text starts as
        /// Description.
        /// </summary>
        private void InitUIStrings() {
            _UIStrings = new UIStrings(DisplayName, DisplayName, Description);
        }

        /// <summary>
        /// Hands the provider's smart tag provider to every entry that implements ISmartTagItem and
        /// skips the others; a null list does nothing.
        /// </summary>
        private void SetSmartTagProvider(ArrayList subMenuItems) {
            if (subMenuItems == null)
                return;

            for (int i = subMenuItems.Count, j = 0; j < i; j++) {
                ISmartTagItem smartTagItem = subMenuItems[j] as ISmartTagItem;
                if (smartTagItem == null)
                    continue;

                smartTagItem.Provider = _SmartTagProvider;
            }
        }
        #region Event Triggers
        /// <summary>
        /// Besides raising the event, copies the handler's UnavailableReason onto the provider; on
        /// a throw the previous reason stays in place.
        /// </summary>
        TriggerResult OnCheckAvailability(CheckContentAvailabilityEventArgs ea) {
            if (CheckAvailability == null)
                return TriggerResult.Success;
            try {
                CheckAvailability(this, ea);
                UnavailableReason = ea.UnavailableReason;
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("CheckAvailability", ex);
                return TriggerResult.Failure;
            }
        }
        TriggerResult OnSetUp(SetUpContentEventArgs ea) {
            if (SetUp == null)
                return TriggerResult.Success;
            try {
                SetUp(this, ea);
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("SetUp", ex);
                return TriggerResult.Failure;
            }
        }
        TriggerResult OnTearDown(TearDownContentEventArgs ea) {
            if (TearDown == null)
                return TriggerResult.Success;
            try {
                TearDown(this, ea);
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("TearDown", ex);
                return TriggerResult.Failure;
            }
        }
        /// <summary>
        /// Counts the use, then raises the before-executed notice, the Apply handler and the
        /// executed notice in that order and records this provider as the last executed one, in the
        /// navigation service for navigation providers and in the content service otherwise. If the
        /// handler throws, the executed notice and the record are both skipped.
        /// </summary>
        TriggerResult OnApply(ApplyContentEventArgs ea) {
            if (Apply == null)
                return TriggerResult.Success;
            try {
                CodeRush.Feature.IncreaseQuery(this);
                EventNexus.OnBeforeContentProviderExecuted(new RefactoringActivationEventArgs(this));
                Apply(this, ea);
                EventNexus.OnContentProviderExecuted(new RefactoringActivationEventArgs(this));
                if (this is NavigationProviderBase)
                    CodeRush.Navigation.LastExecutedProvider = (NavigationProviderBase)this;
                else
                    CodeRush.Content.LastExecutedProvider = this;
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("Apply", ex);
                return TriggerResult.Failure;
            }
        }
        TriggerResult OnCancelled(ContentCancelledEventArgs ea) {
            if (Cancelled == null)
                return TriggerResult.Success;
            try {
                Cancelled(this, ea);
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("Cancelled", ex);
                return TriggerResult.Failure;
            }
        }
        /// <summary>
        /// After the handler runs, a caption or hint text it supplied replaces the stored one; an
        /// empty or null value leaves the current string unchanged.
        /// </summary>
        TriggerResult OnPreparePreview(PrepareContentPreviewEventArgs ea) {
            if (PreparePreview == null)
                return TriggerResult.Success;
            try {
                PreparePreview(this, ea);
                if (!CodeRush.StrUtil.IsNullOrEmpty(ea.HintCaption))
                    _UIStrings.SetHintCaption(ea.HintCaption);
                if (!CodeRush.StrUtil.IsNullOrEmpty(ea.HintText))
                    _UIStrings.SetHintText(ea.HintText);
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("PreparePreview", ex);
                return TriggerResult.Failure;
            }
        } // OnPreparePreview
        TriggerResult OnHidePreview(HideContentPreviewEventArgs ea) {
            if (HidePreview == null)
                return TriggerResult.Success;
            try {
                HidePreview(this, ea);
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("HidePreview", ex);
                return TriggerResult.Failure;
            }
        }
        TriggerResult OnGetAvailabilityContextString(GetContentAvailabilityContextStringEventArgs ea) {
            if (GetAvailabilityContextString == null)
                return TriggerResult.Success;
            try {
                GetAvailabilityContextString(this, ea);
                return TriggerResult.Success;
            } catch (Exception ex) {
                LogEventTriggerException("GetAvailabilityContextString", ex);
                return TriggerResult.Failure;
            }
        }

        /// <summary>
        /// Virtual so derived providers can supply richer args; the base version carries the
        /// selected sub menu item, the custom context and the nested flag.
        /// </summary>
        protected virtual ApplyContentEventArgs GetApplyEventArgs() {
            ApplyContentEventArgs result = new ApplyContentEventArgs(_SelectedSubMenuItem, _CustomContext);
            result.IsNestedProvider = IsNestedProvider;
            return result;
        }

        /// <summary>
        /// With AutoActivate false the provider must call Activate and Deactivate itself; these two
        /// wrappers do nothing in that case.
        /// </summary>
        void InternalActivate() {
            if (_AutoActivate)
                Activate();
        }
        void InternalDeactivate() {
            if (_AutoActivate)
                Deactivate();
        }
        /// <summary>
        /// Runs the handlers inside Source.BeginUpdate/EndUpdate and the optional undo unit. A
        /// failed SetUp returns early, skipping Apply and TearDown, yet the finally block still
        /// closes the undo unit, ends the update and clears the custom context. TearDown runs even
        /// when Apply threw, because OnApply catches the exception and only reports Failure.
        /// </summary>
        void InternalExecute() {
            IProfilingTask task = CodeRush.Profiling.NeedProfileContentProviders ? CodeRush.Profiling.Task("Executing: " + DisplayName) : null;
            CodeRush.Source.BeginUpdate();
            OpenUndoUnit();
            try {
                if (OnSetUp(new SetUpContentEventArgs()) == TriggerResult.Failure)
                    return;
                SupressSelectionIfNeeded(_CustomContext);
                OnApply(GetApplyEventArgs());
                OnTearDown(new TearDownContentEventArgs());
            } finally {
                RestoreSelectionIfNeeded(_CustomContext);
                _CustomContext = null;
                CommitUndoUnit();
                CodeRush.Source.EndUpdate();
                if (task != null)
                    CodeRush.Profiling.EndTask(task);
            }
        }

        /// <summary>
        /// A nested provider returns right after activation, so it never subscribes to a picker;
        /// otherwise a non-null picker makes the run asynchronous and hooks its Accepted and
        /// Cancelled events, which later call InternalExecute and EndExecute.
        /// </summary>
        void BeginExecute() {
            _Executing = true;

            LogBase<Log>.Send("Executing \"{0}\"", ProviderName);
            InternalActivate();
            if (IsNestedProvider)
                return;
            _Asynchronous = _Picker != null;
            if (_Asynchronous) {
                _Picker.Accepted += new EventHandler(Picker_Accepted);
                _Picker.Cancelled += new EventHandler(Picker_Cancelled);
            }
        }
        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal when
        /// they have the same target and method; the nested check mirrors BeginExecute, which
        /// subscribed only for non-nested providers.
        /// </summary>
        void EndExecute() {
            _CustomContext = null;
            if (_Asynchronous && !IsNestedProvider) {
                _Picker.Accepted -= new EventHandler(Picker_Accepted);
                _Picker.Cancelled -= new EventHandler(Picker_Cancelled);
            }
            InternalDeactivate();
            _Executing = false;
        }

        /// <summary>
        /// Opens at most one undo unit at a time, named after DisplayName; with no active text
        /// buffer nothing is opened and _UndoUnit stays null.
        /// </summary>
        void OpenUndoUnit() {
            if (!_AutoUndo)
                return;

            if (_UndoUnit != null) {
                LogBase<Log>.SendErrorWithStackTrace("Attempted to open an undo unit while the previous undo unit was not closed.");
                return;
            }

            ITextBuffer textBuffer = CodeRush.TextBuffers.Active;
            if (textBuffer == null)
                return;

            _UndoUnit = textBuffer.NewCompoundAction(DisplayName, true);
        }
        /// <summary>
        /// Closing the compound action keeps the changes made during Apply as a single undo step;
        /// clearing the field lets the next execution open a new one.
        /// </summary>
        void CommitUndoUnit() {
            if (!_AutoUndo)
                return;

            if (_UndoUnit == null) {
                LogBase<Log>.SendErrorWithStackTrace("Attempted to commit an undo unit that was not opened.");
                return;
            }
            _UndoUnit.Close();
            _UndoUnit = null;
        }
        /// <summary>
        /// Aborts the compound action instead of closing it and clears the field, following the
        /// same AutoUndo and not-opened checks as CommitUndoUnit.
        /// </summary>
        void DiscardUndoUnit() {
            if (!_AutoUndo)
                return;

            if (_UndoUnit == null) {
                LogBase<Log>.SendErrorWithStackTrace("Attempted to discard an undo unit that was not opened.");
                return;
            }
            _UndoUnit.Abort();
            _UndoUnit = null;
        }
        #endregion
        #region Event Handlers
        void LogEventTriggerException(string eventName, Exception ex) {
            LogBase<Log>.SendException(string.Format("Exception raised while invoking \"{0}\" event for \"{1}\"", eventName, ProviderName), ex);
        }
        /// <summary>
        /// Picker path of an asynchronous execution: the change is applied only once the user
        /// accepts the picker, then the execution state is torn down.
        /// </summary>
        void Picker_Accepted(object sender, EventArgs e) {
            InternalExecute();
            EndExecute();
        }
        void Picker_Cancelled(object sender, EventArgs e) {
            EndExecute();
        }

        #endregion Event Handlers
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns the handler's state key for usage ordering; a missing handler, a failing handler
        /// or a null key all yield an empty string.
        /// </summary>
        public string GetContextString() {
            GetContentAvailabilityContextStringEventArgs ea = new GetContentAvailabilityContextStringEventArgs();
            TriggerResult result = OnGetAvailabilityContextString(ea);
            if (result == TriggerResult.Failure)
                return string.Empty;
            string availabiltyContext = ea.Context;
            return availabiltyContext == null ? string.Empty : availabiltyContext;
        }

        /// <summary>
        /// All public preview overloads funnel into the private five-output ShowContentPreview,
        /// which does the work; a null context simply means no custom context.
        /// </summary>
        public virtual void ShowContentPreview(Rectangle menuRect) {
            ShowRefactoringPreview(menuRect, null);
        }
        public virtual void ShowContentPreview(Rectangle menuRect, SmartTagContext context) {
            ShowRefactoringPreview(menuRect, context);
        }
        public virtual void ShowContentPreview(Rectangle menuRect, SmartTagContext context, out SourceRange[] previewRanges) {
            Rectangle[] previewRectangles;
            HintSurface hintLegend = null;
            ShowContentPreview(menuRect, context, out previewRectangles, out hintLegend, out previewRanges);
        }
        public virtual void ShowContentPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend) {
            ShowContentPreview(menuRect, out previewRectangles, out hintLegend, null);
        }
        public virtual void ShowContentPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend, SmartTagContext context) {
            ShowRefactoringPreview(menuRect, out previewRectangles, out hintLegend, context);
        }

        [Obsolete("Use ShowContentPreview")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ShowRefactoringPreview(Rectangle menuRect) {
            ShowRefactoringPreview(menuRect, null);
        }
        void ShowRefactoringPreview(Rectangle menuRect, SmartTagContext context) {
            Rectangle[] previewRectangles;
            HintSurface hintLegend = null;
            ShowRefactoringPreview(menuRect, out previewRectangles, out hintLegend, context);
        }

        [Obsolete("Use ShowContentPreview")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ShowRefactoringPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend) {
            ShowRefactoringPreview(menuRect, out previewRectangles, out hintLegend, null);
        }
        void ShowRefactoringPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend, SmartTagContext context) {
            SourceRange[] previewRanges;
            ShowContentPreview(menuRect, context, out previewRectangles, out hintLegend, out previewRanges);
        }
        /// <summary>
        /// Outputs start as empty arrays so callers always receive non-null arrays when a preview
        /// is already showing. The flag is set before the handler runs, and the finally block
        /// copies the rectangles and legend from the args even if raising the event throws. The
        /// painter the handler placed on the args is then shown and asked for the source ranges it
        /// covers.
        /// </summary>
        void ShowContentPreview(Rectangle menuRect, SmartTagContext context, out Rectangle[] previewRectangles, out HintSurface hintLegend, out SourceRange[] previewRanges) {
            previewRectangles = new Rectangle[0];
            hintLegend = null;
            previewRanges = new SourceRange[0];

            if (_ShowingPreview)
                return;

            PrepareContentPreviewEventArgs ea = new PrepareContentPreviewEventArgs(menuRect, _SelectedSubMenuItem, context);
            try {
                _ShowingPreview = true;
                OnPreparePreview(ea);
            } finally {
                previewRectangles = ea.PreviewRectangles;
                hintLegend = ea.HintLegend;
            }
            ShowPreviewItems(ea);
            previewRanges = GetPreviewRanges(ea);
        }

        /// <summary>
        /// With no args or no painter the result is an empty array, never null.
        /// </summary>
        SourceRange[] GetPreviewRanges(PrepareContentPreviewEventArgs ea) {
            if (ea == null || ea.PreviewPainter == null)
                return new SourceRange[0];
            List<SourceRange> ranges = new List<SourceRange>(ea.PreviewPainter.GetPreviewRanges(ea.TextView));
            return ranges.ToArray();
        }

        void HidePreviewWindows() {
            if (_PreviewPainter != null)
                _PreviewPainter.HidePreviewWindows();
        }

        /// <summary>
        /// Each hide overload clears the preview flag first, so the next show request is honoured
        /// even if the rest of the hide does nothing.
        /// </summary>
        public virtual void HideContentPreview(Rectangle menuRect) {
            _ShowingPreview = false;
            HideRefactoringPreview(menuRect, null);
        }
        public virtual void HideContentPreview(Rectangle menuRect, SmartTagContext context) {
            _ShowingPreview = false;
            HideRefactoringPreview(menuRect, context);
        }

        [Obsolete("Use HideContentPreview")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void HideRefactoringPreview(Rectangle menuRect) {
            _ShowingPreview = false;
            HideRefactoringPreview(menuRect, null);
        }
        /// <summary>
        /// Hides the painter's windows, raises HidePreview, then removes the painter's preview
        /// items and drops it, so a later show starts from a fresh painter.
        /// </summary>
        internal void HideRefactoringPreview(Rectangle menuRect, SmartTagContext context) {
            _ShowingPreview = false;
            HidePreviewWindows();
            HideContentPreviewEventArgs ea = new HideContentPreviewEventArgs(menuRect, context);
            OnHidePreview(ea);
            HidePreviewItems(ea);
        }

        /// <summary>
        /// Stores the handler's painter so the hide path can undo exactly what it showed.
        /// </summary>
        void ShowPreviewItems(PrepareContentPreviewEventArgs ea) {
            _PreviewPainter = ea.PreviewPainter;
            _PreviewPainter.ShowPreview(ea.TextView);
        }
        void HidePreviewItems(RefactoringPreviewEventArgs ea) {
            if (_PreviewPainter != null)
                _PreviewPainter.HidePreviewItems(ea.TextView);
            _PreviewPainter = null;
        }

        /// <summary>
        /// Gates run in a fixed order: Visual Studio version, active language, presence of a
        /// CheckAvailability handler, then GetAdditionalAvailability; any failing gate returns
        /// NotAvailable without raising the event. After the handler runs, its sub menu items
        /// replace the stored ones and the UI strings are rebuilt, so menus and hints always
        /// reflect the latest check. Any exception is logged and reported as NotAvailable.
        /// </summary>
        RefactoringAvailability GetAvailabilityCore(SmartTagContext context) {
            try {
                if (!IsVisualStudioSupported())
                    return RefactoringAvailability.NotAvailable;

                if (!IsLanguageSupported(CodeRush.Language.Active))
                    return RefactoringAvailability.NotAvailable;

                if (CheckAvailability == null)
                    return RefactoringAvailability.NotAvailable;

                if (!GetAdditionalAvailability())
                    return RefactoringAvailability.NotAvailable;

                // Reset before the handler so only renames made during this check switch the UI
                // strings back to DisplayName and Description.
                _UseOldUIProperties = false;
                // Args start with DisplayName as menu and hint caption and Description as hint
                // text, so a handler that sets nothing yields the same strings as the old
                // properties.
                CheckContentAvailabilityEventArgs ea = new CheckContentAvailabilityEventArgs(DisplayName, DisplayName, Description, context);
                IProfilingTask task = CodeRush.Profiling.NeedProfileContentProviders ? CodeRush.Profiling.Task("Availability Check: " + DisplayName) : null;
                _CheckingAvailability = true;
                try {
                    SupressSelectionIfNeeded(context);
                    if (OnCheckAvailability(ea) == TriggerResult.Failure) {
                        SetLastAvailability(RefactoringAvailability.NotAvailable);
                        return RefactoringAvailability.NotAvailable;
                    }
                    SetLastAvailability(ea.Availability);
                } finally {
                    _CheckingAvailability = false;
                    RestoreSelectionIfNeeded(context);
                    if (task != null)
                        CodeRush.Profiling.EndTask(task);
                }

                SubMenuItem[] subMenuItems = ea.GetSubMenuItems();
                // Items the handler created without an owner are bound to this provider; items
                // already owned elsewhere keep their provider.
                foreach (SubMenuItem subMenuItem in subMenuItems) {
                    if (subMenuItem.Provider == null)
                        subMenuItem.SetProvider(this);
                }

                _SubMenuItems.Clear();
                _SubMenuItems.AddRange(subMenuItems);
                SetSmartTagProvider(_SubMenuItems);

                string postfix = _EarlyExperience ? STR_Beta : string.Empty;
                // For example, a handler that set DisplayName to "Rename" during the check with
                // EarlyExperience on produces menu and hint captions "Rename (beta)" and hint text
                // Description, ignoring the caption fields in the args.
                if (_UseOldUIProperties) {
                    _UIStrings.SetMenuCaption(DisplayName + postfix);
                    _UIStrings.SetHintCaption(DisplayName + postfix);
                    _UIStrings.SetHintText(Description);
                } else {
                    _UIStrings.SetMenuCaption(ea.MenuCaption + postfix);
                    _UIStrings.SetHintCaption(ea.HintCaption + postfix);
                    _UIStrings.SetHintText(ea.HintText);
                }
                // Saved after the captions are set so SetSelectedSubMenuItem can fall back to the
                // provider's own hint when the highlighted item has none.
                _OriginalHintText = _UIStrings.HintText;

                return ea.Availability;
            } catch (Exception ex) {
                LogBase<Log>.SendException(string.Format("Exception in {0} availability check", ProviderName), ex);
                return RefactoringAvailability.NotAvailable;
            }
        }
        internal void ClearCheckedAvailability() {
            _CheckedAvailability = null;
        }
        /// <summary>
        /// Resets the preview flag and hides the painter's windows without raising HidePreview or
        /// releasing the painter.
        /// </summary>
        internal void Clear() {
            _ShowingPreview = false;
            HidePreviewWindows();
        }
        /// <summary>
        /// A Description change made from inside the CheckAvailability handler is still applied,
        /// but is logged and makes the check use the old-style UI properties.
        /// </summary>
        protected override void SetDescription(string value) {
            if (_CheckingAvailability) {
                LogBase<Log>.SendWarning("\"{0}\" should not change its Description property in order to change the Refactor hint text. Instead, it should use CheckAvailabilityEventArgs.HintText.", ProviderName);
                _UseOldUIProperties = true;
            }
            base.SetDescription(value);
        }
        protected override void SetDisplayName(string value) {
            if (_CheckingAvailability) {
                LogBase<Log>.SendWarning("\"{0}\" should not change its DisplayName property in order to change the Refactor menu text and hint caption. Instead, it should use CheckAvailabilityEventArgs.MenuCaption and CheckAvailabilityEventArgs.HintCaption.", ProviderName);
                _UseOldUIProperties = true;
            }
            base.SetDisplayName(value);
        }
        protected internal override string ExtensionCategory { get { return "Content"; } }
        /// <summary>
        /// Override point for a derived provider to veto availability before the CheckAvailability
        /// handler is raised; returning false yields NotAvailable.
        /// </summary>
        protected virtual bool GetAdditionalAvailability() {
            return true;
        }
        public override RefactoringAvailability GetAvailability() {
            return GetAvailability(CodeRush.SmartTags.Context);
        }
        /// <summary>
        /// During a content update the first result is cached and the provider registered with the
        /// content service, so later calls in the same update return the cached value without
        /// raising the handler. Outside an update every call runs the full check.
        /// </summary>
        public RefactoringAvailability GetAvailability(SmartTagContext context) {
            if (CodeRush.Content.IsUpdating && _CheckedAvailability.HasValue)
                return _CheckedAvailability.Value;
            RefactoringAvailability result = RefactoringAvailability.NotAvailable;
            try {
                result = GetAvailabilityCore(context);
            } catch (Exception e) {
                result = RefactoringAvailability.NotAvailable;
                LogBase<Log>.SendException(e);
            }
            if (CodeRush.Content.IsUpdating) {
                _CheckedAvailability = result;
                CodeRush.Content.AddCheckedProvider(this);
            }
            return result;
        }
        /// <summary>
        /// Execution order: reject re-entrance, re-check availability with the same context,
        /// remember a custom context, then begin. A synchronous run applies and ends here; an
        /// asynchronous one returns with _Executing still true until the picker raises Accepted or
        /// Cancelled.
        /// </summary>
        public void Execute(SmartTagContext context) {
            if (_Executing) {
                LogBase<Log>.SendErrorWithStackTrace("Attempted to execute \"{0}\" while it is already executing.", ProviderName);
                return;
            }
            else if (GetAvailability(context) == RefactoringAvailability.NotAvailable) {
                LogBase<Log>.SendWarningWithStackTrace("Attempted to execute \"{0}\" but it is not available.", ProviderName);
                return;
            }

            if (IsCustomContext(context)) {
                _CustomContext = context;
            }

            BeginExecute();
            if (!_Asynchronous) {
                InternalExecute();
                EndExecute();
            }
        }
        public override void Execute() {
            Execute(CodeRush.SmartTags.Context);
        }
        /// <summary>
        /// In the picker branch EndExecute is left to Picker_Cancelled; in all other cases
        /// execution ends here. The Cancelled event is raised in both branches.
        /// </summary>
        public override void Cancel() {
            if (!_Executing) {
                LogBase<Log>.SendErrorWithStackTrace("Attempted to cancel \"{0}\" but it isn't executing.", ProviderName);
                return;
            }
            if (_Asynchronous && _Picker.IsActive)
                _Picker.Cancel();
            else
                EndExecute();
            OnCancelled(new ContentCancelledEventArgs());
        }
        /// <summary>
        /// The handler receives args with Handled already true and clears it to reject a language,
        /// so no handler means every language is accepted.
        /// </summary>
        public override bool IsLanguageSupported(string languageID) {

            LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
            ea.Handled = true; // If there is no handler, language is supported
            if (LanguageSupported != null)
                LanguageSupported(ea);
            return ea.Handled;
        }

        /// <summary>
        /// Same convention as IsLanguageSupported: with no handler every version is accepted,
        /// otherwise the handler clears Handled to reject the current version.
        /// </summary>
        bool IsVisualStudioSupported() {
            if (VisualStudioSupported == null)
                return true;
            VisualStudioVersion version = CodeRush.VSSettings.VisualStudioVersion;
            VisualStudioSupportedEventArgs ea = new VisualStudioSupportedEventArgs(version);
            ea.Handled = true; // If there is no handler, Visual Studio version is supported
            VisualStudioSupported(ea);
            return ea.Handled;
        }

        /// <summary>
        /// Preview windows are hidden only on explicit disposal, before the base class releases its
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                _ShowingPreview = false;
                HidePreviewWindows();
            }
            base.Dispose(disposing);
        }


        #region ISmartTagItem Members
        /// <summary>
        /// Returns a new array, so callers cannot change the stored list through it.
        /// </summary>
        public SubMenuItem[] GetSubMenuItems() {
            return (SubMenuItem[])_SubMenuItems.ToArray(typeof(SubMenuItem));
        }
        /// <summary>
        /// Returns the first item whose Name matches exactly, or null when none does.
        /// </summary>
        public SubMenuItem GetSubMenuItem(string name) {
            foreach (SubMenuItem subMenuItem in _SubMenuItems)
                if (subMenuItem.Name == name)
                    return subMenuItem;
            return null;
        }
        #endregion

        /// <summary>
        /// Orders providers by comparing their ProviderName values; any argument that is not a
        /// RefactoringProviderBase, null included, throws ArgumentException.
        /// </summary>
        int IComparable.CompareTo(object obj) {
            if (obj is RefactoringProviderBase) {
                return string.Compare(((RefactoringProviderBase)obj).ProviderName, ProviderName);
            } else
                throw new ArgumentException(string.Format("IComparable.CompareTo in ContentProvider.cs -- obj must be of type, \"{0}\"", typeof(RefactoringProviderBase).FullName), "obj");
        }

        /// <summary>
        /// Null or empty issue names never match; otherwise the name must equal CodeIssueMessage or
        /// one entry of SolvedIssues under string.Compare, which is case-sensitive. Reading
        /// SolvedIssues creates an empty list on first use.
        /// </summary>
        public bool CanSolveIssue(string issueName) {
            if (string.IsNullOrEmpty(issueName))
                return false;
            if (!string.IsNullOrEmpty(CodeIssueMessage) && string.Compare(CodeIssueMessage, issueName) == 0)
                return true;
            foreach (string solvedIssue in SolvedIssues) {
                if (string.Compare(solvedIssue, issueName) == 0)
                    return true;
            }
            return false;
        }
        #endregion
        #region Public properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasSubMenuItems {
            // Reflects the last availability check, because the list is refilled only there.
            get { return _SubMenuItems.Count > 0; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetSelectedSubMenuItem(SubMenuItem selectedSubMenuItem) {
            _SelectedSubMenuItem = selectedSubMenuItem;

            if (selectedSubMenuItem != null) {
                string subMenuItemHintText = selectedSubMenuItem.HintText;
                if (!CodeRush.StrUtil.IsNullOrEmpty(subMenuItemHintText)) {
                    UIStrings.SetHintText(subMenuItemHintText);
                    return;
                }
            }

            UIStrings.SetHintText(_OriginalHintText);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SubMenuItem GetSelectedSubMenuItem() {
            return _SelectedSubMenuItem;
        }

        [Category("Feedback"), Description("Gets or sets the text that will be displayed in an ActionHint after this provider is applied.")]
        public string ActionHintText {
            get { return _ActionHintText; }
            // Null is stored as an empty string, so the getter never returns null.
            set {
                if (value == null)
                    value = string.Empty;
                if (_ActionHintText == value)
                    return;
                _ActionHintText = value;
            }
        }
        [Category("Content"), Description("If true, this provider will be automatically activated while it is executing and deactivated afterwards. If false, the provider needs to call the Activate and Deactivate methods of this ContentProvider at the appropriate times.")]
        public bool AutoActivate {
            get { return _AutoActivate; }
            // Blocked while executing because EndExecute must deactivate exactly when BeginExecute
            // activated.
            set {
                if (_Executing) {
                    LogBase<Log>.SendErrorWithStackTrace("Cannot change AutoActivate property while provider is executing.");
                    return;
                }
                _AutoActivate = value;
            }
        }

        [Category("Content"), Description("If true, an undo unit will automatically be created to collect all text changes made by this provider during the Apply event. If false, the provider is responsible to handle the undo stack itself.")]
        public bool AutoUndo {
            get { return _AutoUndo; }
            set {
                if (_Executing) {
                    LogBase<Log>.SendErrorWithStackTrace("Cannot change AutoUndo property while provider is executing.");
                    return;
                }
                _AutoUndo = value;
            }
        }

        [Category("Content"), Description("Assign to a ZenmeRix picker component to get user input before applying this provider."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Reserved for future use.")]
        public PickerBase Picker {
            get { return _Picker; }
            // Blocked only during an asynchronous run, since EndExecute unsubscribes from whatever
            // picker the field then holds.
            set {
                if (_Executing && _Asynchronous) {
                    LogBase<Log>.SendErrorWithStackTrace("Cannot change Picker property while provider is executing.");
                    return;
                }
                _Picker = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EarlyExperience {
            get { return _EarlyExperience; }
            set { _EarlyExperience = value; }
        }

        [Category("Misc"), Description("Set a unique string that connects this content provider to a particular code issue. This string should also be passed to the ea.AddIssue() method, called from the IssueProvider’s CheckCodeIssues event.")]
        public string CodeIssueMessage {
            get { return _CodeIssueMessage; }
            set { _CodeIssueMessage = value; }
        }
        [Category("Misc"), Description("Specifies whether this content provider is applied only when a sub menu item is chosen. If there are no sub menus added to this content provider, then it can be applied by choosing it from a menu.")]
        public bool RequiresSubMenuChoice {
            // Reports false whenever there are no sub menu items, whatever value was stored, so a
            // provider without items can always be applied from its own menu entry.
            get {
                if (!HasSubMenuItems)
                    return false;
                return _RequiresSubMenuChoice;
            }
            set { _RequiresSubMenuChoice = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> SolvedIssues {
            // Created on first read, so callers can add issue names without a null check.
            get {
                if (_SolvedIssues == null)
                    _SolvedIssues = new List<string>();
                return _SolvedIssues;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UIStrings UIStrings { get { return _UIStrings; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SmartTagProviderBase SmartTagProvider {
            get { return _SmartTagProvider; }
            set { _SmartTagProvider = value; }
        }

        [Category("Misc"), Description("Set NeedsSelection to true if this content provider requires a selection to determine availability. This is used by the Code Issue architecture to select the range of the issue before a check is made (through the CheckAvailability event) to see if this content provider can provide a fix to the issue in question.")]
        public bool NeedsSelection {
            get { return _NeedsSelection; }
            set { _NeedsSelection = value; }
        }

        [Category("Feedback"), Description("Sets the bitmap image for this this smart tag item. Images are optional, but can be useful for displaying in the context menu.")]
        public Bitmap Image {
            get {
                if (_Image == null)
                    return null;
                return _Image.Bitmap;
            }
            // Null clears the image; otherwise a new TransparentBitmap wraps the first bitmap, and
            // later bitmaps replace the one inside the existing wrapper, keeping its transparent
            // color.
            set {
                if (value == null) {
                    _Image = null;
                    return;
                }
                if (_Image == null && value != null)
                    _Image = new TransparentBitmap(value);
                else
                    _Image.Bitmap = value;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color ImageBackColor {
            get {
                if(_Image == null)
                    return Color.Empty;
                return _Image.TransparentColor;
            }
            // Setting Color.Empty while there is no bitmap clears the wrapper; any other value
            // updates an existing wrapper's transparent color or creates a wrapper from the color
            // alone.
            set {
                if (value == Color.Empty && Image == null) {
                    _Image = null;
                    return;
                }

                if (_Image == null)
                    _Image = new TransparentBitmap(value);
                else
                    _Image.TransparentColor = value;
            }
        }
        public void ResetImageBackColor() {
            if (_Image == null)
                return;
            _Image.TransparentColor = Color.Empty;
        }
        
        public void ResetImage() {
            _Image = null;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TransparentBitmap TransparentBitmap {
            get { return _Image; }
        }

        /// <summary>
        /// Treated as false when no editor service exists.
        /// </summary>
        static bool GetAllowEditsWhileDebugging() {
            if (CodeRush.Editor == null)
                return false;
            return CodeRush.Editor.AllowEditsWhileDebugging;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetAllowEditsWhileDebugging() {
            _AllowEditsWhileDebugging = ContentProvider.GetAllowEditsWhileDebugging();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ClearAllowEditsWhileDebugging() {
            _AllowEditsWhileDebugging = null;
        }
        /// <summary>
        /// Returns the snapshot when one was taken, otherwise the live editor setting.
        /// </summary>
        public static bool AllowEditsWhileDebugging {
            get {
                if (_AllowEditsWhileDebugging == null || !_AllowEditsWhileDebugging.HasValue)
                    return ContentProvider.GetAllowEditsWhileDebugging();

                return _AllowEditsWhileDebugging.Value;
            }
        }

        [DefaultValue(null), TypeConverter(typeof(DevExpress.ZenmeRix.Controls.Utils.Design.ImageCollectionImagesConverter)), Browsable(false)]
        public object Images {
            // Every provider returns the same shared 16x16 image collection, which the designer
            // uses to pick ImageIndex.
            get { return SharedImages.Images16x16; }
        }
        [DefaultValue(-1), Editor(typeof(ImageIndexesEditor), typeof(UITypeEditor)), ImageList("Images")]
        public int ImageIndex {
            get { return _ImageIndex; }
            set { _ImageIndex = value; }
        }
        [Category("Misc"), Description("The name of the parent menu where this content provider should be moved.")]
        public string ParentMenu {
            get { return _ParentMenu; }
            set { _ParentMenu = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public object UnavailableReason {
            get { return _UnavailableReason; }
            set { _UnavailableReason = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool HasOwnPreview {
            get { return _HasOwnPreview; }
            set { _HasOwnPreview = value; }
        }
        /// <summary>
        /// Sphere of the that may be influenced by provider application or may influence on the provider.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("Defines sphere of the provider application.")]
        public FeatureApplicationSphere ApplicationSphere {
            get { return _ApplicationSphere; }
        }
        #endregion
        #region Events ---------------------------------------------------------------------------
        [Category("Content"), Description("Occurs when the availability of this provider in the current context is being tested. Handle this event to indicate what conditions this provider is available or recommended under.")]
        public event CheckAvailabilityEventHandler CheckAvailability;

        [Category("Content"), Description("Handle this optional event if you want to restrict your provider to one or more programming languages. If you do not handle this event, your provider will be available in all programming languages.")]
        public event LanguageSupportedEventHandler LanguageSupported;

        [Category("Content"), Description("Handle this optional event if you want to restrict your provider to one or more Visual Studio versions. If you do not handle this event, your provider will be available in any Visual Studio version.")]
        public event VisualStudioSupportedEventHandler VisualStudioSupported;

        [Category("Content"), Description("Occurs immediately before the Apply event is fired. Handle this optional event to perform any necessary setup before the provider is applied.")]
        public event SetUpRefactoringEventHandler SetUp;

        [Category("Content"), Description("Occurs immediately after the Apply event is fired. Handle this optional event to perform any necessary clean up after the provider is applied.")]
        public event TearDownRefactoringEventHandler TearDown;

        [Category("Content"), Description("Occurs when the provider needs to be applied. Handle this event to apply this provider to the currently existing code in the active TextDocument. NOTE: This event will never fire if the provider is not available so code that checks for provider availability is not necessary in a handler for this event.")]
        public event ApplyRefactoringEventHandler Apply;

        [Category("Content"), Description("Occurs when this provider should be canceled. Implement code that will cancel this provider inside a handler for this event.")]
        public event RefactoringCancelledEventHandler Cancelled;

        [Category("Previews"), Description("Occurs when the user highlights this provider inside the Refactor menu. Handle this optional event to display any additional visual information that can preview the impact of this provider. If you handle this event, you should clean up your preview in a HidePreview event handler.")]
        public event PrepareRefactoringPreviewEventHandler PreparePreview;

        [Category("Previews"), Description("Occurs when a menu item inside the Refactor menu is no longer highlighted. This can happen when the user selects a different provider, when the user executes the selected provider, or when the Refactor menu closes. If you display visual information in the ShowPreview event, you should also handle this event to clean up the preview.")]
        public event HideRefactoringPreviewEventHandler HidePreview;

        [Category("Content"), Description("Occurs before the smart tag manager determines command order based on historic usage. If your provider has distinct states that you would like separate entries for, handle this event and assign a unique string to  the Context property of the event args that represents the distinct state. For example, the Inline Temp provider handles this event and sets the Context property to \"1\" when only one instance of the temporary variable exists.")]
        public event GetAvailabilityContextStringEventHandler GetAvailabilityContextString;

        #endregion

        #region ISmartTagItem Members

        string ISmartTagItem.Name {
            get { return Name; }
        }

        string ISmartTagItem.Caption {
            get { return UIStrings.MenuCaption; }
        }

        string ISmartTagItem.HintCaption {
            get { return UIStrings.HintCaption; }
        }

        string ISmartTagItem.HintText {
            get { return UIStrings.HintText; }
        }

        bool ISmartTagItem.ShowBigHint {
            // A provider that draws its own preview suppresses the large hint.
            get { return !HasOwnPreview; }
        }

        bool ISmartTagItem.HasSubMenuItems {
            get { return HasSubMenuItems; }
        }

        SmartTagItemType ISmartTagItem.ItemType {
            get { return SmartTagItemType.Default; }
        }

        ISmartTagItem[] ISmartTagItem.GetSubMenuItems() {
            return this.GetSubMenuItems();
        }

        ISmartTagItem ISmartTagItem.GetSubMenuItem(string name) {
            return GetSubMenuItem(name);
        }

        void ISmartTagItem.SelectMenuItem(ISmartTagItem item) {
            // Any item that is not a SubMenuItem clears the selection and restores the provider's
            // own hint text.
            if (item is SubMenuItem)
                this.SetSelectedSubMenuItem((SubMenuItem)item);
            else
                this.SetSelectedSubMenuItem(null);
        }

        void ISmartTagItem.Execute() {
            this.Execute();
        }

        string ISmartTagItem.GetContextString() {
            return this.GetContextString();
        }

        void ISmartTagItem.ShowPreview(Rectangle rectangle) {
            ShowContentPreview(rectangle);
        }

        void ISmartTagItem.ShowPreview(Rectangle rectangle, out Rectangle[] rectangles, out HintSurface legend) {
            this.ShowContentPreview(rectangle, out rectangles, out legend);
        }

        void ISmartTagItem.HidePreview(Rectangle rectangle) {
            HideContentPreview(rectangle);
        }

        SmartTagProviderBase ISmartTagItem.Provider {
            // Shares its field with the public SmartTagProvider property, so setting either
            // updates both.
            get { return _SmartTagProvider; }
            set { _SmartTagProvider = value; }
        }

        bool ISmartTagItem.SortSubMenuItems {
            get { return SortSubMenuItems; }
        }

        [Browsable(true), DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public bool SortSubMenuItems { get; set; }
        public bool BeginGroup { get; set; }
        #endregion

    }
}
