using System;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>A file of a project (null when it is not known) that was added, changed or removed.</summary>
	public class ProjectFileEventArgs : EventArgs {
		public ProjectFileEventArgs(string filePath, string projectName) {
			FilePath = filePath;
			ProjectName = projectName;
		}

		public string FilePath { get; }
		public string ProjectName { get; }
	}
}
