/*
 * Lets the user move the attributes of the start tag under the caret left or right, one step at a
 * time, with a live preview. CheckAvailability offers the refactoring only when there is no
 * selection, the tag has at least two attributes, the caret is on the tag name or an attribute,
 * and no attribute spans lines. Apply saves the undo and screen state, builds a ReorderWorker and
 * starts the modal selector. Selector events then drive the worker: BeforeMove animates or forces
 * a swap, SelectorMoved writes it, and SelectorChanged only moves focus. Commit restores the saved
 * state, applies the final order and may queue matching edits for sibling tags through
 * CodeReplacer; cancelling restores the saved state.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AspHelper = Refactor_MoveStyleAttributesToTheme.AspHelper;

namespace Refactor_ReorderAttributes
{
    /// <summary>
    /// Provides the ability to rearrange the order
    /// of attributes contained within
    /// the active start tag.
    /// </summary>
    public class ReorderAttributesPlugIn : StandardPlugIn
    {
        #region Data
        /// <summary>
        /// Holds the state of the current reorder session and is replaced on each Apply; most
        /// selector handlers assume it is set.
        /// </summary>
        private ReorderWorker _Worker = null;
        /// <summary>
        /// Stays null until the ReorderAnimation property first creates it.
        /// </summary>
        private AttributeReorderAnimation _ReorderAnimation = null;
        private CodeReplacer _CodeReplacer = null;
        /// <summary>
        /// Set by PrepareForStart, and StopRefactoring relies on it, so PrepareForStart must run
        /// before any stop or cancel path.
        /// </summary>
        private Persistence _Persistence = null;
        private IContainer components;
        private RefactoringProvider rpReorderAttributes;
        private ReorderSelector roSelector;
        private ShortcutsHint keyHntReordering;
        private InteractiveChangeRepresentor chrReplaceAttributes;
        #endregion

        #region Constructor
        public ReorderAttributesPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent because rpReorderAttributes is created there, and it
            // overwrites the designer's Description and ActionHintText.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpReorderAttributes.Description = ReorderAttributes.Description;
            rpReorderAttributes.DisplayName = ReorderAttributes.Name;
            rpReorderAttributes.ActionHintText = ReorderAttributes.ActionHintText;
        }
        #endregion

        #region Initialize Plugin
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.EditorValidateClipRegion += new EditorValidateClipRegionEventHandler(EventNexus_EditorValidateClipRegion);
        }

        public override void FinalizePlugIn()
        {
            // A new delegate with the same target and method is equal to the one added in
            // InitializePlugIn, so this detaches it.
            EventNexus.EditorValidateClipRegion -= new EditorValidateClipRegionEventHandler(EventNexus_EditorValidateClipRegion);
            base.FinalizePlugIn();
        }
        #endregion

        #region General Methods
        /// <summary>
        /// Searches from the active code element for the nearest HtmlElement; the "as" cast yields
        /// null when none is found.
        /// </summary>
        private HtmlElement GetActiveHtmlElement(LanguageElement codeActive)
        {
            return AspHelper.GetHtmlElementOrParent(codeActive, typeof(HtmlElement)) as HtmlElement;
        }

        /// <summary>
        /// When the caret is on an attribute, that attribute starts the session; otherwise the
        /// first one does, which needs at least one attribute (CheckAvailability requires two).
        /// </summary>
        private static HtmlAttribute GetStartAttribute(LanguageElement codeActive, HtmlElement activeHtmlElement)
        {
            HtmlAttribute attr = codeActive as HtmlAttribute;
            if (attr != null)
                return attr;
            return activeHtmlElement.Attributes[0];
        }

        /// <summary>
        /// Only the tag name and the attribute ranges count, so a caret in whitespace between
        /// attributes or inside the element body is rejected.
        /// </summary>
        private bool CheckCaretPosition(SourcePoint caret, HtmlElement activeElement)
        {
            SourceRangeCollection rangeCollection = new SourceRangeCollection();
            rangeCollection.Add(activeElement.NameRange);
            foreach (HtmlAttribute ha in activeElement.Attributes)
                rangeCollection.Add(ha.Range);
            return CheckCaretPosition(caret, rangeCollection);
        }

        private bool CheckCaretPosition(SourcePoint caret, SourceRangeCollection rangeCollection)
        {
            foreach (SourceRange range in rangeCollection)
            {
                if (range.Contains(caret))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as any attribute starts and ends on different lines.
        /// </summary>
        private bool ValidateAttributesRanges(HtmlAttributeCollection attributes)
        {
            foreach (HtmlAttribute attribute in attributes)
            {
                if (attribute.Range.Start.Line != attribute.Range.End.Line)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Scrolls the active attribute into view, and does nothing when there is no active view or
        /// no session.
        /// </summary>
        private void EnsureSpanIsVisible()
        {
            TextView tv = CodeRush.TextViews.Active;
            if (tv != null && Worker != null)
                tv.EnsureSpanIsVisible(Worker.ReorderingAttributeInfos[(Worker.ActiveIndex)].Range);
        }

        /// <summary>
        /// Used when a move arrives while an animation is still running: it cancels the animation
        /// and applies that swap at once. The Refresh in finally redraws the preview even if
        /// Reorder or the move throws.
        /// </summary>
        private void ForceSelectorMotion(MoveDirection direction)
        {
            try
            {
                ReorderAnimation.Stop();
                //Force a reorder according to the specified direction
                Worker.Reorder(direction);
                //If the current direction is different from the animation direction,
                //calls the RefactorTargetMove method with the steps parameter set to 1,
                //otherwise calls it with the steps parameter set to 2.
                if (direction != ReorderAnimation.Direction)
                    this.roSelector.RefactorTargetMove(direction, 1);
                else
                    this.roSelector.RefactorTargetMove(direction, 2);
            }
            finally
            {
                //Refresh the selector preview
                roSelector.Refresh();
            }
        }

        /// <summary>
        /// Reparses first so sibling ranges match the current text, and clears changes from any
        /// earlier session. Each sibling the worker accepts gets one change that replaces its
        /// attribute range with its rebuilt buffer text. The result decides whether
        /// chrReplaceAttributes is started.
        /// </summary>
        private bool InitSiblingElementAttributeReplacing()
        {
            CodeRush.Source.ParseIfTextChanged(Worker.Document);
            CodeReplacer.ClearChangeElements();
            TextDocument td = Worker.Document;
            foreach (KeyValuePair<HtmlElement, ReorderWorker> sibling in Worker.SiblingTags)
            {
                if (!Worker.ReorderSibling(sibling.Key))
                    continue;
                DocChangeElement dce = new DocChangeElement(td);
                SetTextChange sc = new SetTextChange(dce, sibling.Value.AttributesRange, sibling.Value.Buffer.Text);
                dce.AddChange(sc);
                CodeReplacer.AddChangeElement(dce);
            }
            return CodeReplacer.ValidDocChangeElements.Count > 0;
        }

        #region Closing hints & pickers & so on
        private void CloseHints()
        {
            CodeRush.Hints.HideShortcutsHint();
        }

        #region Stop and Cancel
        /// <summary>
        /// Takes the undo and screen snapshot before the selector goes modal, so StopRefactoring
        /// can roll back every preview edit made afterwards.
        /// </summary>
        private void PrepareForStart()
        {
            CloseHints();
            _Persistence = new Persistence();
            _Persistence.SaveUndoPos();
            _Persistence.SaveScreenState();
            roSelector.IsModalMode = true;
            keyHntReordering.Show();
        }

        /// <summary>
        /// The checks let this run when the animation was never created or the selector has already
        /// stopped.
        /// </summary>
        private void StopSelector()
        {
            roSelector.IsModalMode = false;
            if ((ReorderAnimation != null) && ReorderAnimation.IsActive)
                ReorderAnimation.Stop();
            if (roSelector.IsActive)
                roSelector.Stop();
        }

        /// <summary>
        /// Returns the document to the undo position saved in PrepareForStart and puts the caret
        /// back, which discards all preview swaps.
        /// </summary>
        private void StopRefactoring()
        {
            StopSelector();
            CloseHints();
            _Persistence.GoToUndoPos();
            _Persistence.RestoreCaretPos();
        }
        #endregion
        #endregion
        #endregion

        #region RefactoringProvider Events Handlers
        private void rpReorderAttributes_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Starts as unavailable, and each failed check returns early with that value.
            ea.Available = false;
            if (ea.Selection.Exists)
                return;
            HtmlElement activeElement = GetActiveHtmlElement(ea.CodeActive);
            if (activeElement == null)
                return;
            if (activeElement.Attributes.Count < 2)
                return;
            if (!CheckCaretPosition(ea.Caret, activeElement))
                return;
            if (!ValidateAttributesRanges(activeElement.Attributes))
                return;
            ea.Available = true;
        }

        /// <summary>
        /// If building the worker or starting the selector throws, the catch rolls back through
        /// StopRefactoring.
        /// </summary>
        private void rpReorderAttributes_Apply(object sender, ApplyContentEventArgs ea)
        {
            HtmlElement activeElement = GetActiveHtmlElement(ea.CodeActive);
            if (activeElement == null)
                return;
            PrepareForStart();
            try
            {
                HtmlAttribute startAttr = GetStartAttribute(ea.CodeActive, activeElement);
                Worker = new ReorderWorker(ea.TextDocument, activeElement, startAttr);
                roSelector.Start(ea.TextView, Worker.ReorderingAttributeInfos[Worker.ActiveIndex].Range, Worker.ActivePosition);
            }
            catch
            {
                StopRefactoring();
            }
        }

        private void rpReorderAttributes_Cancelled(object sender, ContentCancelledEventArgs ea)
        {
            StopRefactoring();
        }

        private void rpReorderAttributes_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // The refactoring is offered only for XML-family languages.
            ea.Handled = AspHelper.IsXmlFamilyLanguage(ea.LanguageID);
        }
        #endregion

        #region Animation
        public AttributeReorderAnimation ReorderAnimation
        {
            get
            {
                // Created lazily because it wraps roSelector, and AnimationStarted is attached
                // only once, at creation.
                if (_ReorderAnimation == null)
                {
                    //Create a new instance
                    _ReorderAnimation = new AttributeReorderAnimation(roSelector);
                    //Attach event handlers
                    _ReorderAnimation.AnimationStarted += new AnimationEventHandler(ReorderAnimation_AnimationStarted);
                }
                return _ReorderAnimation;
            }
        }

        /// <summary>
        /// While an animation with non-empty bounds is running, that rectangle is added to the
        /// editor's repaint region.
        /// </summary>
        private void EventNexus_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            if ((_ReorderAnimation == null) || !_ReorderAnimation.IsActive || _ReorderAnimation.AnimationBounds.IsEmpty)
                return;
            ea.ValidateRectangle(_ReorderAnimation.AnimationBounds);
        }
        #endregion

        #region Properties
        public ReorderWorker Worker
        {
            get { return _Worker; }
            set { _Worker = value; }
        }

        public CodeReplacer CodeReplacer
        {
            get
            {
                // Created lazily and reused across sessions; InitSiblingElementAttributeReplacing
                // clears it before each use.
                if (_CodeReplacer == null)
                    _CodeReplacer = new CodeReplacer();
                return _CodeReplacer;
            }
        }
        #endregion

        #region ReorderSelector Events Handlers
        private void roSelector_BeforeMove(object sender, SelectorMovedEventArgs ea)
        {
            try
            {
                //Handle the case when the animation is still in progress
                if (ReorderAnimation.IsActive)
                    ForceSelectorMotion(ea.Direction);
                else
                    ReorderAnimation.Animate(ea.Direction);
            }
                //Handle the case where the WindowsForms Timer object, used by the AttributeReorderAnimation object, 
                //happens to raise its Tick event handlers when the IsActive property returns false, 
                //whereas the animation still takes place.
            catch
            {
                // Falls back to a one-step move without animation.
                this.roSelector.RefactorTargetMove(ea.Direction, 1);
            }
        }

        /// <summary>
        /// Supplies the animation with both attributes' old text and ranges, captured by
        /// ReorderingAttributeInfo.Reorder. It remembers the active attribute before the swap and
        /// reads it again afterwards. When Reorder returns false, the descriptions are left unset.
        /// </summary>
        private void ReorderAnimation_AnimationStarted(object sender, AnimationEventArgs ea)
        {
            ReorderingAttributeInfo curAttr = Worker.ActiveAttribute;
            if (!Worker.Reorder(ea.MoveDirection))
                return;
            ReorderingAttributeInfo prevAttr = Worker.ActiveAttribute;
            // The source animation moves the formerly active text from its old range to the other
            // attribute's new start, and the destination animation does the reverse.
            ea.SrcDescription = new AnimationDescription(curAttr.PreviousRange, curAttr.PreviousText, prevAttr.Range.Start);
            ea.DestDescription = new AnimationDescription(prevAttr.PreviousRange, prevAttr.PreviousText, curAttr.Range.Start);
            ea.TextView = CodeRush.TextViews.Active;
        }

        private void roSelector_SelectorMoved(object sender, SelectorMovedEventArgs ea)
        {
            // Wrapping SetReordering in a compound action groups its edits as one undo step; Close
            // in finally keeps the action closed if it throws.
            ICompoundAction compoundAction = CodeRush.Documents.ActiveTextDocument.NewCompoundAction("Attribute Reordering");
            try
            {
                Worker.SetReordering();
            }
            finally
            {
                compoundAction.Close();
            }
            // Reports the active attribute's new range and selector position back to the selector.
            ea.NewRange = Worker.ReorderingAttributeInfos[(Worker.ActiveIndex)].Range;
            ea.SelectorPosition = Worker.ActivePosition;
        }

        private void roSelector_AfterMove(object sender, EventArgs e)
        {
            EnsureSpanIsVisible();
        }

        private void roSelector_SelectorChanged(object sender, SelectorMovedEventArgs ea)
        {
            // Only moves the focus to a neighbouring attribute; no text changes.
            Worker.MoveActiveIndex(ea.Direction);
            EnsureSpanIsVisible();
            ea.NewRange = Worker.ReorderingAttributeInfos[(Worker.ActiveIndex)].Range;
            ea.SelectorPosition = Worker.ActivePosition;
        }

        private void roSelector_Commited(object sender, EventArgs e)
        {
            // The rollback comes first, so the final order is then written once, as its own
            // undoable action.
            StopRefactoring();
            ICompoundAction action = CodeRush.Documents.ActiveTextDocument.NewCompoundAction("Apply Reorder Attributes refactoring");
            bool applied = false;
            try
            {
                //Apply changes and move the caret 
                Worker.ApplyReordering();
                CodeRush.Caret.MoveTo(Worker.ActiveAttribute.Range.Start);
                // Set only after a successful apply, so sibling edits are never offered after a
                // failure.
                applied = true;
            }
            catch (Exception ex)
            {
                StopRefactoring();
                Log.SendException("Apply Reorder Attributes refactoring", ex);
            }
            finally
            {
                action.Close();
                //If the reordering failed or there aren't any sibling tags then do nothing
                if (applied && InitSiblingElementAttributeReplacing())
                    chrReplaceAttributes.Start();
            }
        }

        private void roSelector_Canceled(object sender, EventArgs e)
        {
            StopRefactoring();
        }
        #endregion

        #region Open & Close tags refactoring

        #region InteractiveProvider Events

        /// <summary>
        /// Hands the sibling changes queued by InitSiblingElementAttributeReplacing to the
        /// interactive representor.
        /// </summary>
        private void chrReplaceAttributes_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            docChanges = null;
            docChanges = CodeReplacer.ValidDocChangeElements;
        }
        #endregion
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the provider, selector, shortcut hint and change representor. It wires all their
        /// events to the handlers above and fills the hint with six shortcut rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReorderAttributesPlugIn));
            ShortcutsHintRow shortcutsHintRow1 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow2 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow3 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow4 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow5 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow6 = new ShortcutsHintRow();
            this.rpReorderAttributes = new RefactoringProvider(this.components);
            this.roSelector = new ReorderSelector(this.components);
            this.keyHntReordering = new ShortcutsHint(this.components);
            this.chrReplaceAttributes = new InteractiveChangeRepresentor();
            ((ISupportInitialize)(this.rpReorderAttributes)).BeginInit();
            ((ISupportInitialize)(this.roSelector)).BeginInit();
            ((ISupportInitialize)(this.chrReplaceAttributes)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpReorderAttributes
            // 
            this.rpReorderAttributes.ActionHintText = "$ReorderAttributes";
            this.rpReorderAttributes.AutoActivate = true;
            this.rpReorderAttributes.AutoUndo = false;
            this.rpReorderAttributes.Description = "$Rearranges the order of attributes for the active tag.";
            this.rpReorderAttributes.NeedsSelection = false;
            this.rpReorderAttributes.ProviderName = "Reorder Attributes";
            this.rpReorderAttributes.Register = true;
            this.rpReorderAttributes.SupportsAsyncMode = false;
            this.rpReorderAttributes.LanguageSupported += new LanguageSupportedEventHandler(this.rpReorderAttributes_LanguageSupported);
            this.rpReorderAttributes.Apply += new ApplyRefactoringEventHandler(this.rpReorderAttributes_Apply);
            this.rpReorderAttributes.Cancelled += new RefactoringCancelledEventHandler(this.rpReorderAttributes_Cancelled);
            this.rpReorderAttributes.CheckAvailability += new CheckAvailabilityEventHandler(this.rpReorderAttributes_CheckAvailability);
            // 
            // roSelector
            // 
            this.roSelector.IsModalMode = false;
            this.roSelector.SelectedRange = ((SourceRange)(resources.GetObject("roSelector.SelectedRange")));
            this.roSelector.SelectorArrowType = SelectorArrowType.Horizontal;
            this.roSelector.SelectorPosition = SelectorPosition.Top;
            this.roSelector.ShowArrows = true;
            this.roSelector.BeforeMove += new SelectorMovedEventHandler(this.roSelector_BeforeMove);
            this.roSelector.SelectorChanged += new SelectorMovedEventHandler(this.roSelector_SelectorChanged);
            this.roSelector.SelectorMoved += new SelectorMovedEventHandler(this.roSelector_SelectorMoved);
            this.roSelector.Canceled += new EventHandler(this.roSelector_Canceled);
            this.roSelector.Commited += new EventHandler(this.roSelector_Commited);
            this.roSelector.AfterMove += new EventHandler(this.roSelector_AfterMove);
            // 
            // keyHntReordering
            // 
            this.keyHntReordering.AnimationSpeed = AnimationSpeed.Normal;
            this.keyHntReordering.Behavior = "Behavior";
            this.keyHntReordering.FeatureDetail = null;
            this.keyHntReordering.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Left";
            shortcutsHintRow1.Behavior = "Move the attribute <b>left</b>.";
            shortcutsHintRow1.Icon = BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Right";
            shortcutsHintRow2.Behavior = "Move the attribute <b>right</b>.";
            shortcutsHintRow2.Icon = BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = RowStyle.GroupEnd;
            shortcutsHintRow3.ActionName = "Refactor Focus Next";
            shortcutsHintRow3.Behavior = "Select the <b>next</b> attribute.";
            shortcutsHintRow3.Icon = BehaviorIcon.None;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Focus Previous";
            shortcutsHintRow4.Behavior = "Select the <b>previous</b> attribute.";
            shortcutsHintRow4.Icon = BehaviorIcon.None;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = RowStyle.GroupEnd;
            shortcutsHintRow5.ActionName = "Refactor Accept";
            shortcutsHintRow5.Behavior = "<b>Commit</b> changes.";
            shortcutsHintRow5.Icon = BehaviorIcon.Accept;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = RowStyle.Normal;
            shortcutsHintRow6.ActionName = "Refactor Cancel";
            shortcutsHintRow6.Behavior = "<b>Cancel</b> changes.";
            shortcutsHintRow6.Icon = BehaviorIcon.Cancel;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = RowStyle.LastRow;
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntReordering.Title = "Reorder Attributes";
            this.keyHntReordering.UserGuidePage = null;
            // 
            // chrReplaceAttributes
            // 
            this.chrReplaceAttributes.IsPaused = false;
            this.chrReplaceAttributes.LeaveMarkers = false;
            this.chrReplaceAttributes.PrepareForStart += new ChangeRepresentorPrepareEventHandler(this.chrReplaceAttributes_PrepareForStart);
            ((ISupportInitialize)(this.rpReorderAttributes)).EndInit();
            ((ISupportInitialize)(this.roSelector)).EndInit();
            ((ISupportInitialize)(this.chrReplaceAttributes)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
