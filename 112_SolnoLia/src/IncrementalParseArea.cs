/*
 * Re-parses one slice of a parent element's children and splices the result back into the existing
 * tree. Parse gathers the children between the start and end removing nodes and strips their
 * comments, doc comments and attributes from the file's collections. It then removes those
 * children and every later sibling, level by level up through each ancestor, keeping the later
 * siblings. After the document parses the range, the kept siblings are re-attached to the
 * post-parse context and its ancestors, and ends, history and comments are reset. Failures throw
 * IncrementalParseFailsException, and HasParseErrors separately checks that the parent's child
 * ranges are non-empty and in order.
 */
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics;
using System.IO;
using DevExpress.CodeRush.Diagnostics.Parser;
using DevExpress.ZenmeRix.Parser;

namespace SolnoLia {
  public class IncrementalParseArea {
    private LanguageElement _Parent;
    private SourceRange _ParseRange;
    private LanguageElement _StartRemovingNode;
    private LanguageElement _EndRemovingNode;
    /// <summary>
    /// Child index used as the first removal index when no start node is set; it stays zero unless
    /// the five-argument constructor sets it.
    /// </summary>
    private int _MissingStartNodeCount;
    /// <summary>
    /// Holds one ancestor level as it was before its trailing children were removed: the kept
    /// children plus that element's range and block end, read in the constructor.
    /// </summary>
    class TrailingNodeInfo {
      private LanguageElement _Parent;
      private LanguageElementCollection _Nodes;
      private SourceRange _Range;
      private SourceRange _BlockEnd;

      public TrailingNodeInfo(LanguageElement parent, LanguageElementCollection nodes) {
        _Parent = parent;
        _Nodes = nodes;
        _Range = parent.Range;
        // Any parent that is not a DelimiterCapableBlock gets SourceRange.Empty here.
        _BlockEnd = parent is DelimiterCapableBlock ? ((DelimiterCapableBlock)parent).BlockEnd : SourceRange.Empty;
      }
      public LanguageElement Parent {
        get { return _Parent; }
      }
      public LanguageElementCollection Nodes {
        get { return _Nodes; }
      }
      public SourceRange Range {
        get { return _Range; }
      }
      public SourceRange BlockEnd {
        get { return _BlockEnd; }
      }
    }

    public IncrementalParseArea(LanguageElement parent, SourceRange range, LanguageElement startRemovingNode, LanguageElement endRemovingNode) {
      Init(parent, range, startRemovingNode, endRemovingNode);
    }
    public IncrementalParseArea(LanguageElement parent, SourceRange range, LanguageElement startRemovingNode, LanguageElement endRemovingNode, int missingStartNodeCount) {
      // Assigned apart from Init because Init never touches it, so a later Init call keeps this
      // value.
      _MissingStartNodeCount = missingStartNodeCount;
      Init(parent, range, startRemovingNode, endRemovingNode);
    }

    public void Init(LanguageElement parent, SourceRange range, LanguageElement startRemovingNode, LanguageElement endRemovingNode) {
      _Parent = parent;
      _ParseRange = range;
      _StartRemovingNode = startRemovingNode;
      _EndRemovingNode = endRemovingNode;
    }

    /// <summary>
    /// The parse is rooted at Parent, limited to ParseRange and marked incremental; AutoSetValues
    /// runs only after every field has been assigned.
    /// </summary>
    private ParserContext GetParserContext(IDocument document) {
      ParserContext context = new ParserContext();
      context.Document = document;
      context.Context = this.Parent;
      context.ParseRange = this.ParseRange;
      context.AllowCommentsInParseTree = AllowCommentsInParseTree(document);
      context.IsIncremental = true;
      context.AutoSetValues();
      return context;
    }
    /// <summary>
    /// Comments are kept in the parse tree only for JavaScript documents, and a null document gives
    /// false.
    /// </summary>
    private bool AllowCommentsInParseTree(IDocument document) {
      if (document == null)
        return false;
      if (ParserServices.LanguageService.IsJavaScriptLanguage(document.Language))
        return true;
      return false;
    }

    private ParserBase GetParserForTextDocument(IDocument document) {
      ParserBase parser = null;
      // Picks the parser from the extension of the document's name.
      parser = CodeRush.Language.GetParserFromFileExt(Path.GetExtension(document.Name));
      return parser;
    }

    /// <summary>
    /// Walks from context up to the root, and the returned list runs innermost level first. At each
    /// level it keeps the children after afterIndex and removes every child from removeIndex
    /// onward. Example: start index 2, end index 4 and seven children means children 5 and 6 are
    /// kept and children 2 to 6 are removed. If that element is child 3 of a parent with six
    /// children, the parent's children 4 and 5 are kept and removed.
    /// </summary>
    private List<TrailingNodeInfo> CollectTrailingNodes(LanguageElement context) {
      List<TrailingNodeInfo> trailingNodes = new List<TrailingNodeInfo>();
      if (context == null) return trailingNodes;

      int removeIndex = this.StartNodeRemovingIndex; // Remove parent element's entire content starting at this nodes's index
      int afterIndex = this.EndNodeRemovingIndex; // Save parent element's content after this nodes's index

      for (; context != null; context = context.Parent) {
        var backupCollection = new LanguageElementCollection();
        int nodeCount = context.NodeCount;

        for (int i = afterIndex + 1; i < nodeCount; i++) {
          LanguageElement element = context.Nodes[i] as LanguageElement;
          if (element != null)
            backupCollection.Add(element);
        }

        // Levels with no child at or after removeIndex are skipped.
        if (nodeCount > removeIndex) {
          //We should remove nodes always because the history stuff will not work if nodes are not fired and
          //  one node was removed without firing Node Remove event. But we cannot fire such event because the
          // node was removed without its replacement.
          context.RemoveNodesFromIndex(removeIndex);
        }
        TrailingNodeInfo nodeInfo = new TrailingNodeInfo(context, backupCollection);
        trailingNodes.Add(nodeInfo);

        // Above the first level, only the siblings after the branch just walked are kept and
        // removed.
        afterIndex = context.Index;
        removeIndex = afterIndex + 1;
      }
      return trailingNodes;
    }

    /// <summary>
    /// Pairs each saved level with context and then its successive parents, so the post-parse
    /// context gets the innermost kept siblings. When the chain of parents ends first, the
    /// remaining levels are dropped.
    /// </summary>
    private void RestoreTrailingNodes(LanguageElement context, List<TrailingNodeInfo> trailingNodes, DocumentHistorySlice history) {
      //we need recover only if previous parsing was success, otherwise we got exception already =)
      if (trailingNodes == null) return;

      foreach (TrailingNodeInfo nodeInfo in trailingNodes) {
        if (context == null)
          return; // no where to add

        LanguageElement nodesParent = nodeInfo.Parent;
        LanguageElementCollection nodes = nodeInfo.Nodes;
        int nodesCount = nodes.Count;

        for (int i = 0; i < nodesCount; i++) {
          LanguageElement node = nodes[i];
          // The first kept node is skipped when the context's last child already has the same
          // range, so the same node is not added twice.
          if (i == 0) {
            LanguageElement lastChild = context.LastChild;
            if (lastChild != null && lastChild.Range == node.Range)
              continue;
          }
          context.AddNode(node);
        }

        // The rebuilt element is given the end its original element had before removal.
        SourcePoint newParentEnd = nodeInfo.Range.End;

        if (context is DelimiterCapableBlock) {
          DelimiterCapableBlock block = (DelimiterCapableBlock)context;
          DelimiterCapableBlock parentBlock = nodesParent as DelimiterCapableBlock;
          // When the original was also a block, its own block end is restored. Otherwise the block
          // end collapses to an empty range at the end point, unless the original was a
          // SourceFile.
          if (parentBlock != null) {
            block.SetBlockEnd(nodeInfo.BlockEnd);
            block.SetEnd(newParentEnd);
          } else if (!(nodesParent is SourceFile)) {   // No need to change end for nodes parented by a SourceFile.
            block.SetBlockEnd(new SourceRange(newParentEnd, newParentEnd));
            block.SetEnd(newParentEnd);
          }
        } else if (!(nodesParent is SourceFile)) { // No need to change end for nodes parented by a SourceFile.
          context.SetEnd(newParentEnd);
        }

        context.SetHistory(history, false);
        context = context.Parent;
      }
    }
    /// <summary>
    /// Returns Parent's children from the start index through the end index inclusive; for example,
    /// start 2 and end 4 gives children 2, 3 and 4. The result is empty when Parent has no children
    /// or the start comes after the end.
    /// </summary>
    private LanguageElementCollection CollectInvalidatedNodes() {
      LanguageElementCollection nodes = new LanguageElementCollection();

      int nodesCount = Parent.NodeCount;
      int startRemovingIndex = this.StartNodeRemovingIndex;

      if (nodesCount == 0 || startRemovingIndex > this.EndNodeRemovingIndex) return nodes;

      for (int i = startRemovingIndex; i <= this.EndNodeRemovingIndex; i++) {
        LanguageElement element = Parent.Nodes[i] as LanguageElement;
        if (element != null)
          nodes.Add(element);
      }

      return nodes;
    }

    private void RemoveInvalidatedNodesFromParent(LanguageElementCollection invalidatedNodes) {
      // The count is read once into i, and j walks the collected nodes.
      for (int i = invalidatedNodes.Count, j = 0; j < i; j++)
        Parent.RemoveNode(invalidatedNodes[j]);
    }

    /// <summary>
    /// Unlinks a doc comment, comment or attribute section from its target node and from the
    /// file-wide collections, then clears its target.
    /// </summary>
    private void RemoveSupportElement(SupportElement element, CommentCollection comments, CommentCollection xmlComments) {
      if (element == null) return;

      CodeElement targetNode = element.TargetNode as CodeElement;

      // XmlDocComment is tested first, so such an element takes this branch even if it would also
      // match a later test.
      if (element is XmlDocComment) {
        XmlDocComment xmlComment = (XmlDocComment)element;
        if (targetNode != null)
          targetNode.SetDocComment(null);

        if (xmlComments != null)
          xmlComments.Remove(xmlComment);

      } else if (element is Comment) {
        Comment comment = (Comment)element;
        if (targetNode != null)
          targetNode.Comments.Remove(comment);

        if (comments != null)
          comments.Remove(comment);

      } else if (element is AttributeSection) {
        AttributeSection section = (AttributeSection)element;
        if (section.AttributeCollection != null) {
          int count = section.AttributeCollection.Count;
          for (int i = 0; i < count; i++) {
            Attribute attribute = (Attribute)section.AttributeCollection[i];
            if (targetNode != null && targetNode.Attributes.Contains(attribute))
              targetNode.Attributes.Remove(attribute);
          }
        }

        if (targetNode != null)
          targetNode.AttributeSections.Remove(section);
      }

      element.SetTarget(null);
    }

    /// <summary>
    /// Walks DetailNodes and Nodes recursively; the walk does not descend into support elements
    /// themselves.
    /// </summary>
    private void RemoveSupportElements(NodeList nodes, CommentCollection comments, CommentCollection xmlComments) {
      if (nodes == null) return;

      int count = nodes.Count;
      for (int i = 0; i < count; i++) {
        LanguageElement node = nodes[i] as LanguageElement;
        if (node != null) {
          if (node is SupportElement)
            RemoveSupportElement((SupportElement)node, comments, xmlComments);
          else {
            RemoveSupportElements(node.DetailNodes, comments, xmlComments);
            RemoveSupportElements(node.Nodes, comments, xmlComments);
          }
        }
      }
    }

    private SourceFile GetActiveFile(LanguageElement element) {
      if (element == null)
        return null;

      if (element.ElementType == LanguageElementType.SourceFile)
        return element as SourceFile;

      return element.FileNode;
    }

    /// <summary>
    /// Null-tolerant: when only one side is non-null, that side is returned.
    /// </summary>
    private LanguageElement GetCommonParent(LanguageElement first, LanguageElement second) {
      if (first == null && second == null)
        return null;

      if (first == null)
        return second;

      if (second == null)
        return first;

      return SourceModelUtils.GetCommonParent(first, second);

    }

    /// <summary>
    /// When the parse kept its original context and the start index is valid, history is applied
    /// from that child index; otherwise it is applied to the whole common parent.
    /// </summary>
    private void SetHistoryForChangedNodes(ParserContext context, int startParsedNode, DocumentHistorySlice newHistory) {
      LanguageElement commonParent = GetCommonParent(context.Context, context.ContextAfterParse);

      if (commonParent == null)
        return;

      if (commonParent == context.Context && startParsedNode >= 0)
        commonParent.SetHistory(startParsedNode, newHistory, true);
      else
        commonParent.SetHistory(newHistory, true);
    }

    private void SetHistoryForRegions(SourceFile fileNode, DocumentHistorySlice history) {
      if (fileNode == null || history == null)
        return;
      fileNode.SetHistoryForRegions(history);
    }

    /// <summary>
    /// Any unfinished comment fails the parse before any comment is attached, and sorted comments
    /// are then bound under the common parent.
    /// </summary>
    private void BindComments(ParserContext context, DocumentHistorySlice newHistory) {
      CommentCollection comments = context.Comments;
      LanguageElement commonParent = GetCommonParent(context.Context, context.ContextAfterParse);

      if (commonParent == null || comments == null || comments.Count == 0)
        return;

      int count = comments.Count;
      for (int i = 0; i < count; i++) {
        Comment comment = comments[i];

        if (comment != null && comment.IsUnfinished)
          throw new IncrementalParseFailsException("There is an unfinished comment in the parsed code");
      }

      SourceTreeCommenter sourceTreeCommenter = new SourceTreeCommenter(newHistory);
      sourceTreeCommenter.UseSorting = true;
      sourceTreeCommenter.CommentNode(commonParent, comments);
    }

    private LanguageElement GetNodeAfter(LanguageElementCollection trailingElements) {
      if (trailingElements.Count > 0) return trailingElements[0];
      return null;
    }
    /// <summary>
    /// Parse calls this after the trailing nodes are removed, so it returns the last child left
    /// before the start index.
    /// </summary>
    private LanguageElement GetNodeBefore() {
      if (Parent.NodeCount > 0) return Parent.Nodes[Parent.NodeCount - 1] as LanguageElement;
      return null;
    }
    /// <summary>
    /// Counts only the direct children of the file's directive root and returns 0 when there is
    /// none.
    /// </summary>
    private int GetDirectivesCount(IDocument document) {
      SourceFile file = document.FileNode as SourceFile;
      if (file == null || file.CompilerDirectiveRootNode == null)
        return 0;
      return file.CompilerDirectiveRootNode.NodeCount;
    }
    // True if range contains ranges of compiler directives
    private bool ContainsDirectives(IDocument document, Hashtable elementRanges, SourceRange range) {
      if (range.IsEmpty)
        return false;

      SourceFile file = document.FileNode as SourceFile;

      if (file == null || file.CompilerDirectiveRootNode == null)
        return false;

      // The loop breaks at the first directive that starts after range, so directives must be in
      // position order. Only directive endpoints falling inside range are detected.
      for (int i = 0; i < file.CompilerDirectiveRootNode.NodeCount; i++) {
        CompilerDirective compilerDirective = file.CompilerDirectiveRootNode.Nodes[i] as CompilerDirective;
        if (compilerDirective != null) {
          SourceRange directiveRange = IncrementalParser.GetRange(elementRanges, compilerDirective);
          if (!directiveRange.IsEmpty) {
            if (range.Contains(directiveRange.Start) || range.Contains(directiveRange.End))
              return true;
            else if (directiveRange.StartsAfter(range))
              break;
          }
        }
      }

      return false;
    }

    private void GetComments(SourceFile file, out CommentCollection comments, out CommentCollection xmlComments) {
      comments = null;
      xmlComments = null;

      if (file == null)
        return;

      comments = file.AllComments;
      xmlComments = file.AllXmlDocComments;
    }

    public void Parse(IDocument document, Hashtable elementRanges, bool allChangesParsed) {
      if (document == null)
        return;

      // Rejected before anything in the tree is changed.
      bool containsDirective = ContainsDirectives(document, elementRanges, this.ParseRange);
      if (containsDirective)
        throw new IncrementalParseFailsException("Parsing contains directives");

      ParserContext context = GetParserContext(document);

      LanguageElementCollection invalidatedNodes = CollectInvalidatedNodes(); // before removing of trailing nodes!

      CommentCollection comments;
      CommentCollection xmlComments;
      GetComments(context.SourceFile, out comments, out xmlComments);

      // Support elements are detached while the invalidated nodes and their target links are still
      // in the tree.
      RemoveSupportElements(invalidatedNodes, comments, xmlComments);

      // Read before CollectTrailingNodes removes the start node from Parent.
      int startParsedNode = StartNodeRemovingIndex;
      List<TrailingNodeInfo> trailingNodes = CollectTrailingNodes(Parent);
      LanguageElement nodeBefore = GetNodeBefore();
      LanguageElement nodeAfter = (trailingNodes != null && trailingNodes.Count > 0) ? GetNodeAfter(trailingNodes[0].Nodes) : null;

      // Listeners see the range, its neighbours and the nodes about to be replaced before parsing
      // starts.
      document.OnBeforeParse(ParseRange, Parent, nodeBefore, nodeAfter, invalidatedNodes);

      TextDocument textDocument = document as TextDocument;
      if (textDocument != null)
        textDocument.SourceModelCache.OnAboutToIncrementalParse();

      LanguageElement fileNode = document.Parse(context);

      containsDirective = ContainsDirectives(document, elementRanges, this.ParseRange); // parse range may be corrupted if it contains directives (their ranges are not correctly ordered and may intersect with other statements)
      if (containsDirective)
        throw new IncrementalParseFailsException("Parsing contains directives");

      if (fileNode == null)
        throw new IncrementalParseFailsException("Incremental parse result is null");

      // A parse that did not reach end of file is also treated as a failure.
      if (!document.Parser.LastParsingHasEOF)
        throw new IncrementalParseFailsException("Incremental parse result is null");

      // This one branch is shared by the changed nodes, the restored trailing nodes, the regions
      // and the bound comments.
      DocumentHistorySlice newHistory = document.History.Branch();

      // When the parser reports no context after parse, the kept siblings are attached under the
      // file node.
      LanguageElement actualContext = context.ContextAfterParse ?? fileNode;
      SetHistoryForChangedNodes(context, startParsedNode, newHistory);

      RestoreTrailingNodes(actualContext, trailingNodes, newHistory);

      SetHistoryForRegions(GetActiveFile(fileNode), newHistory);

      BindComments(context, newHistory);

      document.OnAfterParse(ParseRange, Parent, nodeBefore, nodeAfter, invalidatedNodes, fileNode, allChangesParsed);
    }

    /// <summary>
    /// True when first ends at or before second starts, with offsets compared only on the same
    /// line; an end at (5,10) against a start at (5,10) is true, and an end at (5,11) is false.
    /// </summary>
    private bool RangesLocatedContinuosly(SourceRange first, SourceRange second) {
      if (first.End.Line < second.Start.Line)
        return true;

      if (first.End.Line > second.Start.Line)
        return false;

      return first.End.Offset <= second.Start.Offset;
    }

    /// <summary>
    /// Ranges come from elementRanges. The first null child, empty range or child starting before
    /// the previous one ends is logged and reported, and an overlap is ignored when the previous
    /// range is corrupted.
    /// </summary>
    public bool HasParseErrors(Hashtable elementRanges) {
      LanguageElement parent = this.Parent;
      if (parent == null) return false;

      SourceRange previousRange = SourceRange.Empty;
      SourceRange parentRange = IncrementalParser.GetRange(elementRanges, parent);
      IList nodes = parent.Nodes; // cache the nodes list before the loop
      int nodeCount = parent.NodeCount; // cache the count to avoid loss of performance
      for (int i = 0; i < nodeCount; i++) {
        LanguageElement node = nodes[i] as LanguageElement;
        if (node == null) {
          LogBase<Log>.SendErrorWithStackTrace("Found null element in {0} by index {1}", parent.Name, i.ToString());
          return true;
        }

        SourceRange nodeRange = IncrementalParser.GetRange(elementRanges, node);
        if (nodeRange.IsEmpty) {
          LogBase<Log>.SendErrorWithStackTrace("{0} has empty range", node.Name);
          return true;
        }

        if (!previousRange.IsEmpty && !IncrementalParser.IsCorruptedRange(previousRange) && !RangesLocatedContinuosly(previousRange, nodeRange)) {
          LogBase<Log>.SendErrorWithStackTrace("{0} starts before previous element ends", node.Name);
          return true;
        }
        previousRange = nodeRange;
      }

      return false;
    }

    public LanguageElement Parent {
      get { return _Parent; }
    }

    public SourceRange ParseRange {
      get { return _ParseRange; }
    }

    public int MissingStartNodeCount {
      get { return _MissingStartNodeCount; }
    }

    public LanguageElement StartRemovingNode {
      get { return _StartRemovingNode; }
      set { _StartRemovingNode = value; }
    }

    public LanguageElement EndRemovingNode {
      get { return _EndRemovingNode; }
      set { _EndRemovingNode = value; }
    }
    /// <summary>
    /// The start node's current index, or _MissingStartNodeCount when no start node is set.
    /// </summary>
    public int StartNodeRemovingIndex {
      get {
        if (StartRemovingNode != null) return StartRemovingNode.Index;
        return _MissingStartNodeCount;
      }
    }
    /// <summary>
    /// Without an end node this is Parent's last child index, so an empty Parent or a missing
    /// Parent both give -1.
    /// </summary>
    public int EndNodeRemovingIndex {
      get {
        if (EndRemovingNode != null) return EndRemovingNode.Index;
        if (Parent == null) return -1;
        return Parent.NodeCount - 1;
      }
    }
  }
}
