using System;

namespace DevExpress.CodeRush.Common.EventsArgs {
	/// <summary>
	/// Names the project whose configuration changed.
	/// </summary>
	public class ProjectConfigurationChangedEventArgs : EventArgs {
		public ProjectConfigurationChangedEventArgs(string projectName, string configurationName) {
			ProjectName = projectName;
			ConfigurationName = configurationName;
		}
		public string ProjectName { get; private set; }
		public string ConfigurationName { get; private set; }
	}
}
