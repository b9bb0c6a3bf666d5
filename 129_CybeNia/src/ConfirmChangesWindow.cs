/*
 * Implements the Confirm Changes tool window, which shows pending replacements in a tree and lets
 * the user commit them, cancel them or disable confirmation for the current feature. The user can
 * act through the links or through the Enter and Escape keys; each action raises the matching
 * event and then closes the window by clearing the tree and hiding the frame. InitializePlugIn
 * stores the plug-in in a static instance, and Activate uses that instance to show the window and
 * hand the ReplacementsInfo to the tree. When the window is shown, it positions a floating frame
 * near the bottom-right of the active text view, fills the provider caption and starts the tree.
 * When it is hidden, it stops the tree and raises Canceled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

using DevExpress.ZenmeRix.Controls.Utils;

using DevExpress.CodeRush.Core;

using EnvDTE;

using DevExpress.ZenmeRix.Controls.XtraTreeList;

using DevExpress.ZenmeRix.PlugInCore;

using DevExpress.CodeRush.UserControls;

using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core.Replacement;

namespace CybeNia
{
    [Title("Confirm Changes")]
    [SubMenu("")]
    [AddMenuButton(false)]
    [RestoreOnStartUp(false)]
    [Guid("FA737458-7EC3-4C26-8604-22CCAFF7C89F")]
    public partial class ConfirmChangesWindow : ToolWindowPlugIn, IConfirmChangesWindow
    {
        #region constants
        /// <summary>
        /// The first two keys name the options page read by GetLayoutStorage.
        /// </summary>
        const string STR_ToolWindowsCategory = "Tool Windows";
        const string STR_WindowLayoutOptions = "Replacement Window Layout";
        const string STR_BoundsKey = "Bounds";
        const string STR_LayoutKey = "Layout";
        const string STR_FontKey = "Font";
        const string STR_ShowMembers = "ShowMembers";
        const string STR_ShowClasses = "ShowClasses";
        const string STR_ShowFiles = "ShowFiles";
        const string STR_ShowNamespaces = "ShowNamespaces";
        const string STR_ShowProjects = "ShowProjects";
        const string STR_ShowIssueTypes = "ShowIssueTypes";
        const string STR_Scale = "Scale";
        const string STR_SplitterPos = "SplitterPos";
        const string STR_Sorting = "Sorting";
        const string STR_CodeOrientation = "CodeOrientation";
        const string STR_Width = "Width";
        const string STR_Height = "Height";
        const string STR_SizeValid = "SizeValid";
        /// <summary>
        /// The designer uses this as the minimum width of the control; the minimum height stays 0.
        /// </summary>
        const int INT_DefaultWidth = 300;
        const int INT_DefaultHeight = 200;
        #endregion

        /// <summary>
        /// Set by InitializePlugIn and cleared by FinalizePlugIn; while it is null, Activate and
        /// Instance return null.
        /// </summary>
        static ConfirmChangesWindow _Instance;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            _Instance = this;
            // Keeps label and link colours in step with the hint appearance; FinalizePlugIn undoes
            // this subscription.
            CodeRush.Hints.Appearance.SubscribeToChanges(this, ehHintsAppearanceChanged);
        }
        public override void FinalizePlugIn()
        {
            // The tree is emptied before the instance is dropped, so a later Activate never finds
            // stale replacements.
            if (replacementsTree != null)
                replacementsTree.Clear();
            _Instance = null;
            base.FinalizePlugIn();
            // The unsubscribe is guarded because the Hints service may already be gone when the
            // plug-in is finalized.
            if (CodeRush.Hints != null)
                CodeRush.Hints.Appearance.UnsubscribeFromChanges(ehHintsAppearanceChanged);
        }

        void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea)
        {
            // Ignores notifications that are not meant for this window.
            if (!ea.MustHandleBy(this))
                return;
            // Foreground goes to the bold provider name, Description to the plain caption labels,
            // and Link to all three links.
            lblProviderName.ForeColor = ea.Appearance.Messages.Foreground;
            Color foreColor = ea.Appearance.Messages.Description;
            pressEnter.ForeColor = foreColor;
            label3.ForeColor = foreColor;
            label4.ForeColor = foreColor;
            lblFor.ForeColor = foreColor;
            lbFileExtension.ForeColor = foreColor;
            Color link = ea.Appearance.Messages.Link;
            this.doubleLineLink1.LinkColor = link;
            this.doubleLineLink2.LinkColor = link;
            lnkDisableForProvider.LinkColor = link;
        }
        /// <summary>
        /// True only for nodes tagged with an INodeInfo of type CodeIssue; untagged nodes and null
        /// give false.
        /// </summary>
        bool IsReferenceNode(TreeListNode node)
        {
            if (node == null)
                return false;
            INodeInfo info = node.Tag as INodeInfo;
            return info != null && info.NodeType == NodeType.CodeIssue;
        }
        int ComparePosition(INodeInfo info1, INodeInfo info2)
        {
            if (info1.Range.Start.Line == info2.Range.Start.Line)
                return info1.Range.Start.Offset - info2.Range.Start.Offset;
            return info1.Range.Start.Line - info2.Range.Start.Line;
        }
        void NavigateToRange(string filePath, SourceRange range)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            try
            {
                // Activation may open a different document or none at all, so the active document
                // is checked against filePath before the caret is moved.
                CodeRush.File.Activate(filePath);
                DevExpress.CodeRush.Core.TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
                if (activeDocument == null)
                    return;
                if (activeDocument.FullName != filePath)
                    return;
                TextView textView = activeDocument.ActiveView;
                if (textView == null)
                    return;
                // An empty range leaves the caret where activation put it.
                if (!(range.IsEmpty))
                    textView.Caret.MoveTo(range.Start);
            }
            catch (Exception e)
            {
                // Navigation failures are logged and not rethrown, so a bad node cannot break the
                // window.
                Log.SendException(e);
            }
        }
        void NavigateToNodeElement(TreeListNode node)
        {
            try
            {
                if (node == null)
                    return;
                INodeInfo info = node.Tag as INodeInfo;
                if (info == null || info.File == null)
                    return;
                NavigateToRange(info.File.FilePath, info.Range);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
        /// <summary>
        /// Yields the same nodes that IsReferenceNode accepts, filtered by
        /// TreeListNodeUtils.GetNodes.
        /// </summary>
        IEnumerable<TreeListNode> EnumReferenceNodes(TreeList list)
        {
            return TreeListNodeUtils.GetNodes(list, delegate(TreeListNode node){
                if (node == null)
                    return false;
                INodeInfo info = node.Tag as INodeInfo;
                if (info == null || info.NodeType != NodeType.CodeIssue)
                    return false;
                return true;
            });
         }
        void ClearUIIfNeeded()
        {
                Clear(true);
        }
        void Clear(bool repaint)
        {
            replacementsTree.Clear(repaint);
        }
        DecoupledStorage GetLayoutStorage()
        {
            // Reads the option storage for the Tool Windows category and the Replacement Window
            // Layout page.
            return CodeRush.Options.GetStorage(STR_ToolWindowsCategory, STR_WindowLayoutOptions);
        }

        void LoadSettings()
        {
        }
        void SaveSettings()
        {
        }

        void SetUpControlsPositions()
        {
            // The extension label is placed right after the provider name, whose width changes
            // with the quoted text.
            lbFileExtension.Left = lblProviderName.Right;
        }

        void SetUpLanguage()
        {
            // The language of the active source element is preferred, and the editor's active
            // language is the fallback.
            LanguageElement activeElement = CodeRush.Source.Active;
            string language = null;
            if (activeElement != null)
                language = CodeRush.Language.GetLanguageID(activeElement);
            if(String.IsNullOrEmpty(language))
                language = CodeRush.Language.Active;
            // If neither source gives a language, the extension label is hidden instead of keeping
            // the designer text.
            if (String.IsNullOrEmpty(language))
            {
                 lbFileExtension.Visible = false;
                return;
            }

            lbFileExtension.Text = string.Format("in {0} language.", language);
        }

        void SetUpControls(string providerName)
        {
            // An empty or null provider name hides the Disable link together with its three
            // caption labels.
            bool visible = !String.IsNullOrEmpty(providerName);
            if (visible)
            {
                lnkDisableForProvider.Visible = visible;
                lblProviderName.Visible = visible;
                lblFor.Visible = visible;
                lbFileExtension.Visible = visible;
                lblProviderName.Text = "\"" + providerName + "\"";
                // Language and positions are set after the name text, because the position depends
                // on the new label width.
                SetUpLanguage();
                SetUpControlsPositions();
            }
            else
            {
                lnkDisableForProvider.Visible = visible;
                lblProviderName.Visible = visible;
                lblFor.Visible = visible;
                lbFileExtension.Visible = visible;
            }
        }
        public static ConfirmChangesWindow Instance
        {
            get { return _Instance; }
        }
        void Close()
        {
            // Clears without repainting, since the window is being hidden anyway.
            Clear(false);
            HideWindow();
        }
        void OnCancel()
        {
            if (Canceled != null)
                Canceled(this, EventArgs.Empty);
        }
        void Cancel()
        {
            // The Canceled handlers run first; the finally block closes the window even if a
            // handler throws.
            try
            {
                OnCancel();
            }
            finally
            {
                Close();
            }
        }

        void Commit()
        {
            // Committed is raised before closing, so handlers can still read the tree; the window
            // closes even if a handler throws.
            try
            {
                if (Committed != null)
                    Committed(this, EventArgs.Empty);
            }
            finally
            {
                Close();
            }
        }
        void Disable()
        {
            // Works like Commit but raises Disabled, which is wired to the Disable link.
            try
            {
                if (Disabled != null)
                    Disabled(this, EventArgs.Empty);
            }
            finally
            {
                Close();
            }
        }
        /// <summary>
        /// Clears settings panel.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }
        SourceRangeCollection GetPreviewRanges(TreeListNode node, string filePath)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            // A node whose StateImageIndex is 0 is skipped together with its whole subtree, and so
            // is a null node or an empty path.
            if (node == null || String.IsNullOrEmpty(filePath) || node.StateImageIndex == 0)
                return ranges; 
            INodeInfo info = node.Tag as INodeInfo;
            // Nodes from other files add nothing, which limits the collected ranges to the one
            // file being previewed.
            if (info == null || info.File == null || info.File.Name != filePath)
                return ranges;
            // A NodeInfo node is a leaf that adds its own range; any other INodeInfo adds the
            // ranges of its children, found recursively.
            NodeInfo nodeInfo = info as NodeInfo;
            if (nodeInfo == null)
            {
                foreach (TreeListNode child in node.Nodes)
                    ranges.AddRange(GetPreviewRanges(child, filePath));
            }
            else
                ranges.Add(nodeInfo.Range);
            return ranges;
        }
        SourceRangeCollection GetPreviewRangesForNode(TreeListNode node, out string filePath)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            filePath = null;
            // A NodeInfo tag yields its FileRange range directly and ignores the StateImageIndex
            // check that GetPreviewRanges applies.
            NodeInfo nodeInfo = node.Tag as NodeInfo;
            if (nodeInfo != null)
            {
                filePath = nodeInfo.File.Name;
                ranges.Add(nodeInfo.FileRange.Range);
                return ranges;
            }
            INodeInfo info = node.Tag as INodeInfo;
            if (info == null)
                return ranges;
            // Member, Files and IssueTypes groups give no preview: the ranges come back empty and
            // filePath stays null.
            if (info.NodeType == NodeType.Member || info.NodeType == NodeType.Files || info.NodeType == NodeType.IssueTypes)
                return ranges;
            filePath = info.File.Name;
            // Children are gathered by GetPreviewRanges, which drops any child from another file.
            foreach (TreeListNode child in node.Nodes)
                ranges.AddRange(GetPreviewRanges(child, filePath));
            return ranges;
        }
        #region events
        public event EventHandler Committed;
        public event EventHandler Canceled;
        public event EventHandler<ChangeDialogModeEventArgs> ChangeDialogMode;
        public event EventHandler Disabled;
        #endregion events
        void btnApply_Click(object sender, EventArgs e)
        {
            Commit();
        }
        void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }
        /// <summary>
        /// Return commits and Keys.Escape cancels; either key is marked handled so it does not
        /// reach the editor.
        /// </summary>
        void trlChanges_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                Commit();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                Cancel();
            }
        }
        /// <summary>
        /// Unlike trlChanges_KeyDown, this handler ignores Escape and leaves e.Handled unset.
        /// </summary>
        void btnApply_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                Commit();
        }



        public void AdjustToRightBottom(Point rightBottom, Rectangle rectToAdjust)
        {
            // The new location puts the rectangle's bottom-right corner at rightBottom; for
            // example, a 200 by 100 rectangle and the point (800, 600) give the location (600,
            // 500).
            int x = rightBottom.X - rectToAdjust.Width;
            int y = rightBottom.Y - rectToAdjust.Height;
            rectToAdjust.Location = new Point(x, y);
        }
        void ehWindowShow(object sender, EventArgs e)
        {
            LoadSettings();
            // Only floating, visible, normal-state frames are moved; docked frames keep the
            // position their host gives them.
            if (IsPositioningNeeded)
                CorrectSizeAndPosition();
            // The provider caption follows whichever feature is currently awaiting confirmation.
            SetUpControls(CodeRush.ConfirmChanges.CurrentFeature);
            replacementsTree.Start();
        }

        void CorrectSizeAndPosition()
        {
            TextView view = CodeRush.TextViews.Active;
            Window window = base.Window.LinkedWindowFrame;
            if(view == null || window == null)
                return;
            // rightBottom.X is where the text of the visible lines ends, and the space to its
            // right becomes the starting width.
            Point rightBottom = view.GetBottomRightPoint(new SourceRange(view.TopLine, 1, view.BottomLine, 1));
            int width = view.Width - rightBottom.X;
            int height = view.Height * 3 / 5;
            Size preffsef = GetPrefferedSize();
            // Example: a view 1600 wide and 1000 tall with text ending at 200 gives a width of
            // 1400 and a height of 600. Since 1400 / 600 is 2 in integer division, the width
            // becomes 900. If the width were below the preferred width, a quarter of the view
            // width would be used instead.
            if (width < preffsef.Width)
                width = view.Width / 4;
            else if (width / height >= 2)
                width = height * 3 / 2;
            // Neither side is allowed below the preferred size, whatever the branches above chose.
            height = preffsef.Height < height ? height : preffsef.Height;
            width = preffsef.Width < width ? width : preffsef.Width; 
            Rectangle screenBounds = view.ScreenBounds;
            // The frame is anchored to the bottom-right corner of the view on screen.
            int left = screenBounds.Right - width;
            int top = screenBounds.Bottom - height;
            // If the frame would cover the shortcuts hint, it is lifted so its bottom meets the
            // hint's top.
            if (IntersectsWithShortcutsHint(new Rectangle(left, top, width, height)))
                top = CodeRush.Hints.ShortcutsHintBounds.Top - height;
            window.Height = height;
            window.Width = width;
            window.Left = left;
            window.Top = top;
        }

        Size GetPrefferedSize()
        {
            Size result = GetPreferredSize(Size.Empty);
            // The height is forced to three quarters of the preferred width, so a preferred width
            // of 400 gives a height of 300.
            result.Height = result.Width * 3 / 4;
            return result;
        }
        bool IntersectsWithShortcutsHint(Rectangle bounds)
        {
            Rectangle hintBounds = CodeRush.Hints.ShortcutsHintBounds;
            // An empty hint rectangle means no shortcuts hint is shown, so there is nothing to
            // avoid.
            if (hintBounds.IsEmpty)
                return false;
            return hintBounds.IntersectsWith(bounds);
        }
        public void ValidateBounds()
        {
            Window window = base.Window.LinkedWindowFrame;
            Rectangle bounds = new Rectangle(window.Left, window.Top, window.Width, window.Height);
            if (!IntersectsWithShortcutsHint(bounds))
                return;
            Rectangle hintsBounds = CodeRush.Hints.ShortcutsHintBounds;
            // Only Top changes, so the frame keeps its size; a hint whose top is at 900 moves a
            // 300-high frame to 600.
            window.Top = hintsBounds.Top - bounds.Height;
        }
        void ehWindowHide(object sender, EventArgs e)
        {
            // Hiding by any route stops the tree, saves settings and raises Canceled.
            replacementsTree.Stop();
            SaveSettings();
            OnCancel();
        }
        void ehChangeWindowTipe(object sender, EventArgs e)
        {
            if (ChangeDialogMode != null)
                ChangeDialogMode(this, new ChangeDialogModeEventArgs(DialogMode.SmartHint, DialogMode.Hint));
        }
        void SetInfo(ReplacementsInfo info)
        {
            replacementsTree.SetInfo(info);
        }
        public static ConfirmChangesWindow Activate(ReplacementsInfo info)
        {
            // The frame is shown before SetInfo; if the plug-in was never initialized, the method
            // returns null without passing on the info.
            ShowWindow();
            if(_Instance != null)
            {
                _Instance.SetInfo(info);
                _Instance.Show();
            }
            return _Instance;
        }

        #region IConfirmChangesWindow Members



        public bool IsPositioningNeeded
        {
            // True only for a floating frame that is visible and in the normal window state.
            get { return base.Window != null && base.Window.IsFloating && base.Window.Visible && base.Window.WindowState == vsWindowState.vsWindowStateNormal; }
        }



        public bool IsContextMenuActive
        {
            // False while the tree does not exist yet.
            get { return replacementsTree != null && replacementsTree.IsContextMenuActive; }
        }
        #endregion

        private void lnkDisableForProvider_Click(object sender, EventArgs e)
        {
            Disable();
        }
    }
}
