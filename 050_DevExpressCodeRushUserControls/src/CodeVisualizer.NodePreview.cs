using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls
{
    /// <summary>
    /// What a node previews: the code of the member (or type) that holds the node's element, with
    /// the node's own range emphasised.
    /// </summary>
    public partial class CodeVisualizer
    {
        /// <summary>
        /// The element shown around the node's element: its member, else its type, else itself.
        /// </summary>
        static IElement GetPreviewParent(IElement element)
        {
            if (element == null || element is IMemberElement || element is ITypeElement)
                return element;
            IElement parent = element.ParentMember;
            if (parent == null)
                parent = element.ParentType;
            return parent ?? element;
        }

        static IElement GetNodeElement(INodeInfo nodeInfo)
        {
            IElementNodeInfo elementNodeInfo = nodeInfo as IElementNodeInfo;
            if (elementNodeInfo != null)
                return elementNodeInfo.GetNearestIElement();
            ElementNodeInfo element = nodeInfo as ElementNodeInfo;
            if (element != null)
                return element.Element;
            return nodeInfo.GetNearestElement();
        }

        /// <summary>
        /// The preview of a node: the lines of its element's member (its full block), starting at
        /// that block's first line. Emphasised: an issue's range for issues, the node's own
        /// emphasis ranges where it names them, else the node's range (with
        /// UseNameRangeForEmphasis) or the whole block. Nodes without an element, or whose member
        /// has no range, preview their own range.
        /// </summary>
        public CodeViewPreviewInfo GetPreviewCodeInfo(INodeInfo nodeInfo)
        {
            if (nodeInfo == null)
                return null;
            IElement parent = GetPreviewParent(GetNodeElement(nodeInfo));
            SourceFile file = nodeInfo.File;
            if (parent == null || file == null || parent is ISourceFile)
                return GetPreviewCodeInfoFromRange(nodeInfo);
            SourceRange parentRange = GetTextRange(parent, !parent.InReferencedAssembly);
            if (parentRange.IsEmpty)
                return GetPreviewCodeInfoFromRange(nodeInfo);
            CodeViewPreviewInfo previewInfo = new CodeViewPreviewInfo();
            previewInfo.PreviewCode = GetPreviewCode(GetLineReader(file), parentRange.Start.Line, parentRange.End.Line);
            previewInfo.CodePreviewStartLine = parentRange.Start.Line;
            previewInfo.Parent = parent;
            IssueNodeInfo issueNodeInfo = nodeInfo as IssueNodeInfo;
            IElementNodeInfo elementNodeInfo = nodeInfo as IElementNodeInfo;
            if (issueNodeInfo != null)
                previewInfo.EmphasisRange = CalculateIssueEmphasisRange(issueNodeInfo);
            else if (elementNodeInfo != null && elementNodeInfo.GetEmphasisRanges() != null)
                previewInfo.EmphasisRanges = elementNodeInfo.GetEmphasisRanges();
            else if (UseNameRangeForEmphasis)
                previewInfo.EmphasisRange = nodeInfo.Range;
            else
                previewInfo.EmphasisRange = parentRange;
            previewInfo.RelativeToParentRange = nodeInfo.Range.ExtractFromDocument(parentRange.Start);
            return previewInfo;
        }
    }
}
