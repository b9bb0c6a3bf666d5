/*
 * Relays file and reference changes in Visual C++ projects to a single listener. Start stores the
 * listener and subscribes to the project engine's item events, which it finds through the DTE
 * object named "VCProjects". Stop unsubscribes and then clears the listener. Each handler keeps
 * only VCProjectItem arguments and passes files on as ProjectItem and references as
 * VSLangProj.Reference; renames and moves are reported for files only. When the engine cannot be
 * reached, Start leaves nothing hooked.
 */
using System;
using Microsoft.VisualStudio.VCProjectEngine;
using EnvDTE;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.ZenmeRix.VCProjectInfo {
    public partial class VCProjectEventsTracker {
        DTE _Dte;
        IVCProjectEngineEventsListener _Listener;
        /// <summary>
        /// Event source held between Start and Stop so that Stop detaches from the same object; it
        /// is null while nothing is hooked.
        /// </summary>
        VCProjectEngineEvents _Events;
        
        public VCProjectEventsTracker(DTE dte) {
            _Dte = dte;
        }
        /// <summary>
        /// Follows the DTE to the VCProjects collection, its VCProjectEngine property and the
        /// engine's events. A null at any step gives null, and an exception is logged as the
        /// language service being absent and also gives null.
        /// </summary>
        VCProjectEngineEvents GetVCProjectEngineEvents() {
            if(_Dte == null)
                return null;
            try {
                EnvDTE.Projects projects = _Dte.GetObject("VCProjects") as EnvDTE.Projects;
                if (projects == null)
                    return null;
                Property prop = projects.Properties.Item("VCProjectEngine");
                if (prop == null)
                    return null;
                VCProjectEngine engine = prop.Object as VCProjectEngine;
                if (engine == null)
                    return null;
                return engine.Events as VCProjectEngineEvents;
            }
            catch {
                LogBase<Log>.SendMsg("VC language service is not installed.");
            }
            return null;
        }

        void HookVCEvents() {
            // If the engine is unavailable, _Events stays null, and the later Stop then has
            // nothing to detach.
            _Events = GetVCProjectEngineEvents();
            if (_Events == null)
                return;
            _Events.ItemAdded += ehItemAdded;
            _Events.ItemRemoved += ehItemRemoved;
            _Events.ItemRenamed += ehItemRenamed;
            _Events.ItemMoved += ehItemMoved;
        }
        void UnhookVCEvents() {
            if (_Events == null)
                return;
            _Events.ItemAdded -= ehItemAdded;
            _Events.ItemRemoved -= ehItemRemoved;
            _Events.ItemRenamed -= ehItemRenamed;
            _Events.ItemMoved -= ehItemMoved;
            // Clearing the field makes a second Stop do nothing.
            _Events = null;
        }

        /// <summary>
        /// Each forwarder skips the call when no listener is set, for example after Start(null).
        /// </summary>
        void ReferenceAdded(VSLangProj.Reference reference) {
            if (_Listener != null)
                _Listener.ReferenceAdded(reference);
        }
        void ReferenceRemoved(VSLangProj.Reference reference) {
            if (_Listener != null)
                _Listener.ReferenceRemoved(reference);
        }
        void ProjectItemAdded(ProjectItem projectItem) {
            if (_Listener != null)
                _Listener.ProjectItemAdded(projectItem);
        }
        void ProjectItemRemoved(ProjectItem projectItem) {
            if (_Listener != null)
                _Listener.ProjectItemRemoved(projectItem);
        }
        void ProjectItemMoved(ProjectItem projectItem) { 
			if (_Listener != null)
                _Listener.ProjectItemMoved(projectItem);        
        }
        void ProjectItemRenamed(ProjectItem projectItem, string oldName) {
            if (_Listener != null)
                _Listener.ProjectItemRenamed(projectItem, oldName);
        }
        /// <summary>
        /// Returns the automation ProjectItem behind a VCFile, or null for other item kinds or when
        /// its Object is not a ProjectItem.
        /// </summary>
        ProjectItem GetVCFileProjectItem(VCProjectItem item) {
            if (!(item is VCFile))
                return null;
            return ((VCFile)item).Object as ProjectItem ;
        }
        /// <summary>
        /// Returns the VSLangProj.Reference behind a VCReference, or null for other item kinds.
        /// </summary>
        VSLangProj.Reference GetVCReferenceItem(VCProjectItem item) {
            if(!(item is VCReference))
                return null;
            return ((VCReference)item).Reference as VSLangProj.Reference;
        }
        void CheckVCReferenceAdded(VCProjectItem item) {
            VSLangProj.Reference reference = GetVCReferenceItem(item);
            if (reference != null)
                ReferenceAdded(reference);
        }
        void CheckVCReferenceRemoved(VCProjectItem item) {
            VSLangProj.Reference reference = GetVCReferenceItem(item);
            if (reference != null)
                ReferenceRemoved(reference);
        }
        void CheckVCFileAdded(VCProjectItem item) {
            ProjectItem file = GetVCFileProjectItem(item);
            if (file != null)
                ProjectItemAdded(file);
        }
        void CheckVCFileRemoved(VCProjectItem item) {
            ProjectItem file = GetVCFileProjectItem(item);
            if (file != null)
                ProjectItemRemoved(file);
        }
        void CheckVCFileRenamed(VCProjectItem item, string oldName) {
            ProjectItem file = GetVCFileProjectItem(item);
            if (file != null)
                ProjectItemRenamed(file, oldName);
        }
        void CheckVCFileMoved(VCProjectItem item) {
            ProjectItem file = GetVCFileProjectItem(item);
            if (file != null)
                ProjectItemMoved(file);
        }

        public void Start(IVCProjectEngineEventsListener listener) {
            // The listener is stored before the handlers are attached, so it is already in place
            // when the first event arrives.
            _Listener = listener;
            HookVCEvents();
        }
        public void Stop() {
            // Detaches the handlers before clearing the listener.
            UnhookVCEvents();
            _Listener = null;
        }


        /// <summary>
        /// An added item is tested both as a file and as a reference; each check ignores items that
        /// are not of its kind.
        /// </summary>
        void ehItemAdded(object Item, object ItemParent) {
            if (!(Item is VCProjectItem))
                return;

            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileAdded(vcItem);
            CheckVCReferenceAdded(vcItem);
        }
        void ehItemRemoved(object Item, object ItemParent) {
            if (!(Item is VCProjectItem))
                return;

            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileRemoved(vcItem);
            CheckVCReferenceRemoved(vcItem);
        }
        /// <summary>
        /// Passes the old name through to the listener; renamed references are not reported.
        /// </summary>
        void ehItemRenamed(object Item, object ItemParent, string OldName) {
            if (!(Item is VCProjectItem))
                return;

            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileRenamed(vcItem, OldName);
        }
        /// <summary>
        /// Both parents are ignored, and the listener receives only the moved file.
        /// </summary>
        void ehItemMoved(object Item, object NewParent, object OldParent) {
            if (!(Item is VCProjectItem))
                return;

            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileMoved(vcItem);
        }
    }

}
