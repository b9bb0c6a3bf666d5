/*
 * Provides CPS project support by getting the VisualStudioWorkspace from the component model
 * service. CreateProjectInfo wraps a project with that workspace. HookEvents starts a single
 * CPSProjectEventsTracker, and UnhookEvents stops it; while a tracker is running, further
 * HookEvents calls do nothing. A project counts as CPS when its automation Object is an
 * OAVSProject.
 */
using System;
using EnvDTE;

using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Shell;

using DevExpress.ZenmeRix.Projects;
using ProjectInfo = DevExpress.ZenmeRix.Projects.ProjectInfo;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.ProjectSystem.VS.Implementation.Package.Automation;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.LanguageServices;

namespace DevExpress.ZenmeRix.CPSProjectInfo {
    public class CPSProjectManager14 : CPSProjectManager {
        ServiceProvider provider;
        CPSProjectEventsTracker _Events;
        /// <summary>
        /// The wrapper is created on first use and cached, so later calls reuse the same instance.
        /// </summary>
        ServiceProvider GetVsServiceProvider() {
            if(provider == null)
                provider = new ServiceProvider(VisualStudioServices.ServiceProvider);
            return provider;
        }
        IComponentModel GetComponentModel() {
            ServiceProvider vsServiceProvider = GetVsServiceProvider();
            if(vsServiceProvider == null)
                return null;
            // The as cast gives null when the service is missing or of another type, and callers
            // treat that as having no workspace.
            return vsServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
        }
        public override ProjectInfo CreateProjectInfo(EnvDTE.Project project) {
            IComponentModel componentModel = GetComponentModel();
            if(componentModel == null)
                return null;
            VisualStudioWorkspace workspace = componentModel.GetService<VisualStudioWorkspace>();
            if(workspace == null)
                return null;
            return new CPSProjectInfo(project, workspace);
        }
        public override void HookEvents(EnvDTE.Project project, IProjectEventsListener listener) {
            // Each manager holds only one tracker, so a second project passed here is not tracked
            // until UnhookEvents runs.
            if(_Events != null)
                return;
            IComponentModel componentModel = GetComponentModel();
            if(componentModel == null)
                return;
            VisualStudioWorkspace workspace = componentModel.GetService<VisualStudioWorkspace>();
            if(workspace == null)
                return;
            _Events = new CPSProjectEventsTracker(project, workspace);
            _Events.Start(listener);
        }
        /// <summary>
        /// The project argument is not used: any call stops the current tracker and clears it, so
        /// HookEvents can start a new one.
        /// </summary>
        public override void UnhookEvents(EnvDTE.Project project) {
            if(_Events == null)
                return;
            _Events.Stop();
            _Events = null;
        }
        public override bool IsCPSProject(EnvDTE.Project project) {
            return project.Object is OAVSProject;
        }
    }
}
