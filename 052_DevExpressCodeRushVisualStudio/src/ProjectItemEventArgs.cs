/*
 * Event arguments that carry an EnvDTE project item, with a sealed subclass for renames that also
 * keeps the item's previous name. Both can be constructed only inside this assembly.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio {
    public class ProjectItemEventArgs : System.EventArgs {
        internal ProjectItemEventArgs(EnvDTE.ProjectItem projectItem) {
            this.ProjectItem = projectItem;
        }
        
        public EnvDTE.ProjectItem ProjectItem { get; }
    }

    public sealed class ProjectItemRenamedEventArgs : ProjectItemEventArgs {
        internal ProjectItemRenamedEventArgs(EnvDTE.ProjectItem projectItem, string oldName) 
            : base(projectItem) {
            this.OldName = oldName;
        }

        public string OldName { get; }
    }
}
