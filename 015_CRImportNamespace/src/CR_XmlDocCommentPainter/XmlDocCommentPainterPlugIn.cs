/*
 * A CodeRush plug-in that draws XML doc comments in the editor as adornments built from
 * DocCommentRowCollection rows. It stops drawing a comment while the caret is on its lines or the
 * whole comment is selected. InitializePlugIn loads the Enabled setting and subscribes to the
 * DecorateLanguageElement and CaretMoved events, and FinalizePlugIn unsubscribes from them. The
 * decorate handler adds one XmlCommentDocAdornment per comment that passes CanPaintComment. Caret
 * moves, selection changes and element activation refresh the adornments or invalidate the view
 * for each comment whose state changed, and a toolbar action toggles Enabled, saves it and
 * refreshes every view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_XmlDocCommentPainter
{
    public class XmlDocCommentPainterPlugIn : StandardPlugIn
    {
        private IContainer components;
        /// <summary>
        /// Holds the Enabled flag read by every handler, and is passed to
        /// DocCommentRowCollection.FromComment to build rows.
        /// </summary>
        Setting _Setting;
        DevExpress.CodeRush.Core.Action actToggleXMLDocComments;
        /// <summary>
        /// The doc comment around the active element after the last caret move that changed line;
        /// it is compared with the new one to find which comments need updating, and is reset to
        /// null when painting is off or the move came from typing.
        /// </summary>
        XmlDocComment _ActiveComment;
        /// <summary>
        /// Exists only during one SelectionChanged call, so that a comment met in both the new and
        /// the old range is updated once.
        /// </summary>
        List<SourceRange> _UpdateRanges;

        public XmlDocCommentPainterPlugIn()
        {
            InitializeComponent();
        }

        #region Overrides
        /// <summary>
        /// _Setting must exist before LoadSettings fills it, and settings are loaded before
        /// subscribing because the handlers read _Setting.Enabled as soon as events arrive.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            _Setting = new Setting();
            LoadSettings();
            SubscribeEvents();
        }

        /// <summary>
        /// Unsubscribes before base finalization so EventNexus stops calling handlers of a plug-in
        /// being torn down.
        /// </summary>
        public override void FinalizePlugIn()
        {
            UnsubscribeEvents();
            base.FinalizePlugIn();
        }
        #endregion

        #region Initializing

        /// <summary>
        /// Wires the toggle action's Execute and BeforeQueryStatus and the plug-in's
        /// OptionsChanged, SelectionChanged and LanguageElementActivated events; the EventNexus
        /// events are attached separately in SubscribeEvents.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.actToggleXMLDocComments = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleXMLDocComments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actToggleXMLDocComments
            // 
            this.actToggleXMLDocComments.ActionName = "ToggleXMLDocComments";
            this.actToggleXMLDocComments.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleXMLDocComments.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleXMLDocComments.RegisterInVS = true;
            this.actToggleXMLDocComments.ToolbarItem.ButtonIsPressed = false;
            this.actToggleXMLDocComments.ToolbarItem.Caption = "XML Doc Comments";
            this.actToggleXMLDocComments.ToolbarItem.Image = null;
            this.actToggleXMLDocComments.ToolbarItem.ImageIndex = 475;
            this.actToggleXMLDocComments.ToolbarItem.Index = 10;
            this.actToggleXMLDocComments.ToolbarItem.PlaceIntoToolbar = true;
            this.actToggleXMLDocComments.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            this.actToggleXMLDocComments.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleXMLDocComments_Execute);
            this.actToggleXMLDocComments.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleXMLDocComments_BeforeQueryStatus);
            // 
            // XmlDocCommentPainterPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.XmlDocCommentPainterPlugIn_OptionsChanged);
            this.SelectionChanged += new DevExpress.CodeRush.Core.SelectionChangedEventHandler(this.XmlDocCommentPainterPlugIn_SelectionChanged);
            this.LanguageElementActivated += new DevExpress.CodeRush.Core.LanguageElementActivatedEventHandler(this.XmlDocCommentPainterPlugIn_LanguageElementActivated);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleXMLDocComments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        private void LoadSettings()
        {
            // The storage is disposed as soon as the setting has been read.
            using (DecoupledStorage storage = OptXmlCommentPainter.Storage)
            {
                _Setting.Load(storage);
            }
        }

        private void SubscribeEvents()
        {
            EventNexus.DecorateLanguageElement += new DecorateLanguageElementEventHandler(XmlDocCommentPainterPlugIn_DecorateLanguageElement);
            EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
        }

        private void UnsubscribeEvents()
        {
            EventNexus.DecorateLanguageElement -= new DecorateLanguageElementEventHandler(XmlDocCommentPainterPlugIn_DecorateLanguageElement);
            EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Walks up through XML nodes inside a comment to the XmlDocComment that holds them; a null
        /// element, or one that is neither an XML node nor a comment, yields null.
        /// </summary>
        private XmlDocComment GetXmlDocComment(LanguageElement element)
        {
            while (element is XmlNode)
                element = element.Parent;
            return element as XmlDocComment;
        }

        private bool ShouldPaintComment(BaseEditorPaintEventArgs paintArgs, LanguageElement xmlDocComment)
        {
            if (xmlDocComment == null || xmlDocComment.DetailNodeCount == 0 && xmlDocComment.NodeCount == 0)
                return false;

            return
                !paintArgs.TextViewIsActive ||
                paintArgs.CaretLine < xmlDocComment.StartLine ||
                paintArgs.CaretLine > xmlDocComment.EndLine ||
                (paintArgs.CaretLine == xmlDocComment.StartLine &&
                paintArgs.CaretOffset < xmlDocComment.StartOffset);
        }

        /// <summary>
        /// Draws the rows over the comment's area when painting is on and the caret is outside the
        /// comment.
        /// </summary>
        private void PaintComment(EditorPaintEventArgs ea, XmlDocComment xmlDocComment)
        {
            if (!_Setting.Enabled)
                return;

            if (!ShouldPaintComment(ea, xmlDocComment))
                return;

            Point startPt = ea.GetPoint(xmlDocComment.Range.Top);
            Point endPt = ea.GetPoint(xmlDocComment.Range.Bottom);
            endPt = new Point(endPt.X, endPt.Y + ea.LineHeight);
            // The end point is pushed down one line height to cover the last line; start Y 100,
            // end Y 140 and LineHeight 20 give a height of 59.
            int height = endPt.Y - startPt.Y - 1;

            DocCommentRowCollection rows = DocCommentRowCollection.FromComment(xmlDocComment, _Setting);
            if (rows != null)
            {
                // Whether the comment's top point is selected is passed on so the rows can draw
                // that state.
                bool inSelection = ea.InSelection(xmlDocComment.Range.Top.Line, xmlDocComment.Range.Top.Offset);
                XmlDocPaintArgs args = new XmlDocPaintArgs(ea);
                rows.Paint(args, startPt, height, inSelection, xmlDocComment.Range.Top.Offset);
            }
        }

        /// <summary>
        /// Asks each language-element decorator of the document's adornment host to rebuild its
        /// adornments; other decorator kinds are skipped, and a null document or host does nothing.
        /// </summary>
        private void UpdateDecoratorsForDocument(TextDocument document)
        {
            if (document == null)
                return;
            DocumentAdornmentsHost host = document.GetAdornmentsHost();
            if (host == null)
                return;
            foreach (AdornmentDecorator decorator in host.Decorators)
            {
                LanguageElementAdornmentDecorator leDecorator = decorator as LanguageElementAdornmentDecorator;
                if (leDecorator != null)
                    leDecorator.UpdateAdornments();
            }
        }

        /// <summary>
        /// Returns the active element if it is a doc comment, else its nearest doc comment
        /// ancestor, else null.
        /// </summary>
        private XmlDocComment GetActiveXMLDocComment()
        {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (activeElement == null)
                return null;

            if (activeElement is XmlDocComment)
                return (XmlDocComment)activeElement;

            return activeElement.GetParent(LanguageElementType.XmlDocComment) as XmlDocComment;
        }

        /// <summary>
        /// Only lines are compared, so a caret anywhere on the first or last line counts as inside.
        /// </summary>
        private bool ContainsCaret(SourceRange commentRange, SourcePoint caret)
        {
            return !(caret.Line < commentRange.Start.Line || caret.Line > commentRange.End.Line);
        }

        /// <summary>
        /// A comment is painted only when it has nodes, a text view is active, the caret is known
        /// and outside it and its neighbours, and it is not fully selected.
        /// </summary>
        private bool CanPaintComment(XmlDocComment comment)
        {
            if (comment == null || comment.NodeCount == 0)
                return false;

            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return false;

            LanguageElement target = comment.TargetNode;
            // Only comments on members or types are painted; implicit variables are excluded even
            // though they pass the member check.
            if (target == null || (!(target is IMemberElement) && !(target is ITypeElement)) || (target is IImplicitVariable))
                return false;

            SourceRange range = comment.Range;
            SourcePoint caret = textView.Caret.SourcePoint;
            // With no known caret position the comment is left unpainted.
            if (caret.IsEmpty)
                return false;

            // dot not offset if caret is within a comment.
            if (ContainsCaret(range, caret))
                return false;

            // dot not offset if caret is within adjacent comment
            XmlDocComment siblingComment = comment.PreviousSibling as XmlDocComment;
            if (siblingComment != null)
            {
                if (ContainsCaret(siblingComment.Range, caret))
                    return false;
            }

            // do not offset if caret is within adjacent comment
            siblingComment = comment.NextSibling as XmlDocComment;
            if (siblingComment != null)
            {
                if (ContainsCaret(siblingComment.Range, caret))
                    return false;
            }

            // do not paint if whole comment is selected
            if (IsFullySelected(textView.Selection, comment))
                return false;

            return true;
        }

        private bool IsFullySelected(TextViewSelection selection, XmlDocComment comment)
        {
            if (selection == null || comment == null)
                return false;
            if (!selection.Exists)
                return false;

            SourceRange selRange = selection.Range;
            SourceRange commentRange = comment.Range;

            // A selection covering only part of the comment keeps it painted.
            return selRange.Contains(commentRange.Start) && selRange.Contains(commentRange.End);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Repaints the comment just entered and the one just left; moving within the same comment,
        /// or between elements outside any comment, does nothing.
        /// </summary>
        private void XmlDocCommentPainterPlugIn_LanguageElementActivated(LanguageElementActivatedEventArgs ea)
        {
            XmlDocComment newComment = GetXmlDocComment(ea.Element);
            XmlDocComment oldComment = GetXmlDocComment(ea.OldElement);
            if (newComment == oldComment)
                return;

            if (newComment != null && ea.Element.Document != null)
            {
                IGdiTextView view = ea.Element.Document.ActiveView as IGdiTextView;
                if (view != null)
                    view.Invalidate(newComment);
            }

            if (oldComment != null && ea.OldElement.Document != null)
            {
                IGdiTextView view = ea.OldElement.Document.ActiveView as IGdiTextView;
                // The old element's document may no longer be shown in the active view, so the
                // inactive view is tried as well.
                if (view == null)
                    view = ea.OldElement.Document.InactiveView as IGdiTextView;

                if (view != null)
                    view.Invalidate(oldComment);
            }
        }

        /// <summary>
        /// Reacts only when this plug-in's options page is among those changed, then syncs the
        /// toolbar button with the reloaded flag.
        /// </summary>
        private void XmlDocCommentPainterPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (!ea.OptionsPages.Contains(typeof(OptXmlCommentPainter)))
                return;

            LoadSettings();
            actToggleXMLDocComments.ToolbarItem.ButtonIsPressed = _Setting.Enabled;
            CodeRush.TextViews.Refresh();
        }

        private void actToggleXMLDocComments_BeforeQueryStatus(QueryStatusEventArgs ea)
        {
            // Keeps the toolbar button latched exactly while painting is on.
            ea.Action.Latched = _Setting.Enabled;
        }

        /// <summary>
        /// Flips and saves the flag, refreshes views and adornments, and reloads the options page
        /// so it shows the new value.
        /// </summary>
        private void actToggleXMLDocComments_Execute(ExecuteEventArgs ea)
        {
            _Setting.Enabled = !_Setting.Enabled;
            using (DecoupledStorage storage = OptXmlCommentPainter.Storage)
            {
                _Setting.Save(storage);
            }
            CodeRush.TextViews.Refresh();
            CodeRush.Adornments.RefreshAll();
            CodeRush.Options.Reload(typeof(OptXmlCommentPainter));
        }

        private void EventNexus_CaretMoved(CaretMovedEventArgs ea)
        {
            // Moves caused by typing drop the active comment, so the next line change compares
            // against null.
            if (!_Setting.Enabled || ea.Reason == CaretMovedReason.Insert)
            {
                _ActiveComment = null;
                return;
            }

            CaretPosition newPos = ea.NewPosition;
            CaretPosition oldPos = ea.OldPosition;
            // Same-line moves are ignored because ContainsCaret works by line.
            if (newPos == null || oldPos == null || newPos.Line == oldPos.Line)
                return;

            XmlDocComment oldComment = _ActiveComment;
            _ActiveComment = GetActiveXMLDocComment();
            if (_ActiveComment != oldComment)
            {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                if (document == null)
                    return;

                if (oldComment != null)
                    document.UpdateAdornments(oldComment.Range);
                if (_ActiveComment != null)
                    document.UpdateAdornments(_ActiveComment.Range);
            }
        }

        /// <summary>
        /// Builds the adornment for each comment that CanPaintComment accepts; no adornment is
        /// added when FromComment returns null or no rows.
        /// </summary>
        private void XmlDocCommentPainterPlugIn_DecorateLanguageElement(object sender, DecorateLanguageElementEventArgs args)
        {
            if (!_Setting.Enabled)
                return;

            XmlDocComment comment = args.LanguageElement as XmlDocComment;
            if (comment == null)
                return;
            if (!CanPaintComment(comment))
                return;

            DocCommentRowCollection rows = DocCommentRowCollection.FromComment(comment, _Setting);

            if (rows == null || rows.Count == 0)
                return;

            SourceRange range = comment.Range;
            DocPoint start = new DocPoint(range.Start.Line, 0, range.Start.Offset, 0);
            DocPoint end = new DocPoint(range.End.Line, 0, range.End.Offset, 0);
            XmlCommentDocAdornment adorment = new XmlCommentDocAdornment("XmlDocPainting", start, end, rows);
            args.AddAdornment(adorment);
            return;
        }

        private void XmlDocCommentPainterPlugIn_SelectionChanged(SelectionChangedEventArgs ea)
        {
            if (!_Setting.Enabled)
                return;

            if (ea.Reason == SelectionChangedReason.Insert)
                return;

            // The new range is walked before the old one, so comments in both are updated only
            // once.
            _UpdateRanges = new List<SourceRange>();
            SourceRange range = ea.NewRange;
            CodeRush.Source.IterateNodesInRange(range, new NodeIterationEventHandler(NodesIterator));
            range = ea.OldRange;
            CodeRush.Source.IterateNodesInRange(range, new NodeIterationEventHandler(NodesIterator));
            _UpdateRanges.Clear();
            _UpdateRanges = null;
        }

        /// <summary>
        /// Called for each node in a range; asks the active document to update adornments once for
        /// each distinct doc comment range met.
        /// </summary>
        private void NodesIterator(NodeIterationEventArgs ea)
        {
            XmlDocComment comment = ea.LanguageElement as XmlDocComment;
            if (comment == null)
                return;
            SourceRange range = comment.Range;
            if (_UpdateRanges != null && _UpdateRanges.Contains(range))
                return;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            // The range is recorded before updating so a later node in the same comment, or the
            // old-range pass, skips it.
            _UpdateRanges.Add(range);
            document.UpdateAdornments(range);
        }
        #endregion
    }
}
