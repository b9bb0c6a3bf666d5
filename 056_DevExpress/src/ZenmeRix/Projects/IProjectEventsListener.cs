/*
 * Callbacks that receive a ReferenceInfo when a reference is added or removed.
 */
using DevExpress.CodeRush.VSCore;

namespace DevExpress.ZenmeRix.Projects
{
    public interface IProjectEventsListener
    {
        void ReferenceAdded(ReferenceInfo reference);
        void ReferenceRemoved(ReferenceInfo reference);
    }

}
