/*
 * Turns Visual Studio automation, editor and workspace services into the XAML project-files
 * contract. It lists project names, collects XAML file paths by walking project item trees, reads
 * document text and resolves Roslyn projects by name. Start subscribes to buffer, project-item and
 * workspace events, and each handler filters to XAML files and re-raises the change as FileAdded,
 * FileChanged, FileRemoved or WorkspaceChanged. Every handler logs its exceptions rather than
 * letting them propagate. Stop removes exactly the handlers Start added, so the two calls must be
 * paired.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Xaml;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeRush.VisualStudio.Utils;
using EnvDTE;
using EnvDTE80;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace DevExpress.CodeRush.XamlLanguage {
    [Export(typeof(DevExpress.CodeRush.Platform.IStartable))]
    [Export(typeof(DevExpress.CodeAnalysis.Xaml.IXamlProjectFilesHelper))]
    sealed class XamlProjectFilesHelper : DevExpress.CodeAnalysis.Xaml.IXamlProjectFilesHelper, DevExpress.CodeRush.Platform.IStartable {
        /// <summary>
        /// Declared null and filled by the MEF container through the Import attribute before Start
        /// dereferences it.
        /// </summary>
        [Import]
        internal ITextDocumentServices documentServices = null;

        [Import]
        internal IWorkspaceServices workspaceServices = null;

        [Import]
        IVsServices vsService { get; set; }

        [Import]
        internal IVSEvents vsEvents { get; set; }

        [Import]
        ISolutionServices SolutionServices { get; set; }

        public int Order { get { return 152; } }

        /// <summary>
        /// FileAdded and FileRemoved carry the containing project's name, while FileChanged always
        /// passes null for it.
        /// </summary>
        public event EventHandler<ProjectFileEventArgs> FileAdded;
        public event EventHandler<ProjectFileEventArgs> FileChanged;
        public event EventHandler<ProjectFileEventArgs> FileRemoved;

        /// <summary>
        /// Raised both by forwarding real workspace changes and by synthetic ProjectReloaded
        /// notifications on item add and rename.
        /// </summary>
        public event EventHandler<Microsoft.CodeAnalysis.WorkspaceChangeEventArgs> WorkspaceChanged;

        public string GetDocumentText(string filePath) {
            return documentServices.GetDocumentText(filePath);
        }
        /// <summary>
        /// This is a lazy iterator, so the solution is read when enumeration starts, not when the
        /// method is called, and projects with empty names are skipped.
        /// </summary>
        public IEnumerable<string> GetProjectNames() {
            var solution = vsService.DTE.Solution;
            if(solution == null)
                yield break;
            var projects = solution.GetProjects();
            if(projects == null)
                yield break;
            foreach(var project in projects) {
                var name = project.Name;
                if(!string.IsNullOrEmpty(name))
                    yield return name;
            }
        }
        /// <summary>
        /// Builds the list eagerly and returns an empty list, not null, when there is no solution,
        /// no project list or no matching project.
        /// </summary>
        public IEnumerable<string> GetXamlFilePaths(string projectName) {
            List<string> result = new List<string>();
            var solution = vsService.DTE.Solution;
            if(solution == null)
                return result;
            var projects = solution.GetProjects();
            if(projects == null)
                return result;
            // The suffix is cut by length, so "App-XamlProject" (16 characters) loses its last 13
            // characters and becomes "App".
            if(projectName.EndsWith("-XamlProject")) //fixed VSIX project template (DevExpress.CodeRush.Samples.XamlExtensibilityProjectTemplate)
                projectName = projectName.Remove(projectName.Length - "-XamlProject".Length);
            // Names are compared exactly, and if several projects share a name the first one wins.
            var foundProject = projects.FirstOrDefault((p) => { return p.Name == projectName; });
            if(foundProject == null)
                return result;
            ProjectItems items = foundProject.ProjectItems;
            if(items != null)
                FindXamlFiles(items, result);
            return result;
        }
        /// <summary>
        /// Walks the tree depth-first, so files found in an item's children are added before the
        /// item's own file.
        /// </summary>
        private void FindXamlFiles(EnvDTE.ProjectItems projectItems, List<string> result) {  //ProjectItem.ProjectItems can have a null value when the specified project can't be loaded for some reason
            foreach(var projectItem in projectItems) {
                ProjectItem item = projectItem as ProjectItem;
                if(item == null)
                    continue;
                ProjectItems subItems = item.ProjectItems;
                if(subItems != null)
                    FindXamlFiles(subItems, result);
                // Items backed by several files are skipped, and only single-file items whose name
                // maps to XAML are collected.
                if(item.FileCount == 1) {
                    string fileName = item.FileNames[0];
                    if(fileName.GetLanguageFromFileNameOrExtension() == "XAML")
                        result.Add(fileName);
                }
            }
        }

        void WorkspaceServices_WorkspaceChanged(object sender, Microsoft.CodeAnalysis.WorkspaceChangeEventArgs e) {
            try {
                WorkspaceChanged?.Invoke(this, e);
            } catch(System.Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// A rename carries no file details, so listeners get a ProjectReloaded change with null
        /// solutions and ids as a signal to rescan.
        /// </summary>
        void VsEvents_ProjectItemRenamed(object sender, ProjectItemRenamedEventArgs e) {
            try {
                WorkspaceChanged?.Invoke(this, new Microsoft.CodeAnalysis.WorkspaceChangeEventArgs(WorkspaceChangeKind.ProjectReloaded, null, null, null, null));
            } catch(System.Exception ex) {
                Log.SendException(ex);
            }
        }
        void VsEvents_ProjectItemRemoved(object sender, ProjectItemEventArgs e) {
            try {
                ProjectItem item = e.ProjectItem;
                // Bails out early for null items and multi-file items before any file name is
                // read.
                if(item == null || item.FileCount != 1)
                    return;
                string fileName = item.FileNames[0];
                if(fileName.GetLanguageFromFileNameOrExtension() != "XAML")
                    return;
                FileRemoved?.Invoke(this, new ProjectFileEventArgs(fileName, item?.ContainingProject?.Name));
            } catch(System.Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// WorkspaceChanged is raised before the XAML filter, so every added item triggers it, but
        /// only single-file XAML items also raise FileAdded.
        /// </summary>
        void VsEvents_ProjectItemAdded(object sender, ProjectItemEventArgs e) {
            try {
                WorkspaceChanged?.Invoke(this, new Microsoft.CodeAnalysis.WorkspaceChangeEventArgs(WorkspaceChangeKind.ProjectReloaded, null, null, null, null));
                ProjectItem item = e.ProjectItem;
                if(item == null || item.FileCount != 1)
                    return;
                string fileName = item.FileNames[0];
                if(fileName.GetLanguageFromFileNameOrExtension() != "XAML")
                    return;
                FileAdded?.Invoke(this, new ProjectFileEventArgs(fileName, item?.ContainingProject?.Name));
            } catch(System.Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// A buffer knows its file path but not its project, so FileChanged is raised with a null
        /// project name.
        /// </summary>
        void DocumentServices_TextBufferChanged(object sender, TextBufferChangedEventArgs e) {
            try {
                var buffer = sender as ITextBuffer;
                if(buffer == null)
                    return;
                string filePath = buffer.GetFilePath();
                if(string.IsNullOrEmpty(filePath))
                    return;
                // The second test strips one extension, so a path like MainWindow.xaml.cs is
                // tested as MainWindow.xaml. Code-behind edits therefore raise FileChanged when
                // that inner name maps to XAML.
                if(filePath.GetLanguageFromFileNameOrExtension() != "XAML" && Path.GetFileNameWithoutExtension(filePath).GetLanguageFromFileNameOrExtension() != "XAML")
                    return;
                FileChanged?.Invoke(this, new ProjectFileEventArgs(filePath, null));
            } catch(System.Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// Each handler is added once per call, and Stop must run the matching removals before the
        /// imported services go away.
        /// </summary>
        public void Start() {
            documentServices.TextBufferChanged += DocumentServices_TextBufferChanged;
            vsEvents.ProjectItemAdded += VsEvents_ProjectItemAdded;
            vsEvents.ProjectItemRemoved += VsEvents_ProjectItemRemoved;
            vsEvents.ProjectItemRenamed += VsEvents_ProjectItemRenamed;
            workspaceServices.WorkspaceChanged += WorkspaceServices_WorkspaceChanged;
        }

        /// <summary>
        /// Mirrors Start handler for handler, so any subscription added there must also be removed
        /// here.
        /// </summary>
        public void Stop() {
            documentServices.TextBufferChanged -= DocumentServices_TextBufferChanged;
            vsEvents.ProjectItemAdded -= VsEvents_ProjectItemAdded;
            vsEvents.ProjectItemRemoved -= VsEvents_ProjectItemRemoved;
            vsEvents.ProjectItemRenamed -= VsEvents_ProjectItemRenamed;
            workspaceServices.WorkspaceChanged -= WorkspaceServices_WorkspaceChanged;
        }

        /// <summary>
        /// Returns null when there is no active solution or no project with that name. It strips
        /// the same "-XamlProject" suffix as GetXamlFilePaths, so both methods resolve the same
        /// project name.
        /// </summary>
        public Microsoft.CodeAnalysis.Project GetProject(string projectName) {
            Microsoft.CodeAnalysis.Solution solution = SolutionServices?.ActiveSolution;
            if(solution == null)
                return null;
            if(projectName.EndsWith("-XamlProject")) //fixed VSIX project template (DevExpress.CodeRush.Samples.XamlExtensibilityProjectTemplate)
                projectName = projectName.Remove(projectName.Length - "-XamlProject".Length);
            return solution.Projects.FirstOrDefault((p) => p.Name == projectName);
        }
    }
}
