/*
 * Forwards Visual C++ project engine item events to one IVCProjectEngineEventsListener as DTE
 * Reference and ProjectItem notifications. The engine's events object is reached through the DTE
 * "VCProjects" automation object and its "VCProjectEngine" property. Start stores the listener and
 * subscribes the four eh handlers, and Stop unsubscribes them and drops the listener. Each handler
 * ignores arguments that are not a VCProjectItem, then the Check methods turn a VCFile into its
 * ProjectItem or a VCReference into its Reference, and only non-null results reach the listener.
 * Adds and removes are checked for files and references; renames and moves are checked for files
 * only.
 */
namespace DevExpress.ZenmeRix.VCProjectInfo {
    using System;
    using EnvDTE;
    using Microsoft.VisualStudio.VCProjectEngine;
    using VSLangProj;

    public partial class VCProjectEventsTracker {
        private DTE _Dte;
        private IVCProjectEngineEventsListener _Listener;
        /// <summary>
        /// Holds the exact events object that was subscribed, so that UnhookVCEvents detaches from
        /// the same instance.
        /// </summary>
        private VCProjectEngineEvents _Events;
        public VCProjectEventsTracker(DTE dte) {
            _Dte = dte;
        }
        /// <summary>
        /// Returns null when the DTE is missing or any step of the lookup chain yields nothing. Any
        /// exception is logged and also turns into null.
        /// </summary>
        VCProjectEngineEvents GetVCProjectEngineEvents(){
            if(_Dte == null) return null;
            try {
                Projects projects = _Dte.GetObject("VCProjects") as Projects;
                if(projects == null) return null;
                Property property = projects.Properties.Item("VCProjectEngine");
                if(property == null) return null;
                VCProjectEngine vcEngine = property.Object as VCProjectEngine;
                if(vcEngine == null) return null;

                return vcEngine.Events as VCProjectEngineEvents;
            } catch {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendMsg("VC language service is not installed.");
            }
            return null;
        }
        void HookVCEvents() {
            _Events = GetVCProjectEngineEvents();
            // Without a VC project engine nothing is subscribed, although Start has already stored
            // the listener.
            if(_Events == null) return;
            _Events.ItemAdded += ehItemAdded;
            _Events.ItemRemoved += ehItemRemoved;
            _Events.ItemRenamed += ehItemRenamed;
            _Events.ItemMoved += ehItemMoved;
        }
        void UnhookVCEvents() {
            if(_Events == null) return;
            _Events.ItemAdded -= ehItemAdded;
            _Events.ItemRemoved -= ehItemRemoved;
            _Events.ItemRenamed -= ehItemRenamed;
            _Events.ItemMoved -= ehItemMoved;
            // Clearing the field makes a second Stop, or a Stop without events, a no-op.
            _Events = null;
        }
        /// <summary>
        /// Each forwarding method skips the call while no listener is set.
        /// </summary>
        void ReferenceAdded(Reference reference) {
            if(_Listener != null)
                _Listener.ReferenceAdded(reference);
        }
        void ReferenceRemoved(Reference reference) {
            if(_Listener != null)
                _Listener.ReferenceRemoved(reference);
        }
        void ProjectItemAdded(ProjectItem projectItem) {
            if(_Listener != null)
                _Listener.ProjectItemAdded(projectItem);
        }
        void ProjectItemRemoved(ProjectItem projectItem) {
            if(_Listener != null)
                _Listener.ProjectItemRemoved(projectItem);
        }
        void ProjectItemMoved(ProjectItem projectItem) {
            if(_Listener != null)
                _Listener.ProjectItemMoved(projectItem);
        }
        void ProjectItemRenamed(ProjectItem projectItem, string oldName) {
            if(_Listener != null)
                _Listener.ProjectItemRenamed(projectItem, oldName);
        }
        /// <summary>
        /// Only a VCFile yields a ProjectItem, through its Object property; any other item kind
        /// gives null, so the file check does nothing.
        /// </summary>
        ProjectItem GetVCFileProjectItem(VCProjectItem item) {
            if(!(item is VCFile))
                return null;
            return ((VCFile)item).Object as ProjectItem;
        }
        /// <summary>
        /// Only a VCReference yields a DTE Reference; files and folders give null here.
        /// </summary>
        Reference GetVCReferenceItem(VCProjectItem item) {
            if(!(item is VCReference))
                return null;
            return ((VCReference)item).Reference as Reference;
        }
        void CheckVCReferenceAdded(VCProjectItem item){
            Reference reference = GetVCReferenceItem(item);
            if(reference != null)
                ReferenceAdded(reference);
        }
        void CheckVCReferenceRemoved(VCProjectItem item){
            Reference reference = GetVCReferenceItem(item);
            if(reference != null)
                ReferenceRemoved(reference);
        }
        void CheckVCFileAdded(VCProjectItem item) {
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemAdded(projectItem);
        }
        void CheckVCFileRemoved(VCProjectItem item){
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemRemoved(projectItem);
        }
        void CheckVCFileRenamed(VCProjectItem item, string oldName){
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemRenamed(projectItem, oldName);
        }
        void CheckVCFileMoved(VCProjectItem item){
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemMoved(projectItem);
        }
        /// <summary>
        /// The listener is set before hooking so that the first event raised already finds it.
        /// </summary>
        public void Start(IVCProjectEngineEventsListener listener) {
            _Listener = listener;
            HookVCEvents();
        }
        /// <summary>
        /// Events are detached before the listener is cleared.
        /// </summary>
        public void Stop() {
            UnhookVCEvents();
            _Listener = null;
        }
        /// <summary>
        /// Both checks run on every added item, and each forwards only when the item is of its own
        /// kind.
        /// </summary>
        void ehItemAdded(object Item, object ItemParent) {
            if(!(Item is VCProjectItem)) return;
            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileAdded(vcItem);
            CheckVCReferenceAdded(vcItem);
        }
        void ehItemRemoved(object Item, object ItemParent) {
            if(!(Item is VCProjectItem)) return;
            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileRemoved(vcItem);
            CheckVCReferenceRemoved(vcItem);
        }
        /// <summary>
        /// Passes the engine's old name along with the renamed file's ProjectItem.
        /// </summary>
        void ehItemRenamed(object Item, object ItemParent, string OldName) {
            if(!(Item is VCProjectItem)) return;
            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileRenamed(vcItem, OldName);
        }
        void ehItemMoved(object Item, object NewParent, object OldParent) {
            if(!(Item is VCProjectItem)) return;
            VCProjectItem vcItem = (VCProjectItem)Item;
            CheckVCFileMoved(vcItem);
        }
    }
}
