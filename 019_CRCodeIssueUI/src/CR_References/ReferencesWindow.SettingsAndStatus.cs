/*
 * Handles custom painting, settings persistence, background-parse notifications, sorting and
 * status messages for the references tool window. Tree-list draw events look up each node's
 * NodeInfo, build and cache a summary for non-reference nodes, and record the selected cell's
 * bounds in _SelectionRect, which the top-layer pass needs before it outlines the selected
 * reference. LoadSettings and SaveSettings mirror each other over one options page, and
 * _LoadingSettings stops saving and re-sorting while buttons are set from storage. Parser and
 * solution events arrive through wrappers that marshal onto the UI thread, then drive the status
 * label through StatusMsg or CautionMsg.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Threading;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CR_References
{
    public partial class ReferencesWindow : ToolWindowPlugIn
    {
        /// <summary>
        /// Paints one tree cell by hand and sets Handled, so default drawing only happens on the
        /// early returns (no node, no NodeInfo, or an unknown node type).
        /// </summary>
        void tlReferences_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Let's set pointers to the objects we'll want to refer to...
            TreeListNode node = e.Node;
            if (node == null)
                return;

            NodeInfo nodeInfo = GetNodeInfo(node);
            if (nodeInfo == null)
                return;

            if (nodeInfo.IsReference)
                PaintReference(e, nodeInfo);
            else
            {
                // The summary is built only while NodeInfo.Summary is null; SetSummary stores it,
                // so later repaints of the same node reuse the text instead of recounting
                // children.
                if (nodeInfo.Summary == null)
                {
                    string summary = string.Empty;

                    NodeType nodeType = nodeInfo.NodeType;
                    NodeType childNodeType = GetChildNodeType(node);
                    // A node with no child collection counts as zero children, which yields plural
                    // text such as " in 0 files".
                    int childNodeCount = node.Nodes != null ? node.Nodes.Count : 0;
                    string nodeCountText = string.Empty;

                    int refCount = nodeInfo.GetTotalRefCount(node); // totals include hidden references

                    // Reference children get no location suffix, so a member that directly holds
                    // references shows only its ref count.
                    if (childNodeType != NodeType.Reference)
                    {
                        if (childNodeType == NodeType.File)
                        {
                            if (childNodeCount == 1)
                                nodeCountText = " in 1 file";
                            else
                                nodeCountText = string.Format(" in {0} files", childNodeCount);
                        }
                        else if (childNodeType == NodeType.Type)
                        {
                            if (childNodeCount == 1)
                                nodeCountText = " in 1 type";
                            else
                                nodeCountText = string.Format(" in {0} types", childNodeCount);
                        }
                        else if (nodeType == NodeType.Type)
                        {
                            if (childNodeCount == 1)
                                nodeCountText = " in 1 member";
                            else
                                nodeCountText = string.Format(" in {0} members", childNodeCount);
                        }
                    }

                    string refString;
                    if (refCount == 1)
                        refString = "1 ref";
                    else
                        refString = string.Format("{0} refs", refCount);

                    // Example: 5 references spread over 2 child file nodes gives "(5 refs in 2
                    // files)"; a single reference with reference children gives "(1 ref)".
                    summary = string.Format("({0}{1})", refString, nodeCountText);
                    nodeInfo.SetSummary(summary);
                }

                switch (nodeInfo.NodeType)
                {
                    case NodeType.Member:
                        PaintMember(e, nodeInfo);
                        break;
                    case NodeType.Type:
                        PaintType(e, nodeInfo);
                        break;
                    case NodeType.Namespace:
                        PaintNamespaceNode(e, nodeInfo);
                        break;
                    case NodeType.File:
                        PaintSourceFile(e, nodeInfo);
                        break;
                    case NodeType.Project:
                        PaintProjectNode(e, nodeInfo);
                        break;
                    // Unrecognised node types leave Handled false so the tree list paints them
                    // itself, and they never update _SelectionRect.
                    default:
                        return;
                }
            }

            // The rectangle is widened left by INT_IconSide to take in the node icon;
            // CustomDrawTopLayer returns early while it is still empty.
            if (node.Selected)
                _SelectionRect = new Rectangle(e.Bounds.X - INT_IconSide, e.Bounds.Y - 1, e.Bounds.Width + INT_IconSide - 1, e.Bounds.Height + 1);

            e.Handled = true;
        }

        /// <summary>
        /// Reference nodes keep default image drawing; for other nodes Handled takes the helper's
        /// result, so a false return lets the tree list draw the image normally.
        /// </summary>
        void tlReferences_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            NodeInfo nodeInfo = GetNodeInfo(e.Node);
            if (nodeInfo == null)
                return;

            if (nodeInfo.IsReference)
                return;

            e.Handled = DrawTransparentSourceModelIcon(e.Graphics, e.StateImageIndex, e.Bounds);
        }

        /// <summary>
        /// The indicator column's background is always drawn here, while the indicator mark is
        /// drawn only on selected rows and is told whether the list has focus.
        /// </summary>
        void tlReferences_CustomDrawNodeIndicator(object sender, CustomDrawNodeIndicatorEventArgs e)
        {
            DrawNodeIndicatorBackground(e);
            if (e.Node.Selected)
                DrawNodeIndicator(e, tlReferences.Focused);
            e.Handled = true;
        }

        /// <summary>
        /// Draws the selection outline over the selected reference's text after the rest of the
        /// tree is painted; it needs exactly one selected node and a non-empty _SelectionRect.
        /// </summary>
        void tlReferences_CustomDrawTopLayer(object sender, CustomDrawEmptyAreaEventArgs e)
        {
            if (_SelectionRect == Rectangle.Empty)
                return;
            if (tlReferences.Selection == null || tlReferences.Selection.Count != 1)
                return;

            TreeListNode node = tlReferences.Selection[0];
            if (node == null)
                return;

            // The selected node is mapped to its reference node, and the outline is drawn around
            // that node's first cell.
            TreeListNode refNode = GetReferenceNode(node);
            if (refNode == null)
                return;

            Rectangle selectionRect = GetCellRect(refNode, 0);
            if (selectionRect == Rectangle.Empty)
                return;

            Graphics g = e.Graphics;

            int refWidth = GetReferenceWidth(g, GetNodeInfo(refNode));
            int iconSide = INT_IconSide;
            // The outline covers the measured reference text plus the icon and two extra pixels,
            // not the whole cell width.
            int selectionWidth = refWidth + iconSide + 2;
            selectionRect.Width = selectionWidth;

            bool rightEdge = true;
            Rectangle tlEmptyArea = tlReferences.ViewInfo.EmptyArea;
            int indicatorWidth = tlReferences.ViewInfo.ViewRects.IndicatorWidth;
            int minLeftLimit = tlEmptyArea.Left + indicatorWidth;
            // If the outline runs past the visible area it is cut at the right border and
            // rightEdge is false; it is also false when the whole outline lies left of the first
            // visible column.
            if (selectionRect.Right > tlEmptyArea.Right)
            {
                rightEdge = false;
                selectionRect.Width = tlEmptyArea.Right - selectionRect.Left;
            }
            else
            {
                if (selectionRect.Right < minLeftLimit)
                    rightEdge = false;
                else
                    rightEdge = true;
            }

            bool leftEdge = true;
            // Past the left limit the rectangle is moved to minLeftLimit and shortened so its
            // right side stays put; for example Left 10, Right 200 and a limit of 30 give Left 30
            // and Width 170.
            if (selectionRect.Left < minLeftLimit)
            {
                leftEdge = false;
                selectionRect = new Rectangle(minLeftLimit, selectionRect.Y, selectionRect.Right - minLeftLimit, selectionRect.Height);
            }
            else
            {
                if (selectionRect.Left > tlEmptyArea.Width)
                    leftEdge = false;
                else
                    leftEdge = true;
            }

            // Focus adds 32 to every value passed below, so the three passes use 223, 96 and 42
            // unfocused and 255, 128 and 74 focused.
            int addToColorIndex = 0;
            if (tlReferences.Focused)
                addToColorIndex = 32;

            DrawSelectionLines(g, selectionRect, 223 + addToColorIndex, 0, leftEdge, rightEdge);
            DrawSelectionLines(g, selectionRect, 96 + addToColorIndex, 1, leftEdge, rightEdge);
            DrawSelectionLines(g, selectionRect, 42 + addToColorIndex, 2, leftEdge, rightEdge);
        }

        #region Slow Search Methods...

        /// <summary>
        /// _SlowElements maps an element location to its recorded search time; -1 means no time is
        /// stored, which PressKeyMessageWithSearchTime treats like any value of zero or less.
        /// </summary>
        double GetSearchTime(string elementLocation)
        {
            if (_SlowElements.Contains(elementLocation))
                return (double)_SlowElements[elementLocation];

            return -1;
        }

        void StopTrackingSearchTime(string elementLocation)
        {
            if (_SlowElements.Contains(elementLocation))
                _SlowElements.Remove(elementLocation);
        }

        void TrackSearchTime(string elementLocation, double totalSearchTime)
        {
            // Removing first lets the same location be tracked again with a new time, since Add
            // never meets an existing key.
            StopTrackingSearchTime(elementLocation); // clear it, in case it is there already
            _SlowElements.Add(elementLocation, totalSearchTime);
        }

        #endregion

        DecoupledStorage GetStorage()
        {
            return CodeRush.Options.GetStorage(STR_ToolWindowsCategory, STR_ReferencesOptionsPage);
        }

        /// <summary>
        /// _LoadingSettings stays true while buttons are set from storage so that SaveSettings and
        /// the sort handler return early; the finally block clears it and applies colours and tree
        /// options even if a read throws.
        /// </summary>
        public void LoadSettings()
        {
            _LoadingSettings = true;
            try
            {
                using (DecoupledStorage storage = GetStorage())
                {
                    _IgnorePrimitiveTypesInLiveSyncMode = storage.ReadBoolean(STR_Behavior, STR_IgnorePrimitives, true);
                    _LastSplitterPercentage = storage.ReadDouble(STR_LayoutKey, STR_SplitterPos, 0.25);
                    // A stored size of 0 and an empty font name are what SaveSettings writes when
                    // the font matches the IDE's editor font.
                    FontSize = (float)storage.ReadDouble(STR_FontKey, STR_Size, 0);
                    FontFamilyName = storage.ReadString(STR_FontKey, STR_Name, "");
                    FontScale = (float)storage.ReadDouble(STR_FontKey, STR_Scale, 1);
                    CategoryFontFamilyName = storage.ReadString(STR_FontKey, STR_CategoryName, "Arial");
                    btnShowProjectNodes.Down = storage.ReadBoolean(STR_ShowKey, STR_Projects, false);
                    btnShowFiles.Down = storage.ReadBoolean(STR_ShowKey, STR_Files, false);
                    btnShowNamespaces.Down = storage.ReadBoolean(STR_ShowKey, STR_Namespaces, true);
                    btnShowClasses.Down = storage.ReadBoolean(STR_ShowKey, STR_Classes, true);
                    btnShowMembers.Down = storage.ReadBoolean(STR_ShowKey, STR_Members, true);
                    btnLandscape.Down = storage.ReadBoolean(STR_OrientationKey, STR_Landscape, true);
                    btnPortrait.Down = storage.ReadBoolean(STR_OrientationKey, STR_Portrait, false);
                    btnReferencesOnly.Down = storage.ReadBoolean(STR_OrientationKey, STR_ReferencesOnly, false);
                    btnSortAlphabetically.Down = storage.ReadBoolean(STR_SortKey, STR_Alphabetical, true);
                    btnSortByReference.Down = storage.ReadBoolean(STR_SortKey, STR_ByRefCount, false);
                    _HighlightColor = storage.ReadColor(STR_ColorsKey, STR_Highlight, Color.FromArgb(254, 255, 169));
                    _MemberColor = storage.ReadColor(STR_ColorsKey, STR_Member, Color.FromArgb(57, 119, 213));
                    _TypeColor = storage.ReadColor(STR_ColorsKey, STR_Type, Color.FromArgb(95, 145, 221));
                    _StatusColor = storage.ReadColor(STR_ColorsKey, STR_Status, Color.FromArgb(95, 145, 221));
                    _CautionColor = storage.ReadColor(STR_ColorsKey, STR_Caution, Color.FromArgb(222, 96, 96));
                    _SourceFileColor = storage.ReadColor(STR_ColorsKey, STR_File, Color.FromArgb(159, 189, 235));
                    _NamespaceNodeColor = storage.ReadColor(STR_ColorsKey, STR_Namespace, Color.FromArgb(127, 167, 228));
                    _SummaryColor = storage.ReadColor(STR_ColorsKey, STR_Summary, Color.FromArgb(159, 189, 235));
                    _ExpandCollapseButtonLineColor = storage.ReadColor(STR_ColorsKey, STR_ExpandCollapseButton, Color.FromArgb(167, 198, 245));
                    _ExpandCollapsePlusMinusLineColor = storage.ReadColor(STR_ColorsKey, STR_ExpandCollapsePlusMinusLine, Color.FromArgb(104, 152, 224));
                    _ProjectNodeColor = storage.ReadColor(STR_ColorsKey, STR_Project, Color.FromArgb(168, 195, 236));
                    _IndicatorColor = storage.ReadColor(STR_ColorsKey, STR_Indicator, Color.FromArgb(131, 131, 253));
                    _SeparatorLineColor = storage.ReadColor(STR_ColorsKey, STR_SeparatorLine, Color.FromArgb(221, 232, 249));
                    LineColor = storage.ReadColor(STR_ColorsKey, STR_Line, Color.FromArgb(205, 221, 245));
                    _RowHighlightColor = storage.ReadColor(STR_ColorsKey, STR_RowHighlight, Color.FromArgb(161, 161, 255));
                    LiveSyncActive = storage.ReadBoolean(STR_LiveSyncKey, STR_Active, false);
                    codeView1.UseEditorFont = false;
                    codeView1.Font = this.EditorFont;
                    // Fallbacks for a stored state with no orientation or no sort button pressed:
                    // landscape and alphabetical sorting are turned on.
                    if (!btnReferencesOnly.Down && !btnPortrait.Down && !btnLandscape.Down)
                    {
                        btnLandscape.Down = true;
                    }

                    if (!btnSortAlphabetically.Down && !btnSortByReference.Down)
                    {
                        btnSortAlphabetically.Down = true;
                    }
                    btnVisualize.Down = storage.ReadBoolean(STR_Processing, STR_VisualizeReferenceSearch, true);
                    btnShowLines.Down = storage.ReadBoolean(STR_Behavior, STR_ShowLines, true);
                    btnDistinguishTypesAndConstructors.Down = storage.ReadBoolean(STR_Behavior, STR_DistinguishTypesAndConstructors, false);
                }
            }
            finally
            {
                ColorsChanged();
                SetTreeListOptions();
                _LoadingSettings = false;
            }
        }

        /// <summary>
        /// Does nothing while LoadSettings is running, so buttons being set from storage cannot
        /// write half-loaded values back.
        /// </summary>
        public void SaveSettings()
        {
            if (_LoadingSettings)
                return;

            using (DecoupledStorage storage = GetStorage())
            {
                storage.WriteDouble(STR_LayoutKey, STR_SplitterPos, _LastSplitterPercentage);
                storage.WriteDouble(STR_FontKey, STR_Scale, FontScale);

                //only write "size" to OptionsManager if set by user...
                if (this.FontSize == CodeRush.VSSettings.FontSize)
                    storage.WriteDouble(STR_FontKey, STR_Size, 0);
                else
                    storage.WriteDouble(STR_FontKey, STR_Size, this.FontSize);

                //only store font name if it was explicitly set by user...
                if (this.FontFamilyName == CodeRush.VSSettings.FontName)
                    storage.WriteString(STR_FontKey, STR_Name, "");
                else
                    storage.WriteString(STR_FontKey, STR_Name, this.FontFamilyName);

                storage.WriteString(STR_FontKey, STR_CategoryName, CategoryFontFamilyName);
                storage.WriteBoolean(STR_ShowKey, STR_Projects, btnShowProjectNodes.Down);
                storage.WriteBoolean(STR_ShowKey, STR_Namespaces, btnShowNamespaces.Down);
                storage.WriteBoolean(STR_ShowKey, STR_Files, btnShowFiles.Down);
                storage.WriteBoolean(STR_ShowKey, STR_Classes, btnShowClasses.Down);
                storage.WriteBoolean(STR_ShowKey, STR_Members, btnShowMembers.Down);
                storage.WriteBoolean(STR_OrientationKey, STR_Landscape, btnLandscape.Down);
                storage.WriteBoolean(STR_OrientationKey, STR_Portrait, btnPortrait.Down);
                storage.WriteBoolean(STR_OrientationKey, STR_ReferencesOnly, btnReferencesOnly.Down);
                storage.WriteBoolean(STR_SortKey, STR_Alphabetical, btnSortAlphabetically.Down);
                storage.WriteBoolean(STR_SortKey, STR_ByRefCount, btnSortByReference.Down);
                storage.WriteColor(STR_ColorsKey, STR_Highlight, _HighlightColor);
                storage.WriteColor(STR_ColorsKey, STR_Member, _MemberColor);
                storage.WriteColor(STR_ColorsKey, STR_Type, _TypeColor);
                storage.WriteColor(STR_ColorsKey, STR_Status, _StatusColor);
                storage.WriteColor(STR_ColorsKey, STR_Caution, _CautionColor);
                storage.WriteColor(STR_ColorsKey, STR_File, _SourceFileColor);
                storage.WriteColor(STR_ColorsKey, STR_Namespace, _NamespaceNodeColor);
                storage.WriteColor(STR_ColorsKey, STR_Summary, _SummaryColor);
                storage.WriteColor(STR_ColorsKey, STR_ExpandCollapseButton, _ExpandCollapseButtonLineColor);
                storage.WriteColor(STR_ColorsKey, STR_ExpandCollapsePlusMinusLine, _ExpandCollapsePlusMinusLineColor);
                storage.WriteColor(STR_ColorsKey, STR_Project, _ProjectNodeColor);
                storage.WriteColor(STR_ColorsKey, STR_Indicator, _IndicatorColor);
                storage.WriteColor(STR_ColorsKey, STR_Line, _LineColor);
                storage.WriteColor(STR_ColorsKey, STR_SeparatorLine, _SeparatorLineColor);
                storage.WriteColor(STR_ColorsKey, STR_RowHighlight, _RowHighlightColor);
                storage.WriteBoolean(STR_LiveSyncKey, STR_Active, LiveSyncActive);
                storage.WriteBoolean(STR_Processing, STR_VisualizeReferenceSearch, btnVisualize.Down);
                storage.WriteBoolean(STR_Behavior, STR_ShowLines, btnShowLines.Down);
                storage.WriteBoolean(STR_Behavior, STR_DistinguishTypesAndConstructors, btnDistinguishTypesAndConstructors.Down);
            }
        }

        #region Background parse event handling...

        /// <summary>
        /// Setting WaitingForSolutionOpen to true shows the no-references status through its
        /// setter; the update timer is stopped before ClearAll so a pending tick cannot refill the
        /// view.
        /// </summary>
        void AfterClosingSolution()
        {
            WaitingForSolutionOpen = true;
            tmrUpdateView.Enabled = false;
            ClearAll(true);
        }

        /// <summary>
        /// Parser events may arrive on a worker thread; when InvokeRequired is true BeginInvoke
        /// queues the handler on the UI thread without waiting for it.
        /// </summary>
        void AsyncBackgroundParseFinished()
        {
            if (InvokeRequired)
                BeginInvoke(new VoidNoArgs(BackgroundParseFinished));
            else
                BackgroundParseFinished();
        }

        void AsyncBackgroundParseStarted()
        {
            if (InvokeRequired)
                BeginInvoke(new VoidNoArgs(BackgroundParseStarted));
            else
                BackgroundParseStarted();
        }

        /// <summary>
        /// A hidden window returns before clearing _WaitingForBackgroundParse, so the flag stays
        /// set until a parse finishes while the window is visible.
        /// </summary>
        void BackgroundParseFinished()
        {
            try
            {
                if (!Visible)
                    return;

                _WaitingForBackgroundParse = false;

                // In live-sync mode the view is refreshed by restarting the update timer;
                // otherwise the window shows the ready message with the key binding.
                if (_LiveSyncActive)
                {
                    ClearReferenceFields();
                    ResetUpdateViewTimer();
                }
                else
                    CommandModeReady();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, because this runs from a queued
                // UI-thread callback.
                Log.SendException(ex);
            }
        }

        void BackgroundParseStarted()
        {
            // Switches the update timer to its long interval while parsing, and shows the
            // in-progress status.
            tmrUpdateView.Interval = INT_TimerUpdateLong;
            _WaitingForBackgroundParse = true;
            StatusMsg = STR_BackgroundParseIsInProgress;
        }

        void events_AfterClosingSolution()
        {
            if (InvokeRequired)
                BeginInvoke(new VoidNoArgs(AfterClosingSolution));
            else
                AfterClosingSolution();
        }

        /// <summary>
        /// Recorded search times are dropped for each newly opened solution, so slow-element
        /// warnings do not carry over between solutions.
        /// </summary>
        void events_SolutionOpened()
        {
            _SlowElements.Clear();
        }

        void ParserInstance_Finished(object sender, EventArgs e)
        {
            AsyncBackgroundParseFinished();
        }

        void ParserInstance_Started(object sender, ProcessingStartedEventArgs e)
        {
            AsyncBackgroundParseStarted();
        }

        #endregion

        #region Solution state...

        public bool WaitingForSolutionOpen
        {
            get { return _WaitingForSolutionOpen; }
            // Assigning the current value does nothing; a real change either shows the
            // no-references status (true) or brings the reference views back (false).
            set
            {
                if (_WaitingForSolutionOpen == value)
                    return;

                _WaitingForSolutionOpen = value;
                if (_WaitingForSolutionOpen)
                    NoReferences();
                else
                    ShowReferenceViews(true);
            }
        }

        #endregion

        #region Handling sort and filter button clicks...
        /// <summary>
        /// Keeps the two sort buttons mutually exclusive; releasing the pressed button returns
        /// without changing _SortOption or re-sorting.
        /// </summary>
        void btnSortOptionChanged(object sender, ItemClickEventArgs e)
        {
            if (sender == btnSortAlphabetically)
            {
                if (btnSortAlphabetically.Down)
                {
                    btnSortByReference.Down = false;
                    _SortOption = SortOption.Alphabetically;
                }
                else
                    return;
            }
            else if (sender == btnSortByReference)
            {
                if (btnSortByReference.Down)
                {
                    btnSortAlphabetically.Down = false;
                    _SortOption = SortOption.ByReferenceCount;
                }
                else
                    return;
            }
            else
                return;

            // During LoadSettings the sort option is recorded but the tree is not re-sorted.
            if (_LoadingSettings)
                return;

            SortResults();
        }
        #endregion

        #region Sorting...

        /// <summary>
        /// Orders references by line, then by offset within the line; the subtraction gives a
        /// negative, zero or positive result as the comparer expects.
        /// </summary>
        int ComparePosition(NodeInfo nodeInfo1, NodeInfo nodeInfo2)
        {
            if (nodeInfo1.Line == nodeInfo2.Line)
                return nodeInfo1.Offset - nodeInfo2.Offset;
            else
                return nodeInfo1.Line - nodeInfo2.Line;
        }

        void SortResults()
        {
            // Switching to None and back to Ascending makes the tree sort again with the current
            // _SortOption, since setting Ascending twice in a row would not trigger a new sort.
            trLsReferences.SortOrder = SortOrder.None;
            trLsReferences.SortOrder = SortOrder.Ascending;
        }

        /// <summary>
        /// Reference nodes always sort before non-reference siblings and are ordered by position;
        /// other nodes are sorted by text or by total reference count.
        /// </summary>
        void tlReferences_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            NodeInfo info1 = GetNodeInfo(e.Node1);
            NodeInfo info2 = GetNodeInfo(e.Node2);
            if (info1.IsReference)
            {
                if (!info2.IsReference)
                {
                    e.Result = -1;
                    return;
                }
                e.Result = ComparePosition(info1, info2);
                return;
            }

            if (info2.IsReference)
            {
                e.Result = 1;
                return;
            }

            if (_SortOption == SortOption.Alphabetically)
            {
                e.Result = string.Compare(info1.Text, info2.Text);
                return;
            }

            // Descending by count: with counts 7 and 3 the result for (3, 7) is 7 - 3 = 4, so the
            // node with 7 references comes first.
            e.Result = info2.GetTotalRefCount(e.Node2) - info1.GetTotalRefCount(e.Node1);
        }

        #endregion

        #region Status and messages...

        void ClearStatus(string msg)
        {
            ClearStatus(msg, true);
        }

        /// <summary>
        /// Sets the status text and then resets the supporting controls, clearing their fields only
        /// when clearFields is true.
        /// </summary>
        void ClearStatus(string msg, bool clearFields)
        {
            StatusMsg = msg;
            ClearSupportControls(clearFields);
        }

        void ClearCaution(string msg)
        {
            CautionMsg = msg;
            ClearSupportControls();
        }

        void CommandModeReady()
        {
            // An empty key string means no shortcut is bound, so the message names the action
            // instead of keys.
            string keys = GetKeysBoundToShowReferences();
            string presToShow;
            if (keys.Length == 0)
                presToShow = string.Format(STR_NoKeyBinding, STR_ShowReferencesAction);
            else
                presToShow = string.Format(STR_PressToShowReferences, keys);
            ClearStatus(STR_CommandModeReady + Environment.NewLine + Environment.NewLine + presToShow);
        }

        string GetKeysBoundToShowReferences()
        {
            return GetValidKeys(STR_ShowReferencesAction);
        }

        /// <summary>
        /// Picks the singular or plural wording from the reference and file counts; for example 1
        /// in 1 file, 4 in 1 file and 4 in 3 files each use a different format, and any other case
        /// (including zero) uses the last one.
        /// </summary>
        string GetStatusBarText(int referencesCount, IElementCollection references, double searchTime, double loadTime)
        {
            if (references == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            int fileCount = GetFileCount(references);
            string lastSearchTime = searchTime.ToString(STR_TimeFormat);
            if (referencesCount == 1 && fileCount == 1)
                sb.AppendFormat(STR_OneReferenceFoundInOneFileInSeconds, lastSearchTime);
            else if (referencesCount > 1 && fileCount == 1)
                sb.AppendFormat(STR_ReferencesFoundInOneFileInSeconds, referencesCount, lastSearchTime);
            else
                sb.AppendFormat(STR_ReferencesFoundInFilesInSeconds, referencesCount, fileCount, lastSearchTime);
            // The load time is always appended after the search-time sentence, using the same time
            // format.
            sb.AppendFormat(STR_LoadedInSeconds, loadTime.ToString(STR_TimeFormat));
            return sb.ToString();
        }

        void NoReferences()
        {
            NoReferences(true);
        }

        void NoReferences(bool clearFields)
        {
            btnSnapshot.Enabled = false;
            // clearFields is passed on here; the fields are cleared only when the caller asks.
            ClearStatus(STR_NoReferences, clearFields);
        }

        /// <summary>
        /// A time of zero or less (such as the -1 from GetSearchTime) shows the message alone;
        /// times below DBL_SlowSearchTime show it as status, and slower ones as a caution, which
        /// also hides the reference views.
        /// </summary>
        void PressKeyMessageWithSearchTime(string msg, double lastSearchTime)
        {
            if (lastSearchTime <= 0)
                ClearStatus(msg);
            else
            {
                string time = lastSearchTime.ToString(STR_TimeFormat);
                string lastSearchTimeMsg = Environment.NewLine + Environment.NewLine + string.Format(STR_LastSearchTimeInSeconds, time);
                string completeMsg = msg + lastSearchTimeMsg;
                if (lastSearchTime < DBL_SlowSearchTime)
                    ClearStatus(completeMsg);
                else
                    ClearCaution(completeMsg);
            }
            ClickToSeeReferences = true;
        }

        void PressKeyToSeeReferencesForNamespace(string namespaceName, double lastSearchTime)
        {
            string actionID = STR_ShowReferencesAction;
            string keys = GetValidKeys(actionID);
            string msg;
            if (keys.Length == 0)
                msg = string.Format(STR_ClickHereToSeeReferencesForTheNamespace, namespaceName);
            else
                msg = string.Format(STR_ClickHereOrPressToSeeReferencesForTheNamespace, keys, namespaceName);
            PressKeyMessageWithSearchTime(msg, lastSearchTime);
            ClickToSeeReferences = true;
        }

        /// <summary>
        /// Same flow as the namespace variant, but builds its text from literal format strings and
        /// relies on PressKeyMessageWithSearchTime to set ClickToSeeReferences.
        /// </summary>
        void PressKeyToSeeReferencesForPrimitives(string primitiveName, double lastSearchTime)
        {
            string keys = GetKeysBoundToShowReferences();
            string msg;
            if (keys.Length == 0)
                msg = string.Format("Click here to see references for this {0} primitive", primitiveName);
            else
                msg = string.Format("Click here or press {0} to see references for this {1} primitive.", keys, primitiveName);
            PressKeyMessageWithSearchTime(msg, lastSearchTime);
        }

        /// <summary>
        /// Always shown as a caution with the last search time, whatever that time is, unlike
        /// PressKeyMessageWithSearchTime, which picks status or caution by duration.
        /// </summary>
        void PressKeyToSeeReferencesForSlowElement(string fullName, double searchTime)
        {
            string keys = GetKeysBoundToShowReferences(); // e.g., "Ctrl+Alt+{number pad 0}"
            string msg;
            if (keys.Length == 0)
                msg = string.Format(STR_ClickHereToSeeReferencesForSlowElement, fullName);
            else
                msg = string.Format(STR_ClickHereOrPressToSeeReferencesForSlowElement, keys, fullName);
            string lastSearchTime = searchTime.ToString(STR_TimeFormat);
            ClearCaution(msg + Environment.NewLine + Environment.NewLine + string.Format(STR_LastSearchTimeInSeconds, lastSearchTime));
            ClickToSeeReferences = true;
        }

        void Searching()
        {
            ClearStatus(STR_Searching);
        }

        void SetStatusBarText(string msg)
        {
            stcStatus.Caption = msg;
        }

        /// <summary>
        /// The reference views are hidden only when the tree has no nodes, so a status message can
        /// appear next to results that are already shown.
        /// </summary>
        string StatusMsg
        {
            set
            {
                if (tlReferences.Nodes.Count == 0)
                    ShowReferenceViews(false);
                lblMainStatus.ForeColor = _StatusColor;
                lblMainStatus.Text = value;
            }
        }

        /// <summary>
        /// Unlike StatusMsg, a caution always hides the reference views, even when results exist.
        /// </summary>
        string CautionMsg
        {
            set
            {
                ShowReferenceViews(false);
                lblMainStatus.ForeColor = _CautionColor;
                lblMainStatus.Text = value;
            }
        }

        #endregion

        #region File handling...

        /// <summary>
        /// Uses only the element's first file; an open document's full name wins over the proxy
        /// file name, and an element with no files gives an empty string.
        /// </summary>
        string GetElementFileName(IElement element)
        {
            if (element == null || element.Files == null || element.Files.Count == 0)
                return string.Empty;

            SourceFile file = element.Files[0] as SourceFile;
            TextDocument doc = (TextDocument)file.Document;
            if (doc != null)
                return doc.FullName;

            SourceFile sourceFile = SourceModelUtils.GetSourceFileProxy(file);
            if (sourceFile != null)
                return sourceFile.Name;

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string for a null or missing path; otherwise reads the whole file, and
        /// the reader is disposed after ReadToEnd.
        /// </summary>
        static string GetFileText(string fileName)
        {
            if (fileName == null)
                return string.Empty;
            if (!System.IO.File.Exists(fileName))
                return string.Empty;
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
                return sr.ReadToEnd();
        }

        /// <summary>
        /// Line readers are cached by file name in _FileListHelpers, so two SourceFile objects with
        /// the same name share one reader.
        /// </summary>
        LineReaderBase GetLineReader(SourceFile file)
        {
            LineReaderBase helper;
            if (_FileListHelpers.ContainsKey(file.Name))
                helper = (LineReaderBase)_FileListHelpers[file.Name];
            else
            {
                helper = CreateLineTextHelper(file);
                _FileListHelpers.Add(file.Name, helper); // Save this file-levelText Helper so we don't have to this work again and again...
            }

            return helper;
        }

        /// <summary>
        /// An open document is used as the text buffer when it has one; otherwise the buffer is
        /// looked up by file name.
        /// </summary>
        ITextBuffer GetTextBuffer(SourceFile file)
        {
            if (file == null)
                return null;
            if (file.Document != null)
                return file.Document as ITextBuffer;

            return CodeRush.TextBuffers[file.Name];
        }

        void OpenFileForFocusedNode()
        {
            // The focused node is first mapped to its reference node, so the file opened is that
            // reference's file.
            TreeListNode node = GetReferenceNode(tlReferences.FocusedNode);
            OpenFileForNode(node);
        }
        #endregion
    }
}
