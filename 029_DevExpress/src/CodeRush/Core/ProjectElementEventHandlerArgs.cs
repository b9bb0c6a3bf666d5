using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Carries the project element an event is about, such as the project about to be removed
	/// from the source model.
	/// </summary>
	public class ProjectElementEventHandlerArgs : EventArgs {
		private readonly ProjectElement _Project;

		public ProjectElementEventHandlerArgs(ProjectElement project) {
			_Project = project;
		}
		public ProjectElement Project {
			get { return _Project; }
		}
	}
}
