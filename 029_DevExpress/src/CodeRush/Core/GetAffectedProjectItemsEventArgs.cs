using System.Collections.Generic;
using DevExpress.Refactor.Core;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// The list starts empty, and GetAffectedProjectItems returns it even when no item was added.
    /// </summary>
    public class GetAffectedProjectItemsEventArgs : RefactoringEventArgs {
        private List<ProjectItemInfo> _AffectedProjectItems;

        public GetAffectedProjectItemsEventArgs() {
            _AffectedProjectItems = new List<ProjectItemInfo>();
        }
        
        ///<summary>
        /// Add name to list of names which we need to rename while working in the Rename mode.
        ///</summary>
        public void AddProjectItemName(string name, ProjectItemType type) {
            // Null or empty names are skipped, so every collected item has a non-empty Name;
            // duplicates are kept.
            if (string.IsNullOrEmpty(name))
                return;
            ProjectItemInfo pi = new ProjectItemInfo(name, type);
            _AffectedProjectItems.Add(pi);
        }

        ///<summary>
        /// List of names of files or folders which we need to rename while working in the Rename mode.
        ///</summary>
        public IEnumerable<ProjectItemInfo> AffectedProjectItems {
            get { return _AffectedProjectItems; }
        }
    }
}
