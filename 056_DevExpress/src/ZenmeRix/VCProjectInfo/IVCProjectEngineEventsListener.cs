/*
 * Callbacks for a Reference being added or removed and for a ProjectItem being added, removed,
 * moved or renamed; the rename callback also receives the old name as a string.
 */
using EnvDTE;
using VSLangProj;


namespace DevExpress.ZenmeRix.VCProjectInfo
{
    public interface IVCProjectEngineEventsListener
    {
        void ReferenceAdded(Reference reference);
        void ReferenceRemoved(Reference reference);
        void ProjectItemAdded(ProjectItem projectItem);
        void ProjectItemRemoved(ProjectItem projectItem);
        void ProjectItemMoved(ProjectItem projectItem);
        void ProjectItemRenamed(ProjectItem projectItem,string oldName);
    }
}
