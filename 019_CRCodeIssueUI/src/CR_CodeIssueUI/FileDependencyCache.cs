/*
 * Maps each ISourceFile to a FileDependency, keyed by that dependency's own File, with at most one
 * entry per file; lookup goes through the indexer.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Stores all dependency information found within the current solution.
    /// </summary>
    public class FileDependencyCache
    {
        Dictionary<ISourceFile, FileDependency> _Cache;

        public FileDependencyCache()
        {
            _Cache = new Dictionary<ISourceFile, FileDependency>();
        }

        public void AddFileDependency(FileDependency dependency)
        {
            if (dependency == null)
            {
                return;
            }
            // Dictionary.Add throws if this file already has an entry.
            _Cache.Add(dependency.File, dependency);
        }

        public void RemoveFileDependency(FileDependency dependency)
        {
            if(dependency == null)
            {
                return;
            }
            // Removes whatever entry has this File, even if it holds a different FileDependency
            // object; an absent key is a no-op.
            _Cache.Remove(dependency.File);
        }

        public FileDependency this[ISourceFile sourceFile]
        {
            get
            {
                // Throws KeyNotFoundException for a file never added.
                return _Cache[sourceFile];
            }
        }
    }
}
