using System;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.VSCore;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VSLangProj80;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Represents a Visual Studio Project within a Visual Studio Solution.
	/// </summary>
	public partial class VSProject : Project {
		private VSLangProj.VSProject _VSProjectObject;
		private bool _EventsHooked = false;
		private VSLangProj.ImportsEvents _ImportsEvents;
		private VSLangProj.ReferencesEvents _ReferencesEvents;
		/// <summary>
		/// Events are hooked in the constructor and unhooked only through Dispose(true), so an
		/// undisposed instance keeps receiving and raising events.
		/// </summary>
		protected internal VSProject(EnvDTE.Project project)
			: base(project) {
			// Cast the project object to a VSProject instance.
			_VSProjectObject = project.Object as VSLangProj.VSProject;
			HookEvents();
		}
		protected override void Dispose(bool disposing) {
			if (disposing)
				UnhookEvents();
		}
		/// <summary>
		/// A project whose object is no VSLangProj project (or has no such events) hooks nothing.
		/// </summary>
		private void HookEvents() {
			if (_EventsHooked || _VSProjectObject == null || _VSProjectObject.Events == null)
				return;
			_ImportsEvents = _VSProjectObject.Events.ImportsEvents;
			if (_ImportsEvents != null) {
				_ImportsEvents.ImportAdded += ehImportsEvents_ImportAdded;
				_ImportsEvents.ImportRemoved += ehImportsEvents_ImportRemoved;
			}
			_ReferencesEvents = _VSProjectObject.Events.ReferencesEvents;
			if (_ReferencesEvents != null) {
				_ReferencesEvents.ReferenceAdded += ehReferenceAdded;
				_ReferencesEvents.ReferenceChanged += ehReferenceChanged;
				_ReferencesEvents.ReferenceRemoved += ehReferenceRemoved;
			}
			_EventsHooked = true;
		}
		private void UnhookEvents() {
			if (!_EventsHooked)
				return;
			if (_ImportsEvents != null) {
				_ImportsEvents.ImportAdded -= ehImportsEvents_ImportAdded;
				_ImportsEvents.ImportRemoved -= ehImportsEvents_ImportRemoved;
				_ImportsEvents = null;
			}
			if (_ReferencesEvents != null) {
				_ReferencesEvents.ReferenceAdded -= ehReferenceAdded;
				_ReferencesEvents.ReferenceChanged -= ehReferenceChanged;
				_ReferencesEvents.ReferenceRemoved -= ehReferenceRemoved;
				_ReferencesEvents = null;
			}
			_EventsHooked = false;
		}
		private void ehImportsEvents_ImportAdded(string bstrImport) {
			LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendMsg("Import added: {0}", bstrImport);
			EventNexus.OnImportAdded(new ImportEventArgs(this, bstrImport));
		}

		private void ehImportsEvents_ImportRemoved(string bstrImport) {
			LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendMsg("Import removed: {0}", bstrImport);
			EventNexus.OnImportRemoved(new ImportEventArgs(this, bstrImport));
		}

		private void ehReferenceAdded(VSLangProj.Reference pReference) {
			LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendMsg("Reference added: {0}", pReference.Name);
			EventNexus.OnReferenceAdded(new ReferenceEventArgs(new VSReference(this, pReference)));
		}

		private void ehReferenceChanged(VSLangProj.Reference pReference) {
			LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendMsg("Reference changed: {0}", pReference.Name);
			EventNexus.OnReferenceChanged(new ReferenceEventArgs(new VSReference(this, pReference)));
		}

		private void ehReferenceRemoved(VSLangProj.Reference pReference) {
			LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendMsg("Reference removed: {0}", pReference.Name);
			EventNexus.OnReferenceRemoved(new ReferenceEventArgs(new VSReference(this, pReference)));
		}

		#region Internal Properties
		internal VSLangProj.VSProject VSProjectObject { get { return _VSProjectObject; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns true if a reference with the specified name exists within the project.
		/// </summary>
		/// <param name="referenceName">The project name of the desired reference.</param>
		public bool HasReference(string referenceName) {
			VSLangProj.Reference VSReference = _VSProjectObject.References.Find(referenceName);
			return VSReference != null;
		}

		/// <summary>
		/// Adds a reference to the project, if it does not already exist. Returns the new reference.
		/// </summary>
		public override DevExpress.CodeRush.Core.Reference AddReference(string assemblyName) {
			// First try and find the reference
			VSLangProj.Reference vsReference = _VSProjectObject.References.Find(assemblyName);
			// If not found, try and add the reference to the project references
			if (vsReference == null) {
				try {
					vsReference = _VSProjectObject.References.Add(assemblyName);
				} catch (Exception ex) {
					LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendException("An exception has been thrown while adding a reference: " + assemblyName, ex);
				}
				try {
					// Be sure to set copylocal to false
					if (vsReference != null)
						vsReference.CopyLocal = false;
				} catch (Exception ex) {
					LogBase<global::DevExpress.CodeRush.Diagnostics.Core.Log>.SendException("An exception has been thrown while setting a CopyLocal property for: " + assemblyName, ex);
				}
			}
			if (vsReference == null) return null;
			// Wrap the reference and return it.
			return new VSReference(this, vsReference);
		}

		public Reference AddProjectReference(string projectName) {
			return CodeRush.Solution.AddProjectReference(Name, projectName);
		}

		/// <summary>
		/// Removes a VSReference to the ProjectElement, with the specified file name from the Project. A string comparison is done which ignores case and culture.
		/// </summary>
		/// <param name="assemblyName">The file name of the ProjectElement to remove. The should not include the path to the ProjectElement.</param>
		public void RemoveReference(string assemblyName) {
			// Try to find the reference.
			VSLangProj.Reference vsReference = _VSProjectObject.References.Find(assemblyName);
			// If found, remove it.
			if (vsReference != null)
				vsReference.Remove();
		}

		/// <summary>
		/// Removes a project reference to the ProjectElement, with the specified file name from the Project. A string comparison is done which ignores case and culture.
		/// </summary>
		/// <param name="projectName">The name of the ProjectElement to remove. The should not include the path to the ProjectElement.</param>
		public void RemoveProjectReference(string projectName) {
			// find the project
			// find the reference
			// remove the reference
			EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(projectName);
			if (project == null) return;
			VSLangProj.Reference vsReference = _VSProjectObject.References.Find(projectName);
			if (vsReference != null)
				vsReference.Remove();
		}
		#endregion
		/// <summary>
		/// Any failure, including a missing property, gives an empty string rather than an
		/// exception.
		/// </summary>
		public string OutputFileName {
			get {
				try {
					return ProjectObject.Properties.Item("OutputFileName").Value.ToString();
				} catch {
					return string.Empty;
				}
			}
		}
		public string OutputPath {
			get {
				try {
					// Reads from the active configuration, so the value changes when the
					// configuration changes.
					return ProjectObject.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString();
				} catch {
					return string.Empty;
				}
			}
		}
	}
}
