/*
 * Relays reference changes from CPS-style projects to the shared event hub. HookCPSEvents
 * registers this listener on a project's underlying object, and UnhookCPSEvents detaches it. Both
 * do nothing for null or non-CPS projects. Once hooked, the project calls ReferenceAdded or
 * ReferenceRemoved. Each builds a CPSReference from the incoming ReferenceInfo, wraps it in
 * ReferenceEventArgs and raises the matching EventNexus event.
 */
using DevExpress.CodeRush.Diagnostics.Core;
using static DevExpress.CodeRush.VSCore.Manager;
using DevExpress.ZenmeRix.Projects;

namespace DevExpress.CodeRush.Core
{
    public class CPSEventsListener : IProjectEventsListener
    {
        public CPSEventsListener()
        {
        }

        /// <summary>
        /// Maps a ReferenceInfo onto a new CPSReference owned by the project that the info points
        /// to. Any exception is logged and null is returned, and callers pass that null on to
        /// EventNexus unchanged.
        /// </summary>
        private ReferenceEventArgs GetReferenceEventArgs(ReferenceInfo reference)
        {
            try
            {
                Project dxProject = CodeRush.Project.GetProject(reference.Project);
                CPSReference dxReference = new CPSReference(dxProject);
                dxReference.ReferenceInfo = reference;
                dxReference.SetName(reference.Name);
                dxReference.SetPath(reference.FullPath);
                dxReference.StrongNameString = reference.StrongName;
                // SourceProjectFullName stays null unless the reference points at another project.
                if (reference.ReferencedProject != null)
                    dxReference.SourceProjectFullName = reference.ReferencedProject.FullName;
                ReferenceEventArgs eventArgs = new ReferenceEventArgs(dxReference);
                return eventArgs;
            }
            catch (System.Exception ex)
            {
                Log.SendException(ex);
            }
            return null;
        }

        public void HookCPSEvents(Project project)
        {
            if (project == null)
                return;

            if (!CPSProject.IsCPSProject(project.ProjectObject))
                return;

            // Passing this makes the project call back into ReferenceAdded and ReferenceRemoved
            // below.
            CPSProject.HookEvents(project.ProjectObject, this);
        }

        public void UnhookCPSEvents(Project project)
        {
            if (project == null)
                return;

            if (!CPSProject.IsCPSProject(project.ProjectObject))
                return;

            CPSProject.UnhookEvents(project.ProjectObject);
        }

        public void ReferenceAdded(ReferenceInfo reference)
        {
            ReferenceEventArgs eventArgs = GetReferenceEventArgs(reference);
            EventNexus.OnReferenceAdded(eventArgs);
        }

        public void ReferenceRemoved(ReferenceInfo reference)
        {
            ReferenceEventArgs eventArgs = GetReferenceEventArgs(reference);
            EventNexus.OnReferenceRemoved(eventArgs);
        }
    }
}
