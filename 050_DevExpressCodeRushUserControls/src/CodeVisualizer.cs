/*
 * Displays the source code behind a selected tree node or node info object in a CodeView, along
 * with a header label and an icon for the node's parent element. A tree node is first resolved to
 * its leaf, whose Tag must be an INodeInfo. The overload that takes an INodeInfo gets the preview
 * info, works out where the text starts, and then either reloads the code or only moves the
 * emphasis. Fields remember the last leaf, start point, code and language so that repeated
 * requests can skip work, and ClearCodeView resets all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.IO;


namespace DevExpress.CodeRush.UserControls
{
    public partial class CodeVisualizer
    {
        /// <summary>
        /// The tree-node overload records the leaf it last showed here and returns early when that
        /// same leaf is requested again.
        /// </summary>
        TreeListNode _LastNodePreviewed = null;
        /// <summary>
        /// Start point, code and language of the last loaded preview; when all three match for a
        /// node that is not an IssueNodeInfo, only the emphasis is replaced and the text is not
        /// reloaded.
        /// </summary>
        SourcePoint _LastTextStart;
        string _LastPreviewCode;
        string _LastLanguageID;
        bool _UseNameRangeForEmphasis = true;

        public CodeVisualizer()
        {

        }

        /// <summary>
        /// When the parent has no image (index -1), the icon shrinks to 4 pixels with no picture;
        /// otherwise it widens to 22 pixels and shows the image at that index in SharedImages.List.
        /// A null icon or parent leaves the icon untouched.
        /// </summary>
        static void ShowIcon(PictureBox icon, IElement parent)
        {
            if (icon == null || parent == null)
                return;
            int index = parent.ImageIndex;
            if (index == -1)
            {
                icon.Width = 4;
                icon.Image = null;
                return;
            }
            icon.Width = 22;
            ImageList list = SharedImages.List;
            icon.Image = list.Images[index];
        }

        /// <summary>
        /// Tries each range in turn: the full block range keeping usings, when conversion is
        /// allowed and yields a language element; then the first range; then the first name range;
        /// and finally an empty range.
        /// </summary>
        TextRange GetTextRange(IElement element, bool canConvertToLanguageElement)
        {
            if (canConvertToLanguageElement)
            {
                LanguageElement languageElement = element.ToLanguageElement();
                if (languageElement != null)
                    return languageElement.GetFullBlockRange(BlockElements.KeepUsings);
            }
            if (element.Ranges.Count > 0)
                return element.Ranges[0];
            if (element.NameRanges.Count > 0)
                return element.FirstNameRange;
            return SourceRange.Empty;
        }
        /// <summary>
        /// With no reader the result is an empty string; otherwise it is the text of lines
        /// startLine through endLine from the reader.
        /// </summary>
        string GetPreviewCode(LineReaderBase lineReader, int startLine, int endLine)
        {
            if (lineReader == null)
                return string.Empty;
            string text = lineReader.GetLines(startLine, endLine);
            return text;
        }

        LineReaderBase GetLineReader(SourceFile file)
        {
            if (file == null)
                return null;
            return LineReaderFactory.CreateLineTextHelper(file);
        }

        /// <summary>
        /// Builds preview info spanning the lines of the node's range, with no parent and an empty
        /// emphasis; RelativeToParentRange is the node range extracted relative to its own start
        /// point. Returns null when the node or its file is absent.
        /// </summary>
        CodeViewPreviewInfo GetPreviewCodeInfoFromRange(INodeInfo nodeInfo)
        {
            if (nodeInfo == null)
                return null;
            SourceFile file = nodeInfo.File;
            if (file == null)
                return null;
            LineReaderBase lineReader = GetLineReader(file);
            string previewCode = GetPreviewCode(lineReader, nodeInfo.Range.Start.Line, nodeInfo.Range.End.Line);
            CodeViewPreviewInfo previewInfo = new CodeViewPreviewInfo();
            previewInfo.PreviewCode = previewCode;
            previewInfo.CodePreviewStartLine = nodeInfo.Range.Start.Line;
            previewInfo.EmphasisRange = SourceRange.Empty;
            previewInfo.Parent = null;
            SourceRange nodeRange = nodeInfo.Range;
            nodeRange = nodeRange.ExtractFromDocument(nodeInfo.Range.Start);
            previewInfo.RelativeToParentRange = nodeRange;
            return previewInfo;
        }

        SourceRange CalculateIssueEmphasisRange(IssueNodeInfo issueNodeInfo)
        {
            if (issueNodeInfo == null)
                return SourceRange.Empty;
            return issueNodeInfo.Range;
        }

        /// <summary>
        /// Passes -1 and 0 to OffsetRange; ShowNodeInCodeView shifts emphasis ranges this way.
        /// </summary>
        SourceRange AdjustEmphasisRange(SourceRange range)
        {
            return range.OffsetRange(-1, 0);
        }

        void ShowNodeInCodeView(CodeView codeView, LabelControl header, PictureBox icon, INodeInfo nodeInfo)
        {
            CodeViewPreviewInfo previewInfo = GetPreviewCodeInfo(nodeInfo);
            if (previewInfo == null)
                return;
            SourcePoint textStart;
            bool isIssue = true;
            int previewCodeOffset = previewInfo.CodePreviewStartLine - 1;
            if (previewCodeOffset < 1)
            {
                previewCodeOffset = 1;
                if (nodeInfo is IssueNodeInfo)
                    isIssue = false;
            }
            textStart = new SourcePoint(previewCodeOffset, 1);
            // EndViewAdjust sits in finally so the view leaves adjust mode even if showing the
            // code throws.
            codeView.BeginViewAdjust();
            try
            {
                // Same start, code and language as last time, so the loaded text stays and only
                // the emphasis changes; an IssueNodeInfo always takes the reload branch.
                if (_LastTextStart == textStart
                && _LastPreviewCode == previewInfo.PreviewCode
                && _LastLanguageID == nodeInfo.LanguageID
                && !(nodeInfo is IssueNodeInfo))
                {
                    SourceRange originalEmphasisRange = previewInfo.EmphasisRange;
                    SourceRange newEmphasisRange = originalEmphasisRange;
                    if (isIssue)
                        newEmphasisRange = AdjustEmphasisRange(originalEmphasisRange);
                    codeView.EmphasisRange = newEmphasisRange;
                    // Visibility is checked against the unshifted range, even when the displayed
                    // emphasis was shifted.
                    codeView.MakeSureEmphasisIsVisible(originalEmphasisRange);
                }
                else
                {
                    _LastTextStart = textStart;
                    _LastPreviewCode = previewInfo.PreviewCode;
                    _LastLanguageID = nodeInfo.LanguageID;
                    // When a list of emphasis ranges is supplied, each range is shifted under the
                    // same isIssue rule as the single range above.
                    if (previewInfo.EmphasisRanges != null)
                    {
                        List<SourceRange> rangeList = new List<SourceRange>();
                        foreach (SourceRange range in previewInfo.EmphasisRanges)
                        {
                            SourceRange newRange = range;
                            if (isIssue)
                                newRange = AdjustEmphasisRange(range);
                            rangeList.Add(newRange);
                        }
                        codeView.ShowCode(textStart, previewInfo.PreviewCode, nodeInfo.LanguageID, rangeList.ToArray());  // use specified emphasis ranges (used for Find References with multiple emphasis ranges)
                    }
                    else
                        {
                            codeView.ShowCode(textStart, previewInfo.PreviewCode, nodeInfo.LanguageID, new SourceRange[] { AdjustEmphasisRange(previewInfo.EmphasisRange) });
                        }
                    codeView.MakeSureEmphasisIsVisible();
                }
            }
            finally
            {
                codeView.EndViewAdjust();
            }
            // The header shows the parent's name, or only the file-name part for an XmlFile
            // parent, and is emptied when there is no parent.
            IElement parent = previewInfo.Parent;
            if (header != null)
            {
                string headerName = string.Empty;
                if (parent != null)
                {
                    headerName = parent.Name;
                    if (parent.ElementType == LanguageElementType.XmlFile)
                        headerName = Path.GetFileName(parent.Name);
                }
                header.Text = headerName;
            }
            ShowIcon(icon, parent);
        }
        /// <summary>
        /// Resolves the node to its leaf and reads the preview info from the leaf's Tag; a null
        /// node gives null.
        /// </summary>
        public CodeViewPreviewInfo GetPreviewCodeInfo(CodeView codeView, TreeListNode node)
        {
            TreeListNode leaf = node == null ? null : node.GetLeafNode();
            if (node == null)
                return null;
            return GetPreviewCodeInfoFromNodeTag(leaf.Tag);
        }
        /// <summary>
        /// A tag that is not an INodeInfo is passed on as null.
        /// </summary>
        public CodeViewPreviewInfo GetPreviewCodeInfoFromNodeTag(object tag)
        {
            return GetPreviewCodeInfo(tag as INodeInfo);
        }
        /// <summary>
        /// Resolves to the tree-node overload, without a header or an icon.
        /// </summary>
        public void ShowNodeInCodeView(CodeView codeView, TreeListNode node)
        {
            ShowNodeInCodeView(codeView, null, null, node);
        }
        /// <summary>
        /// Resolves to the INodeInfo overload, which skips the leaf tracking done in the tree-node
        /// path.
        /// </summary>
        public void ShowNodeInCodeView(CodeView codeView, INodeInfo node)
        {
            ShowNodeInCodeView(codeView, null, null, node);
        }

        public void ShowNodeInCodeView(CodeView codeView, LabelControl header, PictureBox icon, TreeListNode node)
        {
            // GetLeafNode is called only when node is not null.
            TreeListNode leaf = node == null ? null : node.GetLeafNode();
            if (node == null)
            {
                _LastNodePreviewed = null;
                ClearCodeView(codeView, header);
                return;
            }
            // Requesting the current leaf again does nothing, and a leaf whose Tag is not an
            // INodeInfo clears the view and forgets the last leaf.
            if (_LastNodePreviewed == leaf)
                return;
            INodeInfo nodeInfo = leaf.Tag as INodeInfo;
            if (nodeInfo == null)
            {
                _LastNodePreviewed = null;
                ClearCodeView(codeView, header);
                return;
            }
            _LastNodePreviewed = leaf;
            ShowNodeInCodeView(codeView, header, icon, nodeInfo);
        }
        /// <summary>
        /// Resetting the cached start, code and language makes the next show call reload the text
        /// instead of only moving the emphasis.
        /// </summary>
        public void ClearCodeView(CodeView codeView, LabelControl header)
        {
            if (codeView != null)
                codeView.Text = "";
            _LastTextStart = SourcePoint.Empty;
            _LastPreviewCode = "";
            _LastNodePreviewed = null;
            _LastLanguageID = "";
            if (header != null)
                header.Text = "";
        }

        public bool UseNameRangeForEmphasis
        {
            get { return _UseNameRangeForEmphasis; }
            set { _UseNameRangeForEmphasis = value; }
        }
    }
}
