/*
 * Forwards reference changes of one EnvDTE project to an IProjectEventsListener by watching the
 * Roslyn workspace. Start stores the listener and subscribes to WorkspaceChanged, and Stop
 * unsubscribes and then drops the listener. On each ProjectChanged event for the tracked project,
 * the handler compares the old and new snapshots' metadata references and project references. It
 * reports removals before additions and turns each reference into a ReferenceInfo through
 * CPSProjectHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Shell;

using DevExpress.ZenmeRix.Projects;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.ProjectSystem.VS.Implementation.Package.Automation;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.LanguageServices;

namespace DevExpress.ZenmeRix.CPSProjectInfo {
    public class CPSProjectEventsTracker {
        Microsoft.CodeAnalysis.Workspace _Workspace;
        EnvDTE.Project _Project;
        IProjectEventsListener _Listener;
        public CPSProjectEventsTracker(EnvDTE.Project project, Microsoft.CodeAnalysis.Workspace workspace) {
            this._Project = project;
            this._Workspace = workspace;
        }
        /// <summary>
        /// Reports each metadata reference to the listener as added, so it depends on Start having
        /// set _Listener.
        /// </summary>
        void AddMetadaReferences(IEnumerable<MetadataReference> references) {
            foreach(MetadataReference reference in references)
                _Listener.ReferenceAdded(CreateReferenceInfo(reference));
        }
        void AddProjectReferences(IEnumerable<ProjectReference> projectReferences) {
            foreach(ProjectReference reference in projectReferences)
                _Listener.ReferenceAdded(CPSProjectHelper.CreateReferenceInfo(reference, _Project, _Workspace));
        }
        void RemoveMetadataReferences(IEnumerable<MetadataReference> references) {
            foreach(MetadataReference reference in references) 
                _Listener.ReferenceRemoved(CreateReferenceInfo(reference));
        }
        void RemoveProjectReferences(IEnumerable<ProjectReference> projectReferences) {
            foreach(ProjectReference reference in projectReferences)
                _Listener.ReferenceRemoved(CPSProjectHelper.CreateReferenceInfo(reference, _Project, _Workspace));
        }
        /// <summary>
        /// The helper returns null for references that are not PortableExecutableReference, so such
        /// references give null here.
        /// </summary>
        ReferenceInfo CreateReferenceInfo(Microsoft.CodeAnalysis.MetadataReference reference) {
            return CPSProjectHelper.CreateReferenceInfo(reference, _Project);
        }

        /// <summary>
        /// With a null workspace nothing is subscribed, and the tracker never raises events.
        /// </summary>
        void HookCPSEvents() {
            if(_Workspace == null)
                return;
            _Workspace.WorkspaceChanged += ehWorkspaceChanged;
        }
        void UnhookCPSEvents() {
            if(_Workspace == null)
                return;
            _Workspace.WorkspaceChanged -= ehWorkspaceChanged;
        }

        public void Start(IProjectEventsListener listener) {
            _Listener = listener;
            HookCPSEvents();
        }
        public void Stop() {
            // Unhooking before clearing the listener stops the handler from running with a null
            // _Listener.
            UnhookCPSEvents();
            _Listener = null;
        }
        /// <summary>
        /// Acts only on ProjectChanged events for the tracked project, which is looked up by file
        /// path on every event.
        /// </summary>
        void ehWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
            if(e.Kind != WorkspaceChangeKind.ProjectChanged)
                return;
            ProjectId projectId = e.ProjectId;
            // GetProjectId returns null when no workspace project has the DTE project's file path,
            // so no event matches then.
            if(projectId != CPSProjectHelper.GetProjectId(_Workspace, _Project))
                return;
            Microsoft.CodeAnalysis.Project oldProject = e.OldSolution.GetProject(projectId);
            Microsoft.CodeAnalysis.Project newProject = e.NewSolution.GetProject(projectId);
            // Takes the difference in both directions with Contains. For example, with old {A, B}
            // and new {B, C}, A is reported removed, C added, and B not at all. The Where
            // sequences are lazy and are evaluated inside the Remove and Add loops.
            IEnumerable<MetadataReference> oldMetadataReferences = oldProject.MetadataReferences.Where(r => !newProject.MetadataReferences.Contains(r));
            IEnumerable<MetadataReference> newMetadataReferences = newProject.MetadataReferences.Where(r => !oldProject.MetadataReferences.Contains(r));
            RemoveMetadataReferences(oldMetadataReferences);
            AddMetadaReferences(newMetadataReferences);
            IEnumerable<ProjectReference> oldProjectReference = oldProject.ProjectReferences.Where(r => !newProject.ProjectReferences.Contains(r));
            IEnumerable<ProjectReference> newProjectReference = newProject.ProjectReferences.Where(r => !oldProject.ProjectReferences.Contains(r));
            RemoveProjectReferences(oldProjectReference);
            AddProjectReferences(newProjectReference);
        }
    }

}
