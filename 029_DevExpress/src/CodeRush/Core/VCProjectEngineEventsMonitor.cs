/*
 * Relays Visual C++ project engine notifications to EventNexus: reference additions and removals
 * become ReferenceEventArgs wrapping a VSReference, project item adds, removes and renames pass
 * straight through, and item moves are dropped. Subscription is not tied to monitor
 * initialization, because HookEvents registers this listener with the VC project manager and
 * UnHookEvents removes it, each logging rather than throwing on failure.
 */
using System;
using DXC = DevExpress.ZenmeRix;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.VSCore;
using EnvDTE;
using DevExpress.ZenmeRix.VCProjectInfo;

namespace DevExpress.CodeRush.Core {
	internal sealed class VCProjectEngineEventsMonitor : Monitor, IVCProjectEngineEventsListener {
		#region construction and finalization
		/// <summary>
		/// Left empty because subscribing is done through HookEvents and UnHookEvents.
		/// </summary>
		protected internal override void InitializeMonitor(InitializeCause cause) {
		}
		protected internal override void FinalizeMonitor(FinalizeCause cause) {
		}
		#endregion construction and finalization
		#region implementation
		protected internal override string Name { get { return "VCProjectEngineEventsMonitor"; } }

		/// <summary>
		/// Gives empty ReferenceEventArgs for a null reference or when no CodeRush project matches
		/// the reference's containing project; any exception is logged and yields null, which the
		/// reference callbacks pass on to EventNexus as is.
		/// </summary>
		private ReferenceEventArgs GetReferenceEventArgs(VSLangProj.Reference reference) {
			try {
				ReferenceEventArgs args = new ReferenceEventArgs();
				if (reference == null)
					return args;
				DevExpress.CodeRush.Core.Project project = CodeRush.Project.GetProject(reference.ContainingProject);
				if (project == null)
					return args;
				VSReference csReference = new VSReference(project, reference);
				return new ReferenceEventArgs(csReference);
			} catch (Exception ex) {
				LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex);
			}
			return null;
		}
		internal void HookEvents() {
			try {
				Manager.VCProject.HookEvents(this);
			} catch (Exception ex) {
				LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex);
			}
		}
		internal void UnHookEvents() {
			try {
				Manager.VCProject.UnhookEvents();
			} catch (Exception ex) {
				LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex);
			}
		}
		#endregion implementation

		#region IVCProjectEngineEventsListener Members

		void IVCProjectEngineEventsListener.ReferenceAdded(VSLangProj.Reference reference) {
			EventNexus.OnReferenceAdded(this.GetReferenceEventArgs(reference));
		}

		void IVCProjectEngineEventsListener.ReferenceRemoved(VSLangProj.Reference reference) {
			EventNexus.OnReferenceRemoved(this.GetReferenceEventArgs(reference));
		}

		void IVCProjectEngineEventsListener.ProjectItemAdded(ProjectItem projectItem) {
			EventNexus.OnProjectItemAdded(projectItem);
		}

		void IVCProjectEngineEventsListener.ProjectItemRemoved(ProjectItem projectItem) {
			EventNexus.OnProjectItemRemoved(projectItem);
		}

		/// <summary>
		/// Moves are accepted but not relayed.
		/// </summary>
		void IVCProjectEngineEventsListener.ProjectItemMoved(ProjectItem projectItem) {
		}

		void IVCProjectEngineEventsListener.ProjectItemRenamed(ProjectItem projectItem, string oldName) {
			EventNexus.OnProjectItemRenamed(projectItem, oldName);
		}

		#endregion
	}

}
