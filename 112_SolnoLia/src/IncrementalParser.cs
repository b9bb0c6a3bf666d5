/*
 * Keeps a CodeRush source tree in step with text edits by re-parsing only the regions that
 * recorded insertions and deletions touched, and falls back to a full document parse when that
 * cannot be done. HandleInsertion and HandleDeletion store edits in a per-document history. Parse
 * reads that history, finds nodes whose ranges were broken by deletions, maps each change to a
 * scope and an update range, merges overlapping areas, and hands each area to IncrementalParseArea
 * to re-parse. All instances share static state: a cache of element and block ranges read during
 * one pass, the language ID that switches markup rules on or off, and the flag reporting whether
 * the last pass stayed incremental. After the areas are parsed, the file range is reset, corrupted
 * nodes are detached and results are validated; any exception leads to a full parse, and history
 * and caches are cleared at the end of each Parse call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using ParserLog = DevExpress.CodeRush.Diagnostics.Parser.Log;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace SolnoLia
{
    // Incremental parsing helper class
    public class IncrementalParser
    {
        /// <summary>
        /// Set to true at the start of Parse and set to false when Parse chooses a full parse up
        /// front, when the change analysis requests one, or when it falls back to one after an
        /// exception.
        /// </summary>
        private static bool _LastParsingIsIncremental;

        /// <summary>
        /// Maps each document to its DocumentHistorySlice of recorded insertions and deletions.
        /// Entries are created on first access and removed by Parse, PerformFullParse or
        /// RemoveDocument.
        /// </summary>
        private RangeCollectionDictionary _Changes = new RangeCollectionDictionary();
        /// <summary>
        /// Set only while NeedPerformFullParse runs, so a nested check of the same document during
        /// that window is answered with a full parse instead of repeating the check.
        /// </summary>
        private IDocument _DocumentIsBeingChecked = null;
        /// <summary>
        /// Language ID of the last document passed to Parse whose TextDocument had a language
        /// extension. IsMarkupDocument reads it, and it is left unchanged for documents without
        /// one.
        /// </summary>
        private static string _DocumentLanguageID = null;

        public IncrementalParser()
        {
        }

        /// <summary>
        /// Creates the history slice lazily, so callers get a slice even for a document with no
        /// recorded edits, and that document keeps an entry until its history is cleared.
        /// </summary>
        private DocumentHistorySlice GetChangeHistory(IDocument document)
        {
            if (!_Changes.ContainsKey(document))
            {
                DocumentHistorySlice changes = new DocumentHistorySlice();
                _Changes.Add(document, changes);
            }
            return _Changes[document];
        }
        /// <summary>
        /// Clearing a document that has no entry does nothing.
        /// </summary>
        private void ClearChangeHistory(IDocument document)
        {
            if (!(_Changes.ContainsKey(document)))
                return;
            _Changes.Remove(document);
        }
        /// <summary>
        /// Returns the deleted ranges recorded for the document; the lookup also registers an empty
        /// history for a document not seen before.
        /// </summary>
        private TextRange[] GetDeletions(IDocument document)
        {
            DocumentHistorySlice changes = GetChangeHistory(document);
            if (changes == null) return new TextRange[0];
            return changes.GetDeletions();
        }
        /// <summary>
        /// Returns the recorded insertion ranges, registering an empty history for an unknown
        /// document in the same way as GetDeletions.
        /// </summary>
        private TextRange[] GetInsertions(IDocument document)
        {
            DocumentHistorySlice changes = GetChangeHistory(document);
            if (changes == null) return new TextRange[0];
            return changes.GetInsertions();
        }
        private SourceRangeCollection RemoveIntersectedRanges(SourceRangeCollection ranges)
        {
            SourceRangeCollection result = new SourceRangeCollection();
            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange rangeI = ranges[i];
                bool uniquieRangeI = true;
                for (int j = 0; j < ranges.Count; j++)
                {
                    SourceRange rangeJ = ranges[j];
                    if (!rangeJ.Equals(rangeI))
                    {
                        if (rangeJ.Contains(rangeI))
                        {
                            uniquieRangeI = false;
                            break;
                        }
                        else if (rangeJ.IntersectsWith(rangeI))
                            rangeI = SourceRange.Union(rangeJ, rangeI);
                    }
                }

                if ((uniquieRangeI) && (!result.Contains(rangeI)))
                    result.Add(rangeI);
            }
            return result;
        }

        private SourceRange GetFirstUnitedRange(SourceRangeCollection changedRanges)
        {
            SourceRange currentRange = changedRanges[0];
            for (int i = 0; i < changedRanges.Count; i++)
            {
                SourceRange nextRange = changedRanges[i];
                SourcePoint currentEndPoint = currentRange.Bottom;
                SourcePoint nextStartPoint = nextRange.Top;
                if (currentEndPoint.Line == nextStartPoint.Line)
                    currentRange = SourceRange.Union(currentRange, nextRange);
                else if (nextStartPoint.Line == (currentEndPoint.Line + 1))
                    currentRange = SourceRange.Union(currentRange, nextRange);
                else
                {
                    return currentRange;
                }
            }
            return currentRange;
        }

        private SourceRangeCollection CompressRanges(SourceRangeCollection changedRanges)
        {
            SourceRangeCollection result = new SourceRangeCollection();
            SourceRange firstRange = GetFirstUnitedRange(changedRanges);
            result.Add(firstRange);
            for (int i = 0; i < changedRanges.Count; i++)
            {
                SourceRange nextRange = changedRanges[i];
                if (!firstRange.Contains(nextRange) && (!(firstRange.Equals(nextRange))))
                    result.Add(nextRange);
            }
            return result;
        }

        private SourceRangeCollection CombineNearByRanges(SourceRangeCollection changedRanges)
        {
            SourceRangeCollection result = new SourceRangeCollection();
            if (changedRanges.Count < 2)
                return changedRanges;

            int currentCount = changedRanges.Count;
            int resultCount = 0;
            do
            {
                result = CompressRanges(changedRanges);
                resultCount = result.Count;

                changedRanges = result;
                currentCount = resultCount; 
            } while (resultCount < currentCount);
            return result;
        }

        private SourceRangeCollection SimplifyRanges(SourceRangeCollection ranges)
        {
            ranges = RemoveIntersectedRanges(ranges);
            ranges = CombineNearByRanges(ranges);
            return ranges;
        }

        /// <summary>
        /// Reports whether any direct child of the file's compiler-directive root has a start or
        /// end point with a line or offset below 1; nested directives are not visited. A null file
        /// or root counts as not corrupted.
        /// </summary>
        private bool HasCorruptedCompilerDirectives(SourceFile file)
        {
            if (file == null)
                return false;
            CompilerDirective compilerDirectivesRoot = file.CompilerDirectiveRootNode;
            if (compilerDirectivesRoot == null)
                return false;

            foreach (LanguageElement compilerDirective in compilerDirectivesRoot.Nodes)
            {
                if (RangeIsCorrupted(compilerDirective.Range))
                    return true;
            }

            return false;
        }

        private int GetCompilerDirectiveCount(LanguageElement fileNode)
        {
            SourceFile sourceFile = fileNode as SourceFile;
            if (sourceFile == null)
                return 0;

            CompilerDirective compilerDirectivesRoot = sourceFile.CompilerDirectiveRootNode;
            ElementEnumerable directives = new ElementEnumerable(compilerDirectivesRoot, true);
            int directivesCount = 0;
            foreach (LanguageElement directive in directives)
            {
                directivesCount++;
            }
            return directivesCount;
        }

        /// <summary>
        /// Detaches the nodes collected as corrupted from their parents. The file node is skipped
        /// because its range is stretched to the document range when parse areas are built, rather
        /// than being removed.
        /// </summary>
        private void RemoveCorruptedNodes(LanguageElementCollection nodes)
        {
            if (nodes == null)
                return;

            foreach (LanguageElement node in nodes)
            {
                SourceRange range = SourceRange.Empty;
                // ignore fileNode changes
                if ((node != null) && (node.ElementType != LanguageElementType.File))
                    RemoveElementFromNodes(node);
            }
        }

        /// <summary>
        /// Removal happens only when the element still appears among its parent's nodes, so an
        /// element already detached is left alone.
        /// </summary>
        private void RemoveElementFromNodes(LanguageElement element)
        {
            if (element == null)
                return;
            LanguageElement parentNode = element.Parent;
            if (parentNode == null)
                return;
            if (parentNode.Nodes.Contains(element))
                parentNode.RemoveNode(element);
        }

        private void RemoveDeletedRegions(LanguageElement fileNode, TextRange[] deletions)
        {
            SourceFile sourceFile = fileNode as SourceFile;
            if ((sourceFile == null) || (deletions == null))
                return;

            SourceRange deletion = Union(deletions);
            if (deletion.IsEmpty)
                return;

            sourceFile.RemoveCorruptedRegions(deletion);
        }

        /// <summary>
        /// True when there is no scope, or when the scope is the file node and starts at or after
        /// the change start. For example, with the file starting at 1:1, a change starting at 1:1
        /// forces a full parse, while one starting at 4:2 keeps the file node as the incremental
        /// scope.
        /// </summary>
        private bool NeedParseFile(LanguageElement element, SourceRange changedRange)
        {
            return ((element == null) || ((element.ElementType == LanguageElementType.File) && (element.Range.Start >= changedRange.Start)));
        }

        /// <summary>
        /// Builds parse areas for corrupted nodes other than the file node. A node is skipped when
        /// it shares the parent of the area added just before it and its sibling index lies inside
        /// that area's removing index range. Only the most recent area is compared, so the order of
        /// corruptedNodes affects how many areas are produced.
        /// </summary>
        private List<IncrementalParseArea> GetParseAreasForCorruptedNodes(IDocument document, LanguageElementCollection corruptedNodes)
        {
            List<IncrementalParseArea> result = new List<IncrementalParseArea>();

            if ((corruptedNodes == null) || (corruptedNodes.Count == 0))
                return result;

            foreach (LanguageElement corruptedNode in corruptedNodes)
            {
                // A corrupted file node gets no area; its range is stretched to the whole document
                // instead.
                if (corruptedNode.ElementType == LanguageElementType.File)
                    corruptedNode.SetRange(document.Range);
                else
                {
                    if (result.Count > 0)
                    {
                        IncrementalParseArea prevParseArea = result[result.Count - 1];
                        if (prevParseArea.Parent == corruptedNode.Parent)
                        {
                            int corruptedNodeIndex = corruptedNode.Parent.Nodes.IndexOf(corruptedNode);
                            if ((prevParseArea.StartNodeRemovingIndex <= corruptedNodeIndex) && (prevParseArea.EndNodeRemovingIndex >= corruptedNodeIndex))
                                continue; // Skip this corrupted node, beacuse it's included in the prev parse area
                        }
                    }
                
                    SourceRange updateRange = SourceRange.Empty;
                    LanguageElement parentNode;
                    LanguageElement startRemovingNode;
                    LanguageElement endRemovingNode;
                    int missingStartNodeCount = 0;
                    // The update range either covers the enclosing method or property content,
                    // when that member is not complex, or lies between the nearest intact previous
                    // and next siblings.
                    updateRange = GetUpdateRangeForCorruptedNode(corruptedNode, out parentNode, out startRemovingNode, out endRemovingNode, out missingStartNodeCount);
                    result.Add(new IncrementalParseArea(parentNode, updateRange, startRemovingNode, endRemovingNode, missingStartNodeCount));
                }

            }

            return result;
        }

        /// <summary>
        /// Treats a change as falling on whitespace when the one-character spans just before its
        /// start and just after its end both trim to empty. For example, a range from 5:10 to 5:14
        /// reads 5:9–5:10 and 5:14–5:15. A start offset of 1 or less, an empty range or a document
        /// that is not a TextDocument returns false.
        /// </summary>
        private bool ChangeIsOnSpace(IDocument document, SourceRange range)
        {
            TextDocument textDocument = document as TextDocument;
            if ((textDocument == null) || (range.IsEmpty))
                return false;
            SourcePoint start = range.Start;
            SourcePoint end = range.End;
            if (start.Offset <= 1)
                return false;

            string prevChar = document.GetText(start.Line, start.Offset - 1, start.Line, start.Offset);
            string nextChar = document.GetText(end.Line, end.Offset, end.Line, end.Offset + 1);

            if (prevChar != null)
                prevChar = prevChar.Trim();
            if (nextChar != null)
                nextChar = nextChar.Trim();

            return ((string.IsNullOrEmpty(prevChar)) && (string.IsNullOrEmpty(nextChar)));
        }

        /// <summary>
        /// Returns null when the change needs no work: an empty range or, when parseOnSpaces is
        /// false, a change surrounded by whitespace. Otherwise it finds the deepest node holding
        /// the change, lifts it to the scope to reparse, and sets doFullParse when there is no
        /// scope or the scope is the file node starting at or after the change. An empty update
        /// range also yields null.
        /// </summary>
        private IncrementalParseArea GetParseAreaForCustomeRange(IDocument document, LanguageElement fileNode, SourceRange range, bool parseOnSpaces, out bool doFullParse)
        {
            doFullParse = false;
            if ((range.IsEmpty) || ((parseOnSpaces == false) && (ChangeIsOnSpace(document, range))))
                return null;

            // A change not contained by the file node gives a null node here, which then leads to
            // a full parse through NeedParseFile.
            LanguageElement changedNode = GetChangedNode(fileNode, range);
            LanguageElement nodeToParse = GetParentElementForChange(changedNode, range);
            if (NeedParseFile(nodeToParse, range))
            {
                doFullParse = true;
                return null;
            }

            LanguageElement startNode;
            LanguageElement endNode;
            int missingStartNodeCount = 0;
            // GetUpdateRange may replace nodeToParse with an enclosing member or markup parent, so
            // the area is built with the adjusted scope.
            SourceRange updateRange = GetUpdateRange(ref nodeToParse, range, out startNode, out endNode, out missingStartNodeCount);
            if (updateRange.IsEmpty)
                return null;

            return new IncrementalParseArea(nodeToParse, updateRange, startNode, endNode, missingStartNodeCount);

        }

        /// <summary>
        /// Stops at the first range that requests a full parse and returns an empty list with
        /// doFullParse left true. Otherwise doFullParse ends false, and the list holds the non-null
        /// areas in the order of the ranges.
        /// </summary>
        private List<IncrementalParseArea> GetParseAreasForCustomRanges(IDocument document, LanguageElement fileNode, TextRange[] ranges, bool parseOnSpaces, out bool doFullParse)
        {
            doFullParse = false;
            List<IncrementalParseArea> result = new List<IncrementalParseArea>();
            int icount = ranges.Length;
            for (int i = 0; i < icount; i++)
            {
                SourceRange range = (SourceRange)ranges[i];
                IncrementalParseArea parseArea = GetParseAreaForCustomeRange(document, fileNode, range, parseOnSpaces, out doFullParse);
                if (doFullParse)
                {
                    result.Clear();
                    return result;
                }
                else if (parseArea != null)
                    result.Add(parseArea);
            }
            return result;
        }

        /// <summary>
        /// Insertions pass parseOnSpaces as true, so the whitespace test is not applied to them.
        /// </summary>
        private List<IncrementalParseArea> GetParseAreasForInsertions(IDocument document, LanguageElement fileNode, TextRange[] insertions, out bool doFullParse)
        {
            return GetParseAreasForCustomRanges(document, fileNode, insertions, true, out doFullParse);
        }

        /// <summary>
        /// Deletions pass parseOnSpaces as false, so a deletion whose neighbouring characters are
        /// both whitespace produces no area.
        /// </summary>
        private List<IncrementalParseArea> GetParseAreasForDeletions(IDocument document, LanguageElement fileNode, TextRange[] deletions, out bool doFullParse)
        {
            return GetParseAreasForCustomRanges(document, fileNode, deletions, false, out doFullParse);
        }

        /// <summary>
        /// Folds next into current when their parse ranges overlap, and returns true so the caller
        /// can drop next. Returns false when either area is null or one range ends before the
        /// other. When one range contains the other and its parent is reported as parenting the
        /// other's parent, the containing area wins. Intersecting areas under different parents
        /// throw, which Parse turns into a full parse. Areas under the same parent get the union
        /// range, the earlier start node and the later end node by removing index.
        /// </summary>
        private bool MergeParseAreas(IncrementalParseArea current, IncrementalParseArea next)
        {
            if ((current == null) || (next == null))
                return false;
            SourceRange currentRange = current.ParseRange;
            SourceRange nextRange = next.ParseRange;
            LanguageElement currentParent = current.Parent;
            LanguageElement nextParent = next.Parent;

            if (currentRange.EndsBefore(nextRange) || nextRange.EndsBefore(currentRange))
                return false; // ranges are not intersetced, skip it

            // Current already covers next, so returning true only lets the caller discard next.
            if (currentRange.Contains(nextRange) && nextParent.IsParentedBy(currentParent))
                return true; // current range already has this parse area in it, no need in update
            
            LanguageElement parentOfMergedArea;
            SourceRange mergedRange;
            LanguageElement startRemovingNode;
            LanguageElement endRemovingNode;
            // Current takes over next's parent, range and removing nodes.
            if (nextRange.Contains(currentRange) && currentParent.IsParentedBy(nextParent))
            {
                parentOfMergedArea = nextParent;
                mergedRange = nextRange;
                startRemovingNode = next.StartRemovingNode;
                endRemovingNode = next.EndRemovingNode;
            }
            // update current parsed area
            else
                if (current.Parent != next.Parent)
                throw new IncrementalParseFailsException("IncParser detected intersected parse areas in different parents.");
            else
            {
                // Parsing area should not happend to be in different parents
                parentOfMergedArea = currentParent;
                mergedRange = SourceRange.Union(currentRange, nextRange);
                // The smaller removing index marks the earlier sibling, so the merged area starts
                // removing wherever either area started first.
                startRemovingNode = (current.StartNodeRemovingIndex < next.StartNodeRemovingIndex) ? current.StartRemovingNode : next.StartRemovingNode;
                endRemovingNode = (current.EndNodeRemovingIndex > next.EndNodeRemovingIndex) ? current.EndRemovingNode : next.EndRemovingNode;
            }
            current.Init(parentOfMergedArea, mergedRange, startRemovingNode, endRemovingNode);

            return true;
        }

        private List<IncrementalParseArea> CombineParseAreas(List<IncrementalParseArea> deletionParseAreas, List<IncrementalParseArea> insertionParseAreas)
        {
            List<IncrementalParseArea> allParseAreas = new List<IncrementalParseArea>();
            allParseAreas.AddRange(deletionParseAreas);
            allParseAreas.AddRange(insertionParseAreas);

            List<IncrementalParseArea> compressedParseAreas = new List<IncrementalParseArea>();
            IncrementalParseArea current;
            IncrementalParseArea next;
            while (allParseAreas.Count > 0)
            {
                current = allParseAreas[0];
                bool mergedWithNext = false;
                for (int i = 1; i < allParseAreas.Count; i++)
                {
                    next = allParseAreas[i];
                    if (MergeParseAreas(current, next))
                    {
                        mergedWithNext = true;
                        allParseAreas.RemoveAt(i);
                        break;
                    }
                }
                if (!mergedWithNext)
                {
                    allParseAreas.RemoveAt(0);
                    compressedParseAreas.Add(current);
                }
            }

            return compressedParseAreas;
        }

        private void LogParseException(string messageText)
        {
            ParserLog.SendErrorWithStackTrace(messageText);
        }

        /// <summary>
        /// Builds a text report of the pending deletions and insertions, including each inserted
        /// range's current text. Parse calls it only when Testing is set.
        /// </summary>
        private string SaveChangesInfo(IDocument document)
        {
            string result = string.Empty;
            if (document == null)
                return result;
            TextRange[] deletions = GetDeletions(document);
            TextRange[] insertions = GetInsertions(document);

            if (deletions != null)
            {
                for (int i = 0; i < deletions.Length; i++)
                {
                    result += string.Format("Deletion in range {0} \r\n", deletions[i]);
                }
            }


            if (insertions != null)
            {
                for (int i = 0; i < insertions.Length; i++)
                {
                    SourceRange insertion = (SourceRange)insertions[i];
                    result += string.Format("Insertion in range {0}, text: {1} \r\n", insertion, document.GetText(insertion));
                }
            }
            return result;
        }

        /// <summary>
        /// Testing check: it clones the incrementally built tree, runs a full parse, clones again,
        /// and shows the recorded changes and the comparer's message when the two node lists
        /// differ. The document keeps the full-parse tree afterwards.
        /// </summary>
        private void CheckIncParserResult(IDocument document, string changesInfo)
        {
            LanguageElement fileNodeClone = document.FileNode.Clone() as LanguageElement;
            NodeList incParserNodes = fileNodeClone.Nodes;
            document.FullParse();
            LanguageElement fullParserfileNodeClone = document.FileNode.Clone() as LanguageElement;
            NodeList fullParserNodes = fullParserfileNodeClone.Nodes;
            string fullParserMessage;
            if (!LiteComparer.Compare(fullParserNodes, incParserNodes, out fullParserMessage))
            {
                if (!string.IsNullOrEmpty(changesInfo))
                    fullParserMessage = changesInfo + "\r\n" + fullParserMessage;
                MessageBox.Show(fullParserMessage);
            }
        }

        /// <summary>
        /// Used when Parse decides up front that incremental parsing cannot start. Besides the full
        /// parse, it drops the edit history and both static range caches so the next pass starts
        /// empty.
        /// </summary>
        private void PerformFullParse(IDocument document)
        {
            if (document == null)
                return;
            document.FullParse();
            // clear history, the full parse can leave a history of changes
            ClearChangeHistory(document);
            _ElementRanges.Clear();
            _BlockCodeRanges.Clear();
        }

        /// <summary>
        /// Discards any edit history recorded for the document.
        /// </summary>
        public void RemoveDocument(IDocument textDocument)
        {
            ClearChangeHistory(textDocument);
        }

        public void RemoveDocumentIfEmpty(IDocument document)
        {
        }

        public void TextChanged()
        {
        }

        public void CleanUpInternalData(AfterParseEventArgs e)
        {

        }

        public void DocumentClosing(IDocument document)
        {

        }

        /// <summary>
        /// Records an inserted range in the document's history for the next Parse; null documents
        /// and empty ranges are ignored.
        /// </summary>
        public void HandleInsertion(IDocument document, SourceRange insertion)
        {
            if ((document == null) || (insertion.IsEmpty))
                return;
            DocumentHistorySlice documentChanges = GetChangeHistory(document);
            if (documentChanges == null)
                return;
            documentChanges.Insert(insertion);
        }

        /// <summary>
        /// Records a deleted range in the same way. Parse later uses these ranges both to find
        /// nodes with broken ranges and to choose areas to reparse.
        /// </summary>
        public void HandleDeletion(IDocument document, SourceRange deletion)
        {
            if ((document == null) || (deletion.IsEmpty))
                return;
            DocumentHistorySlice documentChanges = GetChangeHistory(document);
            if (documentChanges == null)
                return;
            documentChanges.Delete(deletion);
        }

        /// <summary>
        /// True for TextDocuments whose language extension reports no incremental parsing support,
        /// or whose file node, read through FileNodeWithoutParse, is a header SourceFile. Other
        /// documents, including ones that are not TextDocuments, are left to the later checks.
        /// </summary>
        private bool ShouldPerformFullParseForDocument(IDocument document)
        {
            TextDocument textDocument = document as TextDocument;
            if (textDocument == null)
                return false;

            // Do not use incremental parser, if document want to do a full parsing
            if ((textDocument.LanguageExtension != null) && (!textDocument.LanguageExtension.SupportsIncrementalParsing))
                return true;

            // Do not use incremental parser for some file types
            SourceFile sourceFile = textDocument.FileNodeWithoutParse as SourceFile;
            if ((sourceFile != null) && (sourceFile.IsHeaderFile))
                return true;

            return false;
        }

        /// <summary>
        /// Decides, before any tree work, whether incremental parsing can start. A null document, a
        /// nested check of the same document, a document type excluded by
        /// ShouldPerformFullParseForDocument, a missing or childless file node, a corrupted
        /// top-level compiler directive, or a last parse that did not reach end of file all mean a
        /// full parse.
        /// </summary>
        private bool NeedPerformFullParse(IDocument document)
        {
            if (document == null)
                return true;
            try
            {
                // Case 166303: If rename operation points to another document, do full parse
                if (_DocumentIsBeingChecked == document)
                    return true;
                _DocumentIsBeingChecked = document;



                // Do not use incremental parser for some document types
                if (ShouldPerformFullParseForDocument(document))
                    return true;


                LanguageElement fileNode = document.FileNode;
                if ((fileNode == null) || (fileNode.NodeCount == 0))
                    return true;

                SourceFile sourceFile = fileNode as SourceFile;
                bool hasCorruptedCompilerDirectives = HasCorruptedCompilerDirectives(sourceFile);
                if (hasCorruptedCompilerDirectives)
                    return true;
                if (!document.Parser.LastParsingHasEOF)
                    return true;
                return false;
            }
            finally
            {
                // The finally block resets the marker on every return and on exceptions, so only
                // calls nested inside this check see it set.
                _DocumentIsBeingChecked = null;
            }
        }

        /// <summary>
        /// Runs one parse pass using the edits recorded since the last pass, and the steps must
        /// stay in this order. Areas are computed from the old tree and freshly cached ranges
        /// before RemoveDeletedRegions and area parsing modify the tree. Corrupted nodes are
        /// detached only after all areas are parsed, because the areas were built from nodes and
        /// sibling indices in the old tree. Validation runs last against the same range cache.
        /// </summary>
        public void Parse(IDocument document)
        {
            _LastParsingIsIncremental = true;
            // The language ID must be set before anything consults IsMarkupDocument, which the
            // content-range, update-range and deletion checks do.
            SetDocumentLanguageID(document);
            if (NeedPerformFullParse(document))
            {
                _LastParsingIsIncremental = false;
                PerformFullParse(document);
                return;
            }

            // Both caches start empty, so ranges are read from the current tree during this pass.
            _ElementRanges.Clear();
            _BlockCodeRanges.Clear();
            LanguageElement fileNode = document.FileNode;

            string changesInfo = "";
            if (Testing)
                changesInfo = SaveChangesInfo(document);

            bool doFullParse;
            // This flag stays false on the corrupted-node path, which never requests a full parse.
            bool deletionsNeedFullParse = false;
            TextRange[] deletions = GetDeletions(document);
            // Deletions are checked against the tree first. When any node has a broken range or a
            // deletion cutting its signature, areas come from those nodes, and the deletion-range
            // path with its possible full-parse request is skipped.
            LanguageElementCollection corruptedNodes = GetCorruptedNodes(fileNode, deletions);
            List<IncrementalParseArea> deletionParseAreas = null;
            if ((corruptedNodes != null) && (corruptedNodes.Count > 0))
            {
                deletionParseAreas = GetParseAreasForCorruptedNodes(document, corruptedNodes);
            }
            else
                deletionParseAreas = GetParseAreasForDeletions(document, fileNode, deletions, out deletionsNeedFullParse);

            TextRange[] insertions = GetInsertions(document);
            // A full-parse request from either the deletion pass or the insertion pass is honoured.
            List<IncrementalParseArea> insertionParseAreas = GetParseAreasForInsertions(document, fileNode, insertions, out doFullParse);
            // Here the full parse is called directly; history and caches are still cleared at the
            // end of this method.
            if (doFullParse || deletionsNeedFullParse)
            {
                _LastParsingIsIncremental = false;
                document.FullParse();
            }
            else
            {
                try
                {
                    // Parse actions should be combined and called in correct order
                    List<IncrementalParseArea> parseAreas = CombineParseAreas(deletionParseAreas, insertionParseAreas);

                    // The span covering all deletions is handed to RemoveCorruptedRegions before
                    // any area is reparsed.
                    RemoveDeletedRegions(fileNode, deletions);

                    int parseAreasCount = parseAreas.Count;
                    for (int i = 0; i < parseAreasCount; i++)
                    {
                        IncrementalParseArea area = parseAreas[i];
                        // isLastArea is true only for the final area in the combined list.
                        bool isLastArea = (i == (parseAreasCount - 1));
                        area.Parse(document, _ElementRanges, isLastArea);
                    }

                    // Update range for SourceFile element
                    SourceRange fileRange = new SourceRange(1, 1, document.Range.End.Line, document.Range.End.Offset + 1);
                    if (fileRange != fileNode.Range)
                    {
                        fileNode.ClearHistory();
                        fileNode.SetRange(fileRange);
                    }


                    // Remove corrupted nodes from old tree
                    RemoveCorruptedNodes(corruptedNodes);

                    // Validate correctness of parse result
                    foreach (IncrementalParseArea area in parseAreas)
                    {
                        // Any area reporting errors against the cached ranges throws, and the
                        // catch below turns that into a full parse.
                        if (area.HasParseErrors(_ElementRanges))
                            throw new IncrementalParseFailsException("Parse result validation fails");
                    }

                    // In testing, the incremental tree is compared with a full parse, which then
                    // replaces it.
                    if (Testing)
                        CheckIncParserResult(document, changesInfo);
                }
                catch (System.Exception ex)
                {
                    // Every exception, including the validation failure and the different-parent
                    // merge error, ends in a full parse that rebuilds the tree from the text.
                    ParserLog.SendException("Incremental parser fails, performing full parse", ex);
                    // Marks the pass as not incremental when the incremental attempt throws.
                    _LastParsingIsIncremental = false;
                    document.FullParse();
                    if (Testing)
                        MessageBox.Show("Full parse was done");
                }
            }

            // Cleared on every outcome, so edits already reflected in the tree are not replayed in
            // the next pass.
            ClearChangeHistory(document);
            _ElementRanges.Clear();
            _BlockCodeRanges.Clear();
        }

        /// <summary>
        /// Static, so it reports the outcome of the most recent Parse on any instance.
        /// </summary>
        public static bool LastParsingIsIncremental
        {
            get { return _LastParsingIsIncremental; }
        }

        /// <summary>
        /// When set, Parse collects a change report and compares each incremental result with a
        /// full parse, showing message boxes.
        /// </summary>
        internal static bool Testing = false;
        /// <summary>
        /// Caches each element's range the first time GetRange reads it in a pass; later reads in
        /// the same pass return the stored entry rather than asking the element again. Parse clears
        /// it at the start and end of a pass, and passes it to IncrementalParseArea for parsing and
        /// validation.
        /// </summary>
        private static Hashtable _ElementRanges = new Hashtable();
        /// <summary>
        /// Caches DelimiterCapableBlock.BlockCodeRange values, keyed by block, in the same way.
        /// </summary>
        private static Hashtable _BlockCodeRanges = new Hashtable();

        #region General

        /// <summary>
        /// Leaves the previous language ID in place when the document is not a TextDocument or has
        /// no language extension.
        /// </summary>
        private static void SetDocumentLanguageID(IDocument document)
        {
            TextDocument textDocument = document as TextDocument;
            if ((textDocument == null) || (textDocument.LanguageExtension == null))
                return;
            _DocumentLanguageID = textDocument.LanguageExtension.LanguageID;
        }

        /// <summary>
        /// True for HTML or XAML language IDs; it switches content ranges, update ranges and
        /// deletion checks to markup rules.
        /// </summary>
        private static bool IsMarkupDocument
        {
            get { return (IsHtmlDocument || IsXamlDocument); }
        }

        private static bool IsHtmlDocument
        {
            get { return ParserServices.LanguageService.IsHtmlLanguage(_DocumentLanguageID); }
        }
        private static bool IsXamlDocument
        {
            get { return ParserServices.LanguageService.IsXAMLLanguage(_DocumentLanguageID); }
        }

        /// <summary>
        /// Climbs from the element past detail nodes to the first element, itself included, that is
        /// not one; returns null if the chain runs out.
        /// </summary>
        private static LanguageElement GetValidParent(LanguageElement parentElement)
        {
            if (parentElement == null)
                return null;
            LanguageElement result = parentElement;
            while ((result != null) && (result.IsDetailNode))
                result = result.Parent;

            return result;
        }
        private static SourceRange GetCommonRange(IList list, int startIndex, int endIndex)
        {
            if ((list == null) || (startIndex < 0) || (endIndex < 0))
                return SourceRange.Empty;

            SourcePoint startPt = SourcePoint.Empty;
            for (int i = startIndex; i <= endIndex; i++)
            {
                LanguageElement element = list[i] as LanguageElement;
                if (element != null)
                {
                    SourceRange range = GetRange(element);
                    if (IsCorruptedRange(range))
                        continue;
                    startPt = range.Start;
                    break;
                }
            }

            SourcePoint endPt = SourcePoint.Empty;
            for (int i = endIndex; i >= startIndex; i--)
            {
                LanguageElement element = list[i] as LanguageElement;
                if (element != null)
                {
                    SourceRange range = GetRange(element);
                    if (IsCorruptedRange(range))
                        continue;
                    endPt = range.End;
                    break;
                }
            }

            if ((startPt.IsEmpty) || (endPt.IsEmpty))
                return SourceRange.Empty;
            
            return new SourceRange(startPt, endPt);
        }
        /// <summary>
        /// Returns the range whose text is reparsed inside a parent. In markup it is an
        /// HtmlElement's inner range when intact, otherwise the element range. For a code
        /// DelimiterCapableBlock, a single-line block uses the text from the end of its opening
        /// delimiter to the start of its closing one. Other blocks run from the cached block code
        /// start to the closing delimiter. A corrupted result falls back to the block code range,
        /// then to the element range.
        /// </summary>
        private static SourceRange GetContentRange(LanguageElement parent)
        {
            if (IsMarkupDocument)
            {
                if ((parent is HtmlElement) && (!IsCorruptedRange((parent as HtmlElement).InnerRange)))
                    return (parent as HtmlElement).InnerRange;
                return GetRange(parent); 
            }

            DelimiterCapableBlock block = parent as DelimiterCapableBlock;
            if (block == null)
                return GetRange(parent);
            SourceRange blockRange = GetBlockCodeRange(block);
            SourceRange contentRange = new SourceRange(block.BlockStart.End, block.BlockEnd.Start);
            if (block.BlockType != DelimiterBlockType.SingleLine)
                contentRange = new SourceRange(blockRange.Start, block.BlockEnd.Start);

            if (IsCorruptedRange(contentRange))
                contentRange = blockRange;
            if (IsCorruptedRange(contentRange))
                contentRange = GetRange(parent); // use default range

            return contentRange;
        }
        /// <summary>
        /// A point is bad when its line or offset is below 1, so positions count from 1:1.
        /// </summary>
        private static bool IsBadPoint(SourcePoint point)
        {
            return ((point.Line < 1) || (point.Offset < 1));
        }

        #endregion

        #region Corrupted nodes

        /// <summary>
        /// Walks the tree depth-first in document order. It adds elements that have a bad endpoint,
        /// or that hold the deletion start or end in their signature, meaning outside their body
        /// and before their first child. Affected elements with intact signatures are descended
        /// into, and unaffected ones are skipped. The first element starting after the deletion end
        /// sets aborted, which stops the traversal because siblings are taken in position order.
        /// </summary>
        private static void CheckForCorruption(LanguageElementCollection corruptedElements, LanguageElement element, SourceRange deletion, ref bool aborted)
        {
            if ((aborted) || (element == null))
                return;
            if (corruptedElements.Contains(element))
                return;

            SourceRange elementRange = GetRange(element);

            // the element is completely corrupted, mark it and skip checking its children
            if (IsCorruptedRange(elementRange))
            {
                // Its children are not examined, since removing the element removes them with it.
                corruptedElements.Add(element);
                return;
            }

            // checking its children, but before we need do several checks:
            // if the element is not affected by the change, no need in checking its childem.

            bool isAffected = IsAffectedByChange(elementRange, deletion);
            if (!isAffected)
            {
                // if we are passed deletion for this element, abort process
                if (elementRange.Start > deletion.End)
                    aborted = true;
                return;
            }

            // if the deletion start within the element but does not within its children,
            // it's the case when this element is corrupted.

            bool isCorrupted = SignatureIsCorrupted(deletion.Start, element) || SignatureIsCorrupted(deletion.End, element);
            if (isCorrupted)
            {
                corruptedElements.Add(element);
                return;
            }


            CheckForCoruptionInList(corruptedElements, element.Nodes, deletion, ref aborted);
        }
        /// <summary>
        /// The point lies in the element's cached range but, by DeletionIsInsideNodes, not in its
        /// body.
        /// </summary>
        private static bool SignatureIsCorrupted(SourcePoint deletionStart, LanguageElement element)
        {
            return GetRange(element).Contains(deletionStart) && (!DeletionIsInsideNodes(element, deletionStart));
        }
        /// <summary>
        /// Starts at the last intact child ending at or before the deletion start, or at index 0
        /// when none is found, so children wholly before the deletion are skipped. The loop stops
        /// as soon as a child sets aborted.
        /// </summary>
        private static void CheckForCoruptionInList(LanguageElementCollection corruptedElements, IList nodes, SourceRange deletion, ref bool aborted)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return;
            int startIndex = GetNodeIndexBeforePoint(nodes, deletion.Start, false);
            if (startIndex < 0)
                startIndex = 0;
            int iCount = nodes.Count;
            for (int i = startIndex; i < iCount; i++)
            {
                CheckForCorruption(corruptedElements, nodes[i] as LanguageElement, deletion, ref aborted);
                if (aborted)
                    break;
            }
        }
        /// <summary>
        /// Uses one span covering all deletions, so everything between the first and last deletion
        /// is checked; a null or empty deletion list adds nothing.
        /// </summary>
        private static void CollectCorruptedNodes(LanguageElementCollection corruptedNodes, LanguageElement rootNode, TextRange[] deletions)
        {
            SourceRange deletion = Union(deletions);
            if (deletion.IsEmpty)
                return;
            bool aborted = false;
            CheckForCorruption(corruptedNodes, rootNode, deletion, ref aborted);
        }

        #endregion
        #region Changed nodes

        /// <summary>
        /// Scans children from the one before the change start and returns the first non-null
        /// result, stopping once a child starting after the change end sets aborted.
        /// </summary>
        private static LanguageElement GetChangedNodeInList(IList nodes, SourceRange change, ref bool aborted)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return null;
            int startIndex = GetNodeIndexBeforePoint(nodes, change.Start, false);
            if (startIndex < 0)
                startIndex = 0;

            int iCount = nodes.Count;
            for (int i = startIndex; i < iCount; i++)
            {
                LanguageElement changedScope = GetChangedNode(nodes[i] as LanguageElement, change, ref aborted);
                if (changedScope != null)
                    return changedScope;
                if (aborted)
                    break;
            }

            return null;
        }

        /// <summary>
        /// Returns the deepest intact element whose cached range contains the whole change,
        /// stopping early at an element whose signature holds the change start. Corrupted elements
        /// and elements not containing the change give null, and an element starting after the
        /// change end also sets aborted.
        /// </summary>
        private static LanguageElement GetChangedNode(LanguageElement element, SourceRange change, ref bool aborted)
        {
            if ((element == null) || (aborted))
                return null;
            SourceRange scopeRange = GetRange(element);
            if (IsCorruptedRange(scopeRange))
                return null;

            if (!scopeRange.Contains(change))
            {
                if (scopeRange.Start > change.End)
                    aborted = true; // change is already processed
                return null;
            }

            bool isCorrupted = SignatureIsCorrupted(change.Start, element);
            if (isCorrupted)
                return element;


            LanguageElement changed = GetChangedNodeInList(element.Nodes, change, ref aborted);
            if (changed != null)
                return changed;
            // No child holds the whole change, so this element is the innermost scope; a change
            // spanning two sibling members resolves to their common parent.
            return element;
        }

        private static LanguageElement GetChangedNode_Old(LanguageElement scope, SourceRange change, ref bool aborted)
        {
            if ((scope == null) || (aborted))
                return null;
            SourceRange scopeRange = GetRange(scope);
            if (!scopeRange.Contains(change))
            {
                // if it's a support element, just return it
                if (scope.ElementType == LanguageElementType.File)
                    return scope;

                if (scopeRange.Start > change.End)
                    aborted = true; // change is already processed
                return null;
            }

            NodesCheck check = delegate(IList list, int startIndex, int endIndex)
                {
                    SourceRange commonRange = GetCommonRange(list, startIndex, endIndex);
                    return ((!commonRange.IsEmpty) && commonRange.Contains(change));
                };

            return GetNode(scope, check);
        }
        private static LanguageElement GetDeletionHolder(LanguageElement rootNode, SourceRange deletion, out bool holderIsCorrupted)
        {
            holderIsCorrupted = false;
            LanguageElement startNodeParent = GetValidParent(rootNode.GetNodeAt(deletion.Start));
            LanguageElement endNodeParent = GetValidParent(rootNode.GetNodeAt(deletion.End));
            if (startNodeParent == null)
                return rootNode;

            // if deletion started and ended at the same parent node,
            // the result node is the parent
            if ((startNodeParent == endNodeParent) || (!NextSiblingIsCorrupted(startNodeParent)))
            {
                holderIsCorrupted = !DeletionIsInsideNodes(startNodeParent, deletion.Start);
                return startNodeParent;
            }

            // deletion started in one node and ended up in another.
            // It's needed to go down one level and try again
            return GetValidParent(startNodeParent.Parent);
        }
        private static bool NextSiblingIsCorrupted(LanguageElement deletionStart)
        {
            LanguageElement nextSibling = deletionStart.NextSibling;
            if (nextSibling == null)
                return false;
            if ((IsCorruptedNode(nextSibling)) || (IsDeletedNode(nextSibling)))
                return true;
            return false;
        }
        /// <summary>
        /// Same test as IsCorruptedRange: either endpoint is bad.
        /// </summary>
        private static bool RangeIsCorrupted(SourceRange range)
        {
            return IsBadPoint(range.Start) || IsBadPoint(range.End);
        }
        private static bool RangeIsDeleted(SourceRange range)
        {
            return IsBadPoint(range.Start) && IsBadPoint(range.End);
        }
        /// <summary>
        /// Decides whether a point falls in an element's body rather than its signature, and the
        /// file node always counts as body. In code, an element without a usable delimited block
        /// returns false, and a point inside the block range returns true. Otherwise, and always in
        /// markup, the point counts as inside only when it lies after the first child's cached
        /// start; an element with no children returns false.
        /// </summary>
        private static bool DeletionIsInsideNodes(LanguageElement scope, SourcePoint deletion)
        {
            if (scope.ElementType == LanguageElementType.File)
                return true;

            if (!IsMarkupDocument)
            {
                DelimiterCapableBlock block = scope as DelimiterCapableBlock;
                SourceRange blockRange = ((block != null) && block.HasDelimitedBlock) ? block.BlockRange : SourceRange.Empty;
                if ((blockRange.IsEmpty) || RangeIsCorrupted(blockRange))
                    return false;
                if (blockRange.Contains(deletion))
                    return true;	// deletion is within curly braces
            }

            // try nodes
            if (scope.NodeCount == 0)
                return false;
            LanguageElement startNode = scope.Nodes[0] as LanguageElement;
            SourceRange startNodeRange = GetRange(startNode);
            if (deletion > startNodeRange.Start)
                return true;
            return false;
        }
        /// <summary>
        /// Skips corrupted siblings and, unless checkSupportElements is true, SupportElement
        /// siblings; returns null when none remain.
        /// </summary>
        private static LanguageElement GetNextNonCorruptedSibling(LanguageElement element, bool checkSupportElements)
        {
            LanguageElement nextSibling = element.NextSibling;
            // check next siblings of the parent node
            while ((nextSibling != null) && ((IsCorruptedNode(nextSibling)) || ((!checkSupportElements) && (nextSibling is SupportElement))))
                nextSibling = nextSibling.NextSibling;
            return nextSibling;
        }
        /// <summary>
        /// Mirror of GetNextNonCorruptedSibling, walking toward the start of the sibling list.
        /// </summary>
        private static LanguageElement GetPreviousNonCorruptedSibling(LanguageElement element, bool checkSupportElements)
        {
            LanguageElement prevSibling = element.PreviousSibling;
            // check previous siblings of the parent node
            while ((prevSibling != null) && ((IsCorruptedNode(prevSibling)) || ((!checkSupportElements) && (prevSibling is SupportElement))))
                prevSibling = prevSibling.PreviousSibling;
            return prevSibling;
        }
        /// <summary>
        /// Returns -1 for a null or empty list; otherwise it bisects the whole list.
        /// </summary>
        private static int GetIndex(IList nodes, NodesCheck check)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return -1;
            return GetIndex(nodes, 0, nodes.Count - 1, check);
        }
        /// <summary>
        /// Bisects the index range with a check over sub-ranges. It recurses into the left half if
        /// that passes, otherwise into the right half, and otherwise tests the pair straddling the
        /// middle, returning middleIndex when the point falls in the gap between them. With five
        /// nodes and a check matching only node 3, half 0-2 fails and half 3-4 passes, then 3-3
        /// passes and 3 is returned.
        /// </summary>
        private static int GetIndex(IList nodes, int startIndex, int endIndex, NodesCheck check)
        {
            if (startIndex == endIndex)
            {
                if (check(nodes, startIndex, endIndex))
                    return startIndex;
                return -1;
            }

            int middleIndex = startIndex + (endIndex - startIndex) / 2;
            if (check(nodes, startIndex, middleIndex))
                return GetIndex(nodes, startIndex, middleIndex, check);
            if (check(nodes, middleIndex + 1, endIndex))
                return GetIndex(nodes, middleIndex + 1, endIndex, check);
            if (check(nodes, middleIndex, middleIndex + 1))
                return middleIndex;
            return -1;
        }

        /// <summary>
        /// The check passes when the span from the first node's start to the last node's end
        /// contains the point. A span with a bad endpoint also passes, steering the search into
        /// that half. The result only gives a starting index, from which GetNodeIndexBeforePoint
        /// and GetNodeIndexAfterPoint walk.
        /// </summary>
        private static int GetIndex(IList nodes, SourcePoint point)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return -1;

            NodesCheck check = delegate(IList list, int startIndex, int endIndex)
            {
                LanguageElement start = list[startIndex] as LanguageElement;
                LanguageElement end = list[endIndex] as LanguageElement;
                SourceRange startRange = GetRange(start);
                SourceRange endRange = GetRange(end);
                SourceRange range = new SourceRange(startRange.Start, endRange.End);
                if (IsBadPoint(range.Start) || IsBadPoint(range.End))
                    return true; // try simple calculation

                return (!range.IsEmpty) && range.Contains(point);
            };

            return GetIndex(nodes, check);
        }

        private static int GetNodeIndexBeforePoint(IList nodes, SourcePoint point, bool checkSupportElements)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return -1;

            // get any index of the node containing the point
            int index = GetIndex(nodes, point);
            if (index < 0)
            {
                // not found, means that the point is between nodes or outside the collection

                // check the last node
                int lastIndex = nodes.Count - 1;
                LanguageElement lastNode = nodes[lastIndex] as LanguageElement;
                SourceRange lastRange = GetRange(lastNode);
                if (lastRange.End <= point)
                    index = lastIndex;
                else
                    return -1;
            }

            // find the node before the point, (but not corrupted)
            // the previously found node could not be the one
            LanguageElement node = nodes[index] as LanguageElement;
            if (node != null)
            {
                while (index >= 0)
                {
                    LanguageElement child = nodes[index] as LanguageElement;
                    if ((child == null) || ((!checkSupportElements) && (child is SupportElement)))
                    {
                        --index;
                        continue;
                    }

                    if ((!IsCorruptedNode(child)) && (child.Range.End <= point))
                        return index;

                    --index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Mirror image: returns the first usable child starting at or after the point, or -1, and
        /// falls back to index 0 only when the first child starts at or after the point. For the
        /// same children and point, index 1 starts before the point, so 2 is returned.
        /// </summary>
        private static int GetNodeIndexAfterPoint(IList nodes, SourcePoint point, bool checkSupportElements)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return -1;

            // get any index of the node containing the point
            int index = GetIndex(nodes, point);
            if (index < 0)
            {
                // not found, means that the point is between nodes or outside the collection

                // check the first node
                LanguageElement firstNode = nodes[0] as LanguageElement;
                if (GetRange(firstNode).Start >= point)
                    index = 0;
                else
                    return -1;
            }

            // find the node after the point, (but not corrupted)
            // the previously found node could not be the one
            LanguageElement node = nodes[index] as LanguageElement;
            if (node != null)
            {
                int count = nodes.Count;
                while (index <= count - 1)
                {
                    LanguageElement child = nodes[index] as LanguageElement;
                    if ((child == null) || ((!checkSupportElements) && (child is SupportElement)))
                    {
                        ++index;
                        continue;
                    }

                    if ((!IsCorruptedNode(child)) && (child.Range.Start >= point))
                        return index;

                    ++index;
                }
            }

            return -1;
        }

        private static LanguageElement GetNode(LanguageElement scope, NodesCheck check)
        {
            if (scope == null)
                return null;
            NodeList nodes = scope.Nodes;
            if (nodes == null)
                return scope;
            int index = GetIndex(nodes, check);
            if (index < 0)
                return scope;
            return GetNode(scope.Nodes[index] as LanguageElement, check);
        }

        /// <summary>
        /// Null when the parent is null or no qualifying child ends at or before the point.
        /// </summary>
        private static LanguageElement GetPreviousNode(LanguageElement parent, SourcePoint point, bool checkSupportElements)
        {
            if (parent == null)
                return null;

            IList nodes = parent.Nodes;
            int index = GetNodeIndexBeforePoint(nodes, point, checkSupportElements);
            if (index < 0)
                return null;
            return nodes[index] as LanguageElement;
        }
        /// <summary>
        /// Null when the parent is null or no qualifying child starts at or after the point.
        /// </summary>
        private static LanguageElement GetNextNode(LanguageElement parent, SourcePoint point, bool checkSupportElements)
        {
            if (parent == null)
                return null;

            IList nodes = parent.Nodes;
            int index = GetNodeIndexAfterPoint(nodes, point, checkSupportElements);
            if (index < 0)
                return null;
            return nodes[index] as LanguageElement;
        }

        #endregion

        #region Elements ranges

        /// <summary>
        /// Reads through the static cache, so a range first seen in the current pass is what later
        /// calls get.
        /// </summary>
        private static SourceRange GetRange(LanguageElement element)
        {
            return GetRange(_ElementRanges, element);
        }
        private static SourceRange GetBlockCodeRange(DelimiterCapableBlock block)
        {
            return GetBlockCodeRange(_BlockCodeRanges, block);
        }

        /// <summary>
        /// A null table reads the element's Range directly. Otherwise the first read stores the
        /// range under the element and later reads return that entry. A null element gives
        /// SourceRange.Empty and is not stored.
        /// </summary>
        public static SourceRange GetRange(Hashtable elementRanges, LanguageElement element)
        {
            if (element == null)
                return SourceRange.Empty;
            if (elementRanges == null)
                return element.Range;

            object rangeObj = elementRanges[element];
            if (rangeObj != null)
                return (SourceRange)rangeObj;
            SourceRange range = element.Range;
            elementRanges.Add(element, range);
            return range;
        }

        /// <summary>
        /// Parse keeps these entries in _BlockCodeRanges, apart from element ranges, because both
        /// tables are keyed by the element object and a shared table would hold two values for one
        /// block key.
        /// </summary>
        public static SourceRange GetBlockCodeRange(Hashtable elementRanges, DelimiterCapableBlock block)
        {
            if (block == null)
                return SourceRange.Empty;
            if (elementRanges == null)
                return block.BlockCodeRange;

            object rangeObj = elementRanges[block];
            if (rangeObj != null)
                return (SourceRange)rangeObj;
            SourceRange range = block.BlockCodeRange;
            elementRanges.Add(block, range);
            return range;
        }

        #endregion

        /// <summary>
        /// Folds the ranges into one SourceRange with SourceRange.Union, so separate ranges yield a
        /// single span that also covers the text between them. Null or empty input gives
        /// SourceRange.Empty.
        /// </summary>
        public static SourceRange Union(TextRange[] ranges)
        {
            if ((ranges == null) || (ranges.Length == 0))
                return SourceRange.Empty;
            SourceRange union = (SourceRange)ranges[0];
            for (int i = 1; i < ranges.Length; i++)
            {
                union = SourceRange.Union(union, (SourceRange)ranges[i]);
            }
            return union;
        }
        /// <summary>
        /// Deleted means both endpoints are bad, while IsCorruptedNode needs only one; both read
        /// the cached range.
        /// </summary>
        public static bool IsDeletedNode(LanguageElement element)
        {
            if (element == null)
                return false;
            SourceRange range = GetRange(element);
            return (IsBadPoint(range.Start) && (IsBadPoint(range.End)));
        }

        public static bool IsCorruptedRange(SourceRange range)
        {
            return (IsBadPoint(range.Start) || (IsBadPoint(range.End)));
        }

        public static bool IsCorruptedNode(LanguageElement element)
        {
            if (element == null)
                return false;
            SourceRange range = GetRange(element);
            return IsCorruptedRange(range);
        }

        /// <summary>
        /// Inclusive overlap test: a range 5:1-8:3 is affected by a change 8:3-9:1 because the
        /// change starts exactly at its end. An empty range or change is never affected.
        /// </summary>
        public static bool IsAffectedByChange(SourceRange range, SourceRange change)
        {
            if ((range.IsEmpty) || (change.IsEmpty))
                return false;
            return ((change.End >= range.Start) && (change.Start <= range.End));
        }

        /// <summary>
        /// The result collection holds parts of tree to be removed
        /// </summary>
        /// <param name="rootNode">root node of tested tree</param>
        /// <param name="deletions">deletion ranges</param>
        /// <returns>List of deleted nodes</returns>
        public static LanguageElementCollection GetCorruptedNodes(LanguageElement rootNode, TextRange[] deletions)
        {
            // A null root gives null rather than an empty collection; Parse tests for both.
            if (rootNode == null)
                return null;
            LanguageElementCollection corruptedNodes = new LanguageElementCollection();
            CollectCorruptedNodes(corruptedNodes, rootNode, deletions);
            return corruptedNodes;
        }

        /// <summary>
        /// Search parse scope content of which should be reparsed
        /// </summary>
        /// <param name="scope">scope for searching changed node</param>
        /// <param name="change">change</param>
        /// <returns>New parse scope</returns>
        public static LanguageElement GetChangedNode(LanguageElement scope, SourceRange change)
        {
            // The abort flag matters only inside the recursion, so a local flag starts the search
            // at the given scope.
            bool dummy = false;
            return GetChangedNode(scope, change, ref dummy);
        }

        private static bool IsChangedConstructorInitializerOutOfBlock(LanguageElement changedElement, SourceRange changeRange)
        {
            // True only for a ConstructorInitializer whose parent has a delimited block that does
            // not contain the change.
            if (!(changedElement is ConstructorInitializer))
                return false;
            LanguageElement initializerParent = changedElement.Parent;
            if (initializerParent == null)
                return false;
            DelimiterCapableBlock block = initializerParent as DelimiterCapableBlock;
            SourceRange blockRange = ((block != null) && block.HasDelimitedBlock) ? block.BlockRange : SourceRange.Empty;
            if (blockRange.IsEmpty)
                return false;

            return !blockRange.Contains(changeRange);
        }
        /// <summary>
        /// Get scope for the specified change
        /// </summary>
        /// <param name="changedElement">Element, that holds the change</param>
        /// <param name="changeRange">The change</param>
        /// <returns>Element to parse</returns>
        public static LanguageElement GetParentElementForChange(LanguageElement changedElement, SourceRange changeRange)
        {
            // Picks the scope whose content is reparsed. A SourceFile is returned as is. The
            // changed element itself is chosen when its intact delimited block contains the whole
            // change. A constructor initializer changed outside its parent's block moves to the
            // grandparent, and anything else moves to the parent. Each result except the
            // SourceFile is then lifted past detail nodes.
            if (changedElement == null)
                return null;
            if (changedElement is SourceFile)
                return changedElement;
            LanguageElement parent = changedElement.Parent;
            if (IsChangedConstructorInitializerOutOfBlock(changedElement, changeRange))
                return GetValidParent(parent.Parent);

            DelimiterCapableBlock block = changedElement as DelimiterCapableBlock;
            if ((block != null) && (!RangeIsCorrupted(block.BlockRange)))
            {
                if (block.BlockRange.Contains(changeRange))
                    parent = changedElement;
            }

            return GetValidParent(parent);
        }

        public static int GetFirstRemovingNode(LanguageElement parent, SourceRange updateRange)
        {
            int count = parent.NodeCount;
            if (count == 0)
                return count;
            LanguageElement firstChild = parent.Nodes[0] as LanguageElement;
            if (updateRange.End <= firstChild.Range.Start)
                return count;
            if (updateRange.Start <= firstChild.Range.Start)
                return 0;

            SourceRange prevChildRange = SourceRange.Empty;
            SourceRange childRange = SourceRange.Empty;
            SourceRange betweenRange = SourceRange.Empty;
            LanguageElement child = null;
            LanguageElement prevChild = null;
            for (int i = 1; i < count; i++)
            {
                child = parent.Nodes[i] as LanguageElement;
                prevChild = parent.Nodes[i - 1] as LanguageElement;

                childRange = GetRange(child);
                prevChildRange = GetRange(prevChild);

                betweenRange = new SourceRange(prevChildRange.Start, childRange.Start);
                if (betweenRange.Contains(updateRange))
                    return count;
                if (betweenRange.Contains(updateRange.Start))
                    return i;
            }

            return count;
        }

        public static int GetLastRemovingNode(LanguageElement parent, SourceRange updateRange)
        {
            int count = parent.NodeCount;
            if (count == 0)
                return count;
            LanguageElement lastChild = parent.Nodes[count - 1] as LanguageElement;
            if (updateRange.Start >= lastChild.Range.End)
                return count;
            if (updateRange.End >= lastChild.Range.End)
                return count - 1;
            LanguageElement firstChild = parent.Nodes[0] as LanguageElement;
            if (updateRange.End <= firstChild.Range.End)
                return 0;

            SourceRange prevChildRange = SourceRange.Empty;
            SourceRange childRange = SourceRange.Empty;
            SourceRange betweenRange = SourceRange.Empty;
            LanguageElement child = null;
            LanguageElement prevChild = null;
            for (int i = 1; i < count; i++)
            {
                child = parent.Nodes[i] as LanguageElement;
                prevChild = parent.Nodes[i - 1] as LanguageElement;

                childRange = child.Range;
                prevChildRange = prevChild.Range;

                betweenRange = new SourceRange(prevChildRange.Start, childRange.End);
                if (betweenRange.Contains(updateRange))
                    return i;
                if (betweenRange.Contains(updateRange.End))
                    return i;
            }

            return count;
        }

        /// <summary>
        /// With checkScope true the scope itself may be the result; otherwise the search starts at
        /// its parent. Returns the nearest Method or Property, or null.
        /// </summary>
        private static DelimiterCapableBlock GetParentMethodOrProperty(LanguageElement scope, bool checkScope)
        {
            if (checkScope)
            {
                if ((scope is Method) || (scope is Property))
                    return scope as DelimiterCapableBlock;
            }

            for (LanguageElement element = scope.Parent; element != null; element = element.Parent)
            {
                if ((element is Method) || (element is Property))
                    return element as DelimiterCapableBlock;
            }
            return null;
        }
        /// <summary>
        /// A member counts as complex when its cached block code range is empty or spans more than
        /// 300 lines. A complex member is not reparsed whole; the update range is narrowed to the
        /// siblings around the change instead.
        /// </summary>
        private static bool MemberIsComplex(DelimiterCapableBlock member)
        {
            if (member == null)
                return false;
            SourceRange blockRange = GetBlockCodeRange(member);

            return ((blockRange.IsEmpty) || (blockRange.LineCount > 300));
        }


        /// <summary>
        /// Returns the member's content range as the update range. For constructors, the start and
        /// end nodes are the first and last children lying wholly inside that range, and
        /// missingStartNodeCount counts the children skipped before the first one; children a, b, c
        /// and d with only c and d inside give start c, end d and a count of 2. Other members use
        /// their first and last child, or null when they have none.
        /// </summary>
        private static SourceRange GetUpdateRangeForMemberContent(LanguageElement member, out LanguageElement startNode, out LanguageElement endNode, out int missingStartNodeCount)
        {
            SourceRange memberContent = GetContentRange(member);

            Method method = member as Method;
            missingStartNodeCount = 0;
            if ((method != null) && (method.MethodType == MethodTypeEnum.Constructor))
            {
                startNode = GetFirstNodeInRange(member, memberContent, out missingStartNodeCount);
                endNode = GetLastNodeInRange(member, memberContent);
            }
            else
            {
                int count = member.NodeCount;
                startNode = (count != 0) ? member.Nodes[0] as LanguageElement : null;
                endNode = (count != 0) ? member.Nodes[count - 1] as LanguageElement : null;
            }

            return memberContent;
        }

        /// <summary>
        /// A node with an empty cached range is never counted as inside.
        /// </summary>
        private static bool IsNodeInRange(LanguageElement node, SourceRange range)
        {
            SourceRange nodeRange = GetRange(node);
            if ((nodeRange.IsEmpty) || (!range.Contains(nodeRange)))
                return false;
            return true;
        }
        /// <summary>
        /// Scans from the last child backwards and returns the first one wholly inside the range,
        /// or null.
        /// </summary>
        public static LanguageElement GetLastNodeInRange(LanguageElement member, SourceRange range)
        {
            if ((member == null) || (range.IsEmpty))
                return null;
            int count = member.NodeCount;
            if (count == 0)
                return null;
            for (int i = count - 1; i >= 0; i--)
            {
                LanguageElement node = member.Nodes[i] as LanguageElement;
                if (IsNodeInRange(node, range))
                    return node;
            }
            return null;
        }

        /// <summary>
        /// missingStartNodeCount ends as the number of children checked before the match, or as
        /// NodeCount when no child fits and null is returned.
        /// </summary>
        public static LanguageElement GetFirstNodeInRange(LanguageElement member, SourceRange range, out int missingStartNodeCount)
        {
            missingStartNodeCount = 0;
            if ((member == null) || (range.IsEmpty))
                return null;
            int count = member.NodeCount;
            if (count == 0)
                return null;
            for (int i = 0; i < count; i++)
            {
                LanguageElement node = member.Nodes[i] as LanguageElement;
                if (IsNodeInRange(node, range))
                    return node;
                ++missingStartNodeCount;
            }
            return null;
        }
        /// <summary>
        /// Computes the text span to reparse for a change and may replace scope. In markup, a scope
        /// inside a script or style definition moves up to that definition's parent. In code, the
        /// nearest method or property at or above the scope is reparsed whole when it is not
        /// complex. Otherwise the span is the scope's content range, narrowed to begin at the start
        /// of the child before the change, moved back over that child's leading directives,
        /// attributes and comments, and to end at the end of the child after the change.
        /// </summary>
        public static SourceRange GetUpdateRange(ref LanguageElement scope, SourceRange changeRange, out LanguageElement startNode, out LanguageElement endNode, out int missingStartNodeCount)
        {
            startNode = null;
            endNode = null;
            missingStartNodeCount = 0;

            if (scope == null)
                return SourceRange.Empty;

            LanguageElement definitionParent;
            LanguageElement definitionElement;
            if ((IsMarkupDocument) && (CheckForScriptAndStyleDefinition(scope, out definitionParent, out definitionElement)))
            {
                scope = definitionParent;
            }
            else if (!IsMarkupDocument)
            {
                DelimiterCapableBlock methodOrProperty = GetParentMethodOrProperty(scope, true);
                if ((methodOrProperty != null) && (!MemberIsComplex(methodOrProperty)))
                {
                    scope = methodOrProperty;
                    return GetUpdateRangeForMemberContent(methodOrProperty, out startNode, out endNode, out missingStartNodeCount);
                }
            }

            SourceRange contentRange = GetContentRange(scope);
            SourcePoint range_end = contentRange.End;
            SourcePoint range_start = contentRange.Start;
            BlockElements range_blockKind = BlockElements.IncludeLeadingDirectives | BlockElements.IncludeLeadingAttributes | BlockElements.IncludeLeadingComments;

            // Extend it to include previous siblings, if there is node hulding the change
            startNode = GetPreviousNode(scope, changeRange.Start, false);
            if (IsMarkupDocument)
            {
                // In markup, the start node moves back over HtmlText siblings and can become null.
                // When that happens and the scope's first child is HtmlText, the scope is replaced
                // by its parent and the whole computation repeats there.
                CorrectStartNodeForMarkup(ref startNode);
                if ((startNode == null) && (scope.Parent != null) && (scope.Nodes.Count > 0) && (scope.Nodes[0] is HtmlText))
                {
                    scope = scope.Parent;
                    return GetUpdateRange(ref scope, changeRange, out startNode, out endNode, out missingStartNodeCount);
                }
            }

            if (startNode != null)
            {
                SourceRange startNodeRange = GetRange(startNode);
                range_start = startNodeRange.Start;

                LanguageElement fullBlockStartNode;
                LanguageElement fullBlockEndNode;
                // The block flags above ask for leading directives, attributes and comments; when
                // the first node of that block differs from startNode, the span starts there
                // instead.
                ElementRangeHelper.GetFullBlockNodes(startNode, range_blockKind, out fullBlockStartNode, out fullBlockEndNode);

                if ((fullBlockStartNode != null) && (fullBlockStartNode != startNode))
                {
                    startNode = fullBlockStartNode;
                    startNodeRange = GetRange(fullBlockStartNode);
                    range_start = startNodeRange.Start;
                }
            }

            // Extend it to include afterward siblings, if there is node holding the change
            endNode = GetNextNode(scope, changeRange.End, false);
            if (endNode != null)
                range_end = GetRange(endNode).End;


            return new SourceRange(range_start, range_end);
        }
        /// <summary>
        /// Steps back past consecutive HtmlText siblings; running off the start of the list leaves
        /// null.
        /// </summary>
        private static void CorrectStartNodeForMarkup(ref LanguageElement startNode)
        {
            if (startNode == null)
                return;
            for (; (startNode is HtmlText); startNode = startNode.PreviousSibling)
            { }
        }
        /// <summary>
        /// Walks up from the element, itself included, to the first element of type T. parent
        /// receives that element's parent and newElement the element itself, or both are null when
        /// none is found.
        /// </summary>
        private static bool GetParent<T>(LanguageElement element, out LanguageElement parent, out LanguageElement newElement) where T : class
        {
            while (element != null)
            {
                newElement = element;
                parent = element.Parent;
                if (element is T)
                    return true;
                element = parent;
            }
            parent = null;
            newElement = null;
            return false;
        }
        private static bool CheckForScriptAndStyleDefinition(LanguageElement element, out LanguageElement parent, out LanguageElement newElement)
        {
            // Script definitions are searched for before style definitions, so an element under
            // both resolves to the script definition.
            if (GetParent<HtmlScriptDefinition>(element, out parent, out newElement))
                return true;
            if (GetParent<HtmlStyleDefinition>(element, out parent, out newElement))
                return true;
            parent = null;
            newElement = null;
            return false;
        }
        /// <summary>
        /// Get scope, that should be reparsed, considering that scope is corrupted (deleted range of text)
        /// </summary>
        public static SourceRange GetUpdateRangeForCorruptedNode(LanguageElement element, out LanguageElement parent, out LanguageElement startNode, out LanguageElement endNode, out int missingStartNodeCount)
        {
            // Unlike GetUpdateRange, this span lies between intact neighbours. It starts at the
            // end of the nearest intact previous sibling and ends at the start of the nearest
            // intact next sibling, so the corrupted element and any corrupted siblings next to it
            // fall inside it. Support-element siblings are skipped when looking for neighbours.
            startNode = null;
            endNode = null;
            parent = element.Parent;
            missingStartNodeCount = 0;

            if (parent == null)
                return SourceRange.Empty;

            LanguageElement definitionParent;
            LanguageElement definitionElement;
            if (CheckForScriptAndStyleDefinition(element, out definitionParent, out definitionElement))
            {
                element = definitionElement;
                parent = definitionParent;
            }
            else
            {
                // The member search starts at the element's parent; a method or property found
                // there, when not complex, is reparsed as a whole.
                DelimiterCapableBlock methodOrProperty = GetParentMethodOrProperty(element, false);
                if ((methodOrProperty != null) && (!MemberIsComplex(methodOrProperty)))
                {
                    parent = methodOrProperty;
                    return GetUpdateRangeForMemberContent(methodOrProperty, out startNode, out endNode, out missingStartNodeCount);
                }
            }

            SourceRange parentRange = GetContentRange(parent);
            SourcePoint range_start = parentRange.Start;
            SourcePoint range_end = parentRange.End;
            BlockElements range_blockKind = BlockElements.IncludeLeadingDirectives | BlockElements.IncludeLeadingAttributes | BlockElements.IncludeLeadingComments;


            // Extend it to include previous siblings, if there is node holding the change
            LanguageElement prevSibling = GetPreviousNonCorruptedSibling(element, false);
            if (prevSibling != null)
            {
                range_start = GetRange(prevSibling).End;
                // startNode is the node right after the intact previous sibling, which may be the
                // corrupted element or a corrupted neighbour.
                startNode = prevSibling.NextSibling;
            }

            // Extend it to include afterward siblings, if there is node holding the change
            LanguageElement nextSibling = GetNextNonCorruptedSibling(element, false);


            if (nextSibling != null)
            {
                SourceRange nextSiblingRange = GetRange(nextSibling);
                range_end = nextSiblingRange.Start;
                endNode = nextSibling.PreviousSibling;

                LanguageElement fullBlockStartNode;
                LanguageElement fullBlockEndNode;
                ElementRangeHelper.GetFullBlockNodes(nextSibling, range_blockKind, out fullBlockStartNode, out fullBlockEndNode);

                // When the helper reports a full-block start for the next sibling other than the
                // sibling itself, the span extends to that sibling's end and the sibling becomes
                // the end node, so it is reparsed too.
                if ((fullBlockStartNode != null) && (fullBlockStartNode != nextSibling))
                {
                    range_end = nextSiblingRange.End;
                    endNode = nextSibling;
                }
            }

            return new SourceRange(range_start, range_end);
        }

        /// <summary>
        /// Removes each corrupted direct child in place. The index advances only when nothing was
        /// removed, because a removal shifts the next child into the current slot; children ok,
        /// bad, bad, ok end as ok, ok.
        /// </summary>
        public static void RemoveCorruptedNodes(LanguageElement parent)
        {
            int i = 0;
            while (i < parent.NodeCount)
            {
                LanguageElement node = parent.Nodes[i] as LanguageElement;
                if ((node != null) && (IsCorruptedNode(node)))
                    parent.RemoveNode(node);
                else
                    i++;
            }
        }
    }
}
