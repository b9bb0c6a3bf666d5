/*
 * Stores per-file lists of code issues as data attached under the "CodeIssues" key to the node
 * returned by GetSourceFileProxy. All reads and writes go through one lock. A null file or a null
 * proxy makes each call a no-op that returns an empty list or false. A missing key and a stored
 * null list both mean nothing is cached, because invalidation stores null rather than removing the
 * key. Getters return copies, while adding and removing change the stored list in place.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class CodeIssuesCache
    {
        /// <summary>
        /// The lock belongs to this cache instance, so it orders only calls made through the same
        /// CodeIssuesCache.
        /// </summary>
        object _IssuesSyncObject = new object();

        private const string STR_CodeIssues = "CodeIssues";

        public IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile fileNode)
        {
            if (fileNode == null)
                return new List<CodeIssue>();
            fileNode = fileNode.GetSourceFileProxy();
            if (fileNode == null)
                return new List<CodeIssue>();
            lock (_IssuesSyncObject)
            {
                if (fileNode.HasData(STR_CodeIssues))
                {
                    List<CodeIssue> list = fileNode.GetData<List<CodeIssue>>(STR_CodeIssues);
                    if (list != null)
                        return new List<CodeIssue>(list);
                }
            }
            return new List<CodeIssue>();
        }
        public bool HasCachedCodeIssues(SourceFile fileNode)
        {
            if (fileNode == null)
                return false;
            fileNode = fileNode.GetSourceFileProxy();
            if (fileNode == null)
                return false;
            lock (_IssuesSyncObject)
            {
                if (!fileNode.HasData(STR_CodeIssues))
                    return false;
                List<CodeIssue> list = fileNode.GetData<List<CodeIssue>>(STR_CodeIssues);
                return list != null;
            }
        }

        /// <summary>
        /// A null sequence stores an empty list. That still counts as cached for
        /// HasCachedCodeIssues, unlike an invalidated entry.
        /// </summary>
        public void CacheCodeIssues(SourceFile fileNode, IEnumerable<CodeIssue> codeIssues)
        {
            if (fileNode == null)
                return;
            fileNode = fileNode.GetSourceFileProxy();
            if (fileNode == null)
                return;
            lock (_IssuesSyncObject)
            {
                List<CodeIssue> list = null;
                if (codeIssues != null)
                    list = new List<CodeIssue>(codeIssues);
                else
                    list = new List<CodeIssue>();
                fileNode.SetData(STR_CodeIssues, list);
            }
        }

        /// <summary>
        /// A document whose FileNode is not a SourceFile leaves the cache unchanged.
        /// </summary>
        public void InvalidateCache(TextDocument textDocument)
        {
            SourceFile sourceFile = null;
            if (textDocument != null)
                sourceFile = textDocument.FileNode as SourceFile;
            InvalidateCache(sourceFile);
        }
        public void InvalidateCache(SourceFile fileNode)
        {
            if (fileNode == null)
                return;
            fileNode = fileNode.GetSourceFileProxy();
            if (fileNode == null)
                return;
            lock (_IssuesSyncObject)
            {
                // Writes null only when an entry exists, so files never cached get no key.
                if (fileNode.HasData(STR_CodeIssues))
                    fileNode.SetData<List<CodeIssue>>(STR_CodeIssues, null);
            }
        }
        public void AddCodeIssue(SourceFile fileNode, CodeIssue issue)
        {
            AddCodeIssues(fileNode, new CodeIssue[] { issue });
        }

        public void AddCodeIssues(SourceFile fileNode, IEnumerable<CodeIssue> issues)
        {
            // Failures are logged and swallowed. For example, a null issues sequence added to an
            // existing list makes AddRange throw ArgumentNullException, which ends up in the log.
            try
            {
                if (fileNode == null)
                    return; 
                AddCachedCodeIssues(fileNode, issues);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public void AddCachedCodeIssues(SourceFile fileNode, IEnumerable<CodeIssue> issues)
        {
            if (fileNode == null)
                return;
            fileNode = fileNode.GetSourceFileProxy();
            if (fileNode == null)
                return;
            lock (_IssuesSyncObject)
            {
                // With nothing cached, a null sequence leaves the cache as it is; otherwise a new
                // list is started.
                if (!fileNode.HasData(STR_CodeIssues) || fileNode.GetData<List<CodeIssue>>(STR_CodeIssues) == null)
                {
                    if (issues == null)
                        return;
                    List<CodeIssue> list = new List<CodeIssue>(issues);
                    fileNode.SetData(STR_CodeIssues, list);
                }
                else
                {
                    List<CodeIssue> list = fileNode.GetData<List<CodeIssue>>(STR_CodeIssues);
                    // Appends in place without removing duplicates.
                    list.AddRange(issues);
                }
            }
        }

        public void RemoveCachedCodeIssue(SourceFile fileNode, CodeIssue issue)
        {
            if (fileNode == null)
                return;
            fileNode = fileNode.GetSourceFileProxy();
            lock (_IssuesSyncObject)
            {
                if (fileNode == null)
                    return;
                if (!fileNode.HasData(STR_CodeIssues))
                    return;
                List<CodeIssue> list = fileNode.GetData<List<CodeIssue>>(STR_CodeIssues);
                if (list != null)
                    list.Remove(issue);
            }
        }
    }
}
