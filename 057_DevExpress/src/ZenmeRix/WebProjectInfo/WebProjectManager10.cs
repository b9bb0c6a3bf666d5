/*
 * Recognises web site projects, creates WebProjectInfo10 for them and forwards their assembly
 * reference additions and removals to a listener. HookEvents subscribes to a project's
 * AssemblyReferencesEvents and remembers that object in _EventsHash, keyed by project.
 * UnhookEvents looks it up there to detach the handlers and forget the entry. All projects share
 * one listener field, which the latest HookEvents call sets.
 */
using System;
using System.ComponentModel.Design;
using EnvDTE;
using DevExpress.ZenmeRix.Projects;
using VsWebSite;

namespace DevExpress.ZenmeRix.WebProjectInfo {
    public class WebProjectManager10 : WebProjectManager {
        VSWebSite GetWebSite(Project project) {
            if (project == null)
                return null;
            return project.Object as VSWebSite;
        }
        /// <summary>
        /// Returns null when the project is not a web site or when reading its events throws.
        /// </summary>
        AssemblyReferencesEvents GetAssemblyReferencesEvents(Project project) {
            try {
                VSWebSite website = GetWebSite(project);
                if (website == null)
                    return null;
                return website.VSWebSiteEvents.AssemblyReferencesEvents;
            }
            catch {
                return null;
            }
        }

        public override ProjectInfo CreateProjectInfo(Project project) {
            return new WebProjectInfo10(project);
        }
        public override bool IsWebProject(Project project) {
            return project.Object is VSWebSite;
        }
        public WebProjectManager10() {
        }
        /// <summary>
        /// Replaced by every HookEvents call, even for a null or already hooked project, so
        /// notifications from all hooked projects go to the last listener given.
        /// </summary>
        IProjectEventsListener _Listener;


        void ehAssemblyReferenceAdded(AssemblyReference reference) {
            if (_Listener == null)
                return;
            ReferenceInfo refInfo = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
            _Listener.ReferenceAdded(refInfo);
        }
        void ehAssemblyReferenceRemoved(AssemblyReference reference) {
            if (_Listener == null)
                return;
            ReferenceInfo refInfo = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
            _Listener.ReferenceRemoved(refInfo);
        }

        /// <summary>
        /// Maps each project to its events object. Keeping the object lets UnhookEvents detach from
        /// the same instance, and its presence blocks a duplicate subscription.
        /// </summary>
        System.Collections.Hashtable _EventsHash = new System.Collections.Hashtable();

        /// <summary>
        /// Subscribes to the web site's reference events once per project; the listener is told of
        /// each reference added or removed until the project is unhooked.
        /// </summary>
        public override void HookEvents(Project project, IProjectEventsListener listener) {
            _Listener = listener;
            if (project == null || _EventsHash.ContainsKey(project))
                return;
            AssemblyReferencesEvents events = GetAssemblyReferencesEvents(project);
            if (events == null)
                return;
            events.AssemblyReferenceAdded += ehAssemblyReferenceAdded;
            events.AssemblyReferenceRemoved += ehAssemblyReferenceRemoved;
            _EventsHash[project] = events;
        }
        public override void UnhookEvents(Project project) {
            if (project == null)
                return;
            // The Hashtable indexer returns null for an unknown key, so unhooking a project that
            // was never hooked stops here.
            AssemblyReferencesEvents events = _EventsHash[project] as AssemblyReferencesEvents;
            if (events == null)
                return;
            events.AssemblyReferenceAdded -= ehAssemblyReferenceAdded;
            events.AssemblyReferenceRemoved -= ehAssemblyReferenceRemoved;
            _EventsHash.Remove(project);
        }
    }
}
