/*
 * Receives reference notifications for web site projects and raises them through EventNexus as
 * ReferenceEventArgs. HookWebSiteEvents and UnhookWebSiteEvents register or drop this listener for
 * a project only when the web project manager recognizes its project object as a web project, and
 * ignore null projects.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Projects;

namespace DevExpress.CodeRush.Core {
	public class WebSiteEventsListener : IProjectEventsListener {
		#region Private Methods
		/// <summary>
		/// Copies the ReferenceInfo's name, full path, strong name and, when there is a referenced
		/// project, that project's full name onto a WebSiteReference proxy; on any exception it
		/// logs and returns null, and ReferenceAdded or ReferenceRemoved then pass that null to
		/// EventNexus.
		/// </summary>
		private ReferenceEventArgs GetReferenceEventArgs(ReferenceInfo reference) {
			try {
				Project project = CodeRush.Project.GetProject(reference.Project);
				WebSiteReference referenceProxy = new WebSiteReference(project);
				referenceProxy.ReferenceInfo = reference;
				referenceProxy.SetName(reference.Name);
				referenceProxy.SetPath(reference.FullPath);
				referenceProxy.StrongNameString = reference.StrongName;
				if (reference.ReferencedProject != null)
					referenceProxy.SourceProjectFullName = reference.ReferencedProject.FullName;
				ReferenceEventArgs args = new ReferenceEventArgs(referenceProxy);
				return args;
			} catch (System.Exception ex) {
				LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex);
			}
			return null;
		}
		#endregion Private Methods

		public WebSiteEventsListener() : base() { }

		#region Public Methods
		public void HookWebSiteEvents(Project project) {
			if (project == null)
				return;
			if (!Manager.WebProject.IsWebProject(project.ProjectObject))
				return;
			Manager.WebProject.HookEvents(project.ProjectObject, this);
		}
		public void UnhookWebSiteEvents(Project project) {
			if (project == null)
				return;
			// The same web-project check guards unhooking, so a hooked project is unhooked only
			// while it is still recognized as a web project.
			if (!Manager.WebProject.IsWebProject(project.ProjectObject))
				return;
			Manager.WebProject.UnhookEvents(project.ProjectObject);
		}
		#endregion Public Methods

		#region IProjectEventsListener Members
		public void ReferenceAdded(ReferenceInfo reference) {
			ReferenceEventArgs args = this.GetReferenceEventArgs(reference);
			EventNexus.OnReferenceAdded(args);
		}
		public void ReferenceRemoved(ReferenceInfo reference) {
			ReferenceEventArgs args = this.GetReferenceEventArgs(reference);
			EventNexus.OnReferenceRemoved(args);
		}
		#endregion IProjectEventsListener Members
	}
}
