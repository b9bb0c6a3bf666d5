using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>
	/// The XAML language services over the IDE's project files helper: a file's document is read from the helper's
	/// text when first asked for and kept until the helper reports the file changed, added or removed; a change of the
	/// projects (a solution or project loaded, reloaded or removed) drops them all. HookEvents attaches these handlers
	/// to the helper's events, UnhookEvents detaches them.
	/// </summary>
	public abstract class XamlLanguageServices : IXamlLanguageServices {
		readonly Dictionary<string, XamlDocument> documents = new Dictionary<string, XamlDocument>(StringComparer.OrdinalIgnoreCase);

		protected abstract IXamlProjectFilesHelper ProjectFilesHelper { get; }

		public XamlDocument GetXamlDocument(string filePath, string projectName) {
			if (string.IsNullOrEmpty(filePath) || ProjectFilesHelper == null)
				return null;
			lock (documents) {
				XamlDocument document;
				if (documents.TryGetValue(filePath, out document) && (projectName == null || document.ProjectName == projectName))
					return document;
			}
			string text = ProjectFilesHelper.GetDocumentText(filePath);
			if (text == null)
				return null;
			var result = new XamlDocument(filePath, projectName, text, projectName == null ? null : ProjectFilesHelper.GetProject(projectName));
			lock (documents)
				documents[filePath] = result;
			return result;
		}

		public System.Threading.Tasks.Task<XamlProject> GetXamlProjectAsync(string projectName) {
			IXamlProjectFilesHelper helper = ProjectFilesHelper;
			if (helper == null || projectName == null || !helper.GetProjectNames().Contains(projectName, StringComparer.OrdinalIgnoreCase))
				return System.Threading.Tasks.Task.FromResult<XamlProject>(null);
			return System.Threading.Tasks.Task.Run(() => new XamlProject(this, projectName, helper.GetXamlFilePaths(projectName)));
		}

		void Forget(string filePath) {
			if (filePath == null)
				return;
			lock (documents)
				documents.Remove(filePath);
		}

		void OnFileChanged(object sender, ProjectFileEventArgs e) {
			Forget(e.FilePath);
		}

		void OnWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
			switch (e.Kind) {
				case WorkspaceChangeKind.SolutionAdded:
				case WorkspaceChangeKind.SolutionChanged:
				case WorkspaceChangeKind.SolutionCleared:
				case WorkspaceChangeKind.SolutionReloaded:
				case WorkspaceChangeKind.SolutionRemoved:
				case WorkspaceChangeKind.ProjectAdded:
				case WorkspaceChangeKind.ProjectReloaded:
				case WorkspaceChangeKind.ProjectRemoved:
					lock (documents)
						documents.Clear();
					break;
			}
		}

		protected void HookEvents() {
			IXamlProjectFilesHelper helper = ProjectFilesHelper;
			if (helper == null)
				return;
			helper.FileAdded += OnFileChanged;
			helper.FileChanged += OnFileChanged;
			helper.FileRemoved += OnFileChanged;
			helper.WorkspaceChanged += OnWorkspaceChanged;
		}

		protected void UnhookEvents() {
			IXamlProjectFilesHelper helper = ProjectFilesHelper;
			if (helper == null)
				return;
			helper.FileAdded -= OnFileChanged;
			helper.FileChanged -= OnFileChanged;
			helper.FileRemoved -= OnFileChanged;
			helper.WorkspaceChanged -= OnWorkspaceChanged;
		}
	}
}
