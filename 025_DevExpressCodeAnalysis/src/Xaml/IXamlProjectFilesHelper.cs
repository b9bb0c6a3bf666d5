using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>The IDE's side of the XAML language: the solution's projects and their XAML files, their text, and their changes.</summary>
	public interface IXamlProjectFilesHelper {
		event EventHandler<ProjectFileEventArgs> FileAdded;
		event EventHandler<ProjectFileEventArgs> FileChanged;
		event EventHandler<ProjectFileEventArgs> FileRemoved;
		event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;
		/// <summary>The file's text as the editor holds it, else as it is on disk; null for no such file.</summary>
		string GetDocumentText(string filePath);
		IEnumerable<string> GetProjectNames();
		IEnumerable<string> GetXamlFilePaths(string projectName);
		Project GetProject(string projectName);
	}
}
