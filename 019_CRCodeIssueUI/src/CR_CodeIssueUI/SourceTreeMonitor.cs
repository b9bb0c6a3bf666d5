/*
 * Turns CodeRush parser and source-model cache activity into structure-changed notifications, but
 * only while the options are both enabled and solution-wide. Each event handler builds an old and
 * a new view of some code, passes both to SourceTreeComparer, and raises one OnStructureChanged
 * event for each difference found. Whole-file parses are compared with the per-path snapshot kept
 * in _ParsedFiles, and range parses with the deleted nodes the parser reports. Cache updates for
 * files other than the active one are compared with a snapshot that the before-update handler
 * stores in _CachedFile and the after-update handler consumes. When the solution closes, each
 * project's cache is serialized, and after the next full solution parse the stored changed items
 * are compared with the live source model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.CSharp;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
namespace CR_CodeIssueUI
{
    public class SourceTreeMonitor : StandardPlugIn
    {
        /// <summary>
        /// Per-project work run by ProcessProjects; every invocation in one pass receives the same
        /// CacheManager instance.
        /// </summary>
        private delegate void ProjectFunction(CacheManager cacheManager, ProjectElement project);

        private IContainer components;
        /// <summary>
        /// Maps a file path to the SourceFile clone from that path's last whole-file parse, which
        /// is the "old" side of the next whole-file comparison. Only the WholeFile branch of
        /// CompareChangesInParsedFile writes to it.
        /// </summary>
        private Hashtable _ParsedFiles = new Hashtable();

        public SourceTreeMonitor()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ((ISupportInitialize)this).BeginInit();
            ((ISupportInitialize)this).EndInit();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Every subscription here has a matching removal in FinalizePlugIn; removing with a
            // new delegate works because delegates compare equal by target and method.
            EventNexus.AfterParse += new AfterParseEventHandler(ehAfterParse);
            EventNexus.AfterCacheElementUpdate += new AfterCacheElementUpdateEventHandler(ehAfterCacheElementUpdate);
            EventNexus.BeforeCacheElementUpdate += new BeforeCacheElementUpdateEventHandler(ehBeforeCacheElementUpdate);
            EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
            EventNexus.BeforeSolutionClosing += new DefaultHandler(ehBeforeSolutionClosing);
        }

        public override void FinalizePlugIn()
        {
            EventNexus.AfterParse -= new AfterParseEventHandler(ehAfterParse);
            EventNexus.AfterCacheElementUpdate -= new AfterCacheElementUpdateEventHandler(ehAfterCacheElementUpdate);
            EventNexus.BeforeCacheElementUpdate -= new BeforeCacheElementUpdateEventHandler(ehBeforeCacheElementUpdate);
            EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);
            EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehBeforeSolutionClosing);
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Gives the "before" or "after" list for cache-update comparisons: the DeepClone of the
        /// file's snapshot, read without cache sync. Returns NodeList.Empty rather than null when
        /// the project, its cache or the snapshot is missing; if the clone is not a NodeList, the
        /// as cast yields null.
        /// </summary>
        private NodeList GetCacheElements(ProjectElement project, string fileName)
        {
            NodeList result = NodeList.Empty;
            if (project == null) return result;

            ProjectSourceModelCache cache = project.SourceModel;
            if (cache == null) return result;

            IElementCollection elements = cache.GetFileSnapshotListWithoutCacheSync(fileName);
            if (elements == null) return result;

            result = elements.DeepClone() as NodeList;
            return result;
        }

        private bool IsActive(string fileName)
        {
            if ((CodeRush.Documents == null) || string.IsNullOrEmpty(fileName)) return false;

            // The comparison ignores case, so "Form1.cs" and "form1.cs" both count as the active
            // file.
            int result = String.Compare(CodeRush.Documents.ActiveFileName, fileName, true);
            return result == 0;
        }

        private SourceFile GetFile(LanguageElement element)
        {
            if (element == null) return null;
            
            if (element is SourceFile) return element as SourceFile;
            // The element itself if it is a SourceFile, otherwise its nearest SourceFile ancestor,
            // or null if it has none.
            return element.GetParent(LanguageElementType.SourceFile) as SourceFile;
        }

        private SourceFile GetNewFileStructure(LanguageElement element)
        {
            SourceFile source = GetFile(element);
            if (source == null) return null;

            // Asks for a parse before the clone and sets CloneUpToMembers; the resulting clone is
            // what gets stored in _ParsedFiles as the file's new snapshot.
            ElementCloneOptions options = new ElementCloneOptions();
            options.PerformParseBeforeClone = true;
            options.CloneUpToMembers = true;

            SourceFile destination = source.Clone(options) as SourceFile;
            return destination;
        }

        private LanguageElementCollection GetNodesInRange(LanguageElement element, SourceRange range)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (element == null) return result;

            // The utility's results are copied into a fresh collection, so a null element or a
            // null result gives an empty collection, never null.
            IList<LanguageElement> elements = SourceModelUtils.GetNodesInRange(element, range);
            if (elements == null) return result;

            foreach (LanguageElement node in elements)
            {
                result.Add(node);
            }
            
            return result;
        }

        private void GenerateEvent(SourceFile file, CodeDifference difference)
        {
            EventNexus.OnStructureChanged(StructureChangedEventArgs.FromCodeDifference(file, difference));
        }

        private void GenerateEvents(SourceFile file, CodeDifferenceCollection differences)
        {
            // Raises one event per difference, in collection order; a null or empty collection
            // raises nothing.
            if ((differences == null) || (differences.Count == 0)) return;
            for (int n = 0; n < differences.Count; n++)
            {
                GenerateEvent(file, differences[n]);
            }
        }

        private void CompareNodes(SourceFile file, LanguageElement oldNode, LanguageElement newNode)
        {
            // Elements of different ElementType are never compared. This also covers the first
            // whole-file parse of a path, where the stored snapshot is null, so no events are
            // raised for it.
            if ((oldNode == null) || (newNode == null) ||
                (oldNode.ElementType != newNode.ElementType)) return;

            // compare the structures
            SourceTreeComparer comparer = new SourceTreeComparer();
            CodeDifferenceCollection differences = comparer.FindCodeDifferences((IElement)oldNode, (IElement)newNode);

            GenerateEvents(file, differences);
        }

        private void CompareNodes(SourceFile file, NodeList oldNodes, NodeList newNodes)
        {
            if ((oldNodes == null) || (newNodes == null)) return;

            // compare the structures
            SourceTreeComparer comparer = new SourceTreeComparer();
            CodeDifferenceCollection differences = comparer.FindCodeDifferences(oldNodes, newNodes);

            GenerateEvents(file, differences);
        }

        /// <summary>
        /// For each file, prefers the serialized bytes that LoadUnchangedItems returns and
        /// otherwise falls back to the live snapshot list, so the values are a mix of byte[] and
        /// IElementCollection. Dictionary.Add throws ArgumentException if two files in AllFiles
        /// share a Name.
        /// </summary>
        private Dictionary<string, object> GetProjectCachedItems(CacheManager cacheManager, ProjectElement project)
        {
            Dictionary<string, object> items = new Dictionary<string, object>();

            ProjectSourceModelCache cache = project.SourceModel;

            Dictionary<string, byte[]> itemStreams = cacheManager.LoadUnchangedItems(project.GetProjectRoot(), project.GetStorageBasePath());

            foreach (SourceFile file in project.AllFiles)
            {
                string fileName = file.Name;
                object item = null;
                if (itemStreams.ContainsKey(fileName))
                {
                    item = itemStreams[fileName];
                }
                else
                {
                    item = cache.GetFileSnapshotList(fileName);
                }
                items.Add(fileName, item);
            }
            
            return items;
        }

        private Dictionary<string, IElementCollection> GetProjectChangedItems(CacheManager cacheManager, ProjectElement project)
        {
            return cacheManager.LoadChangedItems(project.GetProjectRoot(), project.GetStorageBasePath());
        }

        private void ProcessProjects(ProjectFunction function)
        {
            // Miscellaneous projects are skipped; a null function does nothing.
            if (function == null) return;

            CacheManager cacheManager = new CacheManager();

            foreach (ProjectElement project in CodeRush.Source.ActiveSolution.AllProjects)
            {
                if (project.IsMiscProject) continue;
                function(cacheManager, project);
            }
        }

        private void UpdateCacheAndSave()
        {
            ProcessProjects(
                delegate(CacheManager cacheManager, ProjectElement project)
                {
                    Dictionary<string, object> items = GetProjectCachedItems(cacheManager, project);

                    cacheManager.SerializeCache(items, project.GetProjectRoot(), project.GetStorageBasePath());
                });
        }

        /// <summary>
        /// Runs after a full solution parse. For each file listed in a project's stored changed
        /// items, it compares the stored nodes with the current snapshot. Files that FindDiskFile
        /// cannot resolve are skipped.
        /// </summary>
        private void CompareChangesInCacheWithSourceModel()
        {
            ProcessProjects(
                delegate(CacheManager cacheManager, ProjectElement project)
                {
                    Dictionary<string, IElementCollection> items = GetProjectChangedItems(cacheManager, project);
                    if ((items != null) && (items.Count > 0))
                    {
                        foreach (KeyValuePair<string, IElementCollection> item in items)
                        {
                            string fileName = item.Key;
                            IElementCollection cachedNodes = item.Value;
                            IElementCollection currentNodes = project.SourceModel.GetFileSnapshotList(fileName);
                            SourceFile file = project.FindDiskFile(fileName);
                            if (file != null)
                            {
                                CompareNodes(file, (NodeList)cachedNodes, (NodeList)currentNodes);
                            }
                        }
                    }
                });
        }

        private void SetParentForNodes(LanguageElementCollection deletedElements, LanguageElement changeScope)
        {
            // Only nodes whose Parent is null are attached to the change scope; nodes that already
            // have a parent keep it.
            if ((changeScope == null) || (deletedElements == null)) return;

            foreach (LanguageElement element in deletedElements)
            {
                if ((element != null) && (element.Parent == null))
                {
                    element.SetParent(changeScope);
                }
            }
        }

        /// <summary>
        /// Chooses the "old" side by parse type. WholeFile compares the previous clone with a new
        /// one. Range compares the parser's deleted nodes with the nodes now inside the parse
        /// range. Any other parse type raises nothing.
        /// </summary>
        private void CompareChangesInParsedFile(string filePath, LanguageElement parseResult, ParseType parseType, SourceRange parseRange, LanguageElementCollection deletedNodes, LanguageElement changeScope)
        {
            if (string.IsNullOrEmpty(filePath)) return;

            switch (parseType)
            {
                case ParseType.WholeFile:
                    {
                        // get the cached structure of the file
                        SourceFile currentFile = _ParsedFiles[filePath] as SourceFile;
                        // get the new structure of the file
                        SourceFile newFile = GetNewFileStructure(parseResult);
                        // The old snapshot is read before the new one replaces it. If the parse
                        // result has no enclosing SourceFile, the stored snapshot stays as it was
                        // and no events are raised.
                        if (newFile == null) return;
                        // update cached structure of the file
                        _ParsedFiles[filePath] = newFile;

                        // compare the structures
                        CompareNodes(newFile, (LanguageElement)currentFile, (LanguageElement)newFile);
                        break;
                    }
                case ParseType.Range:
                    {
                        // get the new (affected) structure of the file
                        LanguageElementCollection newNodes = GetNodesInRange(parseResult, parseRange);
                        // Every early return in this branch happens before any comparison, so a
                        // missing project or disk file suppresses events for the parse.
                        if (newNodes == null) return;

                        ProjectElement project = parseResult.Project as ProjectElement;
                        if (project == null) return;

                        SourceFile diskFile = project.FindDiskFile(filePath);
                        if (diskFile == null) return;

                        // Orphaned deleted nodes are given the change scope as parent before the
                        // deleted list is compared with the new nodes.
                        SetParentForNodes(deletedNodes, changeScope);

                        // compare the structures
                        CompareNodes(diskFile, (NodeList)deletedNodes, (NodeList)newNodes);

                        break;
                    }
            }
        }

        /// <summary>
        /// The new side is read from the cache at call time; the old side is whatever the
        /// before-update handler captured, which is an empty list when no snapshot existed.
        /// </summary>
        private void CompareChangesInSourceModel(ProjectElement project, string filePath, NodeList oldSourceModelCache)
        {
            if ((project == null) || string.IsNullOrEmpty(filePath)) return;

            // get the new structure of the file from the source model cache
            NodeList newSourceModelCache = GetCacheElements(project, filePath);
            SourceFile file = project.FindDiskFile(filePath);
            CompareNodes(file, oldSourceModelCache, newSourceModelCache);
        }
        
        #region CodeIssueUIOptionsImpl wrapper

        private CodeIssueUIOptionsImpl Options
        {
            get { return CodeIssueUIOptionsImpl.Instance; }
        }

        #endregion

        private bool IsEnabled
        {
            // Both options must be on; with either one off, every handler returns at once and
            // nothing is cached, compared or saved.
            get { return Options.IsEnabled && Options.IsSolutionWide; }
        }

        private void ehBeforeSolutionClosing()
        {
            if (!IsEnabled) return;
            UpdateCacheAndSave();
        }

        private void ehSolutionParsed(object sender, EventArgs e)
        {
            if (!IsEnabled) return;
            CompareChangesInCacheWithSourceModel();
        }

        private void ehAfterParse(AfterParseEventArgs ea)
        {
            if (!IsEnabled) return;
            CompareChangesInParsedFile(ea.FileName, ea.ParseResult, ea.ParseType, ea.ParseRange, ea.DeletedNodes, ea.Parent);
        }

        /// <summary>
        /// Hands a snapshot from ehBeforeCacheElementUpdate to ehAfterCacheElementUpdate for a
        /// single update. It is null for the active file and is cleared after each after-update.
        /// </summary>
        private NodeList _CachedFile;

        private void ehBeforeCacheElementUpdate(CacheElementUpdateEventArgs ea)
        {
            if (!IsEnabled) return;
            string fileName = ea.FileName;
            // For the active file no snapshot is taken, and the after-handler skips that file too.
            if (!IsActive(fileName))
            {
                _CachedFile = GetCacheElements(ea.Project, fileName);
            }
            else
            {
                _CachedFile = null;
            }
        }

        private void ehAfterCacheElementUpdate(CacheElementUpdateEventArgs ea)
        {
            if (!IsEnabled) return;
            // The finally block clears the snapshot even if the comparison throws, so it cannot
            // become the "old" side of a later update for another file.
            try
            {
                if (!IsActive(ea.FileName))
                {
                    CompareChangesInSourceModel(ea.Project, ea.FileName, _CachedFile);
                }
            }
            finally
            {
                _CachedFile = null;
            }
        }
    }
}
