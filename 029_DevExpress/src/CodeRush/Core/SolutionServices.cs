using EnvDTE;
using EnvDTE80;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Collections;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Platform;
using VSLangProj;
using DevExpress.CodeRush.Diagnostics.Core;
#pragma warning disable 1591

namespace DevExpress.CodeRush.Core 
{
	/// <summary>
	/// Solution-wide helpers over the IDE automation model. Lookups walk the project tree depth
	/// first and return the first match, so when two projects or items share a name or path, the
	/// one reached first wins.
	/// </summary>
	public sealed class SolutionServices : Service, ISolutionService {
		internal enum AddItemType { File, Directory };
		internal enum ProjectItemOperation { Delete, Exclude };
		internal SolutionServices()
			: base() {
		}
		#region Protected methods
		/// <summary>
		/// Registration with the parser happens after base initialization, so the parser only sees
		/// a service that is already set up.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause) {
			base.InitializeService(cause);
			ParserServices.RegisterSolutionService(this);
		}
		/// <summary>
		/// Base finalization runs before the parser drops its reference to this service.
		/// </summary>
		protected internal override void FinalizeService(FinalizeCause cause) {
			base.FinalizeService(cause);
			ParserServices.UnregisterSolutionService();
		}
		#endregion
		protected internal override string Name {
			get { return "Solution"; }
		}
		#region Private methods
		/// <summary>
		/// Shared by the public add methods. Empty input or an unknown project is logged and
		/// ignored rather than thrown, and any failure of the add itself is caught and logged.
		/// </summary>
		void AddItemToProject(string projectName, string name, AddItemType itemType) {
			string stringType = itemType == AddItemType.File ? "file" : "directory"; // no translation needed
			string stringItem = itemType == AddItemType.File ? "filePath" : "directoryName"; // no translation needed
			if (CodeRush.StrUtil.IsNullOrEmpty(projectName)) {
				Log.SendErrorWithStackTrace(String.Format("Cannot add {0} to project because {1} is null or empty.", stringType, stringItem));
				return;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(name)) {
				Log.SendErrorWithStackTrace(String.Format("Cannot add {0} to project because {1} is null or empty.", stringType, stringItem));
				return;
			}
			EnvDTE.Project envDTEProject = FindEnvDTEProject(projectName);
			if (envDTEProject == null) {
				Log.SendWarningWithStackTrace("No project was found with the name, '{0}'", projectName);
				return;
			}
			try {
				if (itemType == AddItemType.File)
					envDTEProject.ProjectItems.AddFromFile(name);
				else if (itemType == AddItemType.Directory)
					envDTEProject.ProjectItems.AddFromDirectory(name);
			}
			catch (Exception ex) {
				Log.SendException(String.Format("Exception raised while adding {2}, '{0}', to the '{1}' project.", name, projectName, stringType), ex);
			}
		}
		/// <summary>
		/// An item matches only when its file name equals the path exactly, with case and
		/// separators as given. A folder path therefore has to carry the trailing separator the IDE
		/// reports, which is why callers run directory names through AddDirSeparatorIfNeed.
		/// </summary>
		bool IsValidProjectItemPath(ProjectItem projItem, string path) {
			if (projItem == null)
				return false;
			string filePath = "";
			try {
				// Physical files are read at index 0 and all other items at index 1. Any failure
				// to read a name counts as no match instead of aborting the search.
				short fileNameIndex = 1;
				if (projItem.IsPhysicalFile())
					fileNameIndex = 0;
				filePath = projItem.get_FileNames(fileNameIndex);
			}
			catch {
				filePath = "";
			}
			return filePath == path;
		}
		/// <summary>
		/// This attribute lets the catch below also receive corrupted-state exceptions raised by
		/// misbehaving project hierarchies, so one broken node is logged and skipped and the rest
		/// of the tree is still searched.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		EnvDTE.Project FindEnvDTEProject(ProjectItems projectItems, string name) {
			if ((projectItems == null) || (name == null))
				return null;
			// Solution folders and nested projects show up as items whose SubProject is set. Only
			// those are followed, and the search descends into every subproject even when it is
			// not a valid match itself.
			foreach (ProjectItem projectItem in projectItems) {
				if (projectItem != null)
					try {
						if (projectItem.SubProject == null)
							continue;
						if (projectItem.SubProject.IsValidProject())
							if ((projectItem.SubProject.Name == name) || (projectItem.SubProject.FullName == name))
								return projectItem.SubProject;
						EnvDTE.Project nestedProject = FindEnvDTEProject(projectItem.SubProject.ProjectItems, name);
						if (nestedProject != null)
							return nestedProject;
					}
					catch (Exception ex) {
						Log.SendException(ex);
					}
			}
			return null;
		}
		/// <summary>
		/// Top-level entry of the name search. It has no catch of its own, so the public caller
		/// guards it.
		/// </summary>
		EnvDTE.Project FindEnvDTEProject(Projects projects, string name) {
			if ((projects == null) || (name == null))
				return null;
			foreach (EnvDTE.Project project in projects) {
				if (project != null) {
					if (project.IsValidProject())
						if ((project.Name == name) || (project.FullName == name))
							return project;
					EnvDTE.Project nestedProject = FindEnvDTEProject(project.ProjectItems, name);
					if (nestedProject != null)
						return nestedProject;
				}
			}
			return null;
		}
		/// <summary>
		/// Built-in languages map to the identifiers used by the template lookup. Any other
		/// language passes its active id through unchanged.
		/// </summary>
		string GetCurrentLanguageId() {
			if (CodeRush.Language.IsCSharp) {
				return "CSharp"; // Do not translate
			}
			if (CodeRush.Language.IsBasic) {
				return "VisualBasic"; // Do not translate
			}
			return CodeRush.Language.Active;
		}
		/// <summary>
		/// The 1-based walk deletes or excludes the first item whose file list contains filePath,
		/// then stops at that level. A nested match stops only the nested call, so the outer loop
		/// keeps scanning later siblings. Once an item is removed, Count shrinks while index keeps
		/// going, so the sibling after it is skipped.
		/// </summary>
		internal void RemoveProjectItemWithName(ProjectItems projectItems, string filePath, ProjectItemOperation operation) {
			if (projectItems == null)
				return;
			if (filePath == null)
				return;
			for (int index = 1; index <= projectItems.Count; index++) {
				ProjectItem projectItem = projectItems.Item(index);
				short fileCount = projectItem.FileCount;
				bool fileFound = false;
				for (short fileIndex = 1; fileIndex <= fileCount; fileIndex++) {
					if (projectItem.get_FileNames(fileIndex) == filePath) {
						if (operation == ProjectItemOperation.Delete) {
							// An unsaved item is saved before it is deleted.
							if (!projectItem.Saved)
								projectItem.Save("");
							projectItem.Delete();
						}
						else if (operation == ProjectItemOperation.Exclude) {
							projectItem.Remove();
						}
						fileFound = true;
						break;
					}
				}
				// A matched item has already been removed, so the loop breaks before descending
				// into its children.
				if (fileFound)
					break;
				RemoveProjectItemWithName(projectItem.ProjectItems, filePath, operation);
			}
		}
		/// <summary>
		/// The overload without an operation always deletes.
		/// </summary>
		internal void RemoveProjectItemWithName(ProjectItems projectItems, string filePath) {
			RemoveProjectItemWithName(projectItems, filePath, ProjectItemOperation.Delete);		
		}
		#endregion
		#region Public methods+properties
		/// <summary>
		/// Adds a full path file to the project
		/// </summary>
		/// <param name="projectName">Name of the project</param>
		/// <param name="filePath">Full file path</param>
		public void AddFileToProject(string projectName, string filePath) {
			AddItemToProject(projectName, filePath, AddItemType.File);
		}
		/// <summary>
		/// Adds a directory to the project.
		/// </summary>
		/// <param name="projectName">Name of the project</param>
		/// <param name="directoryName">Name of the directory</param>
		public void AddDirectoryToProject(string projectName, string directoryName) {
			// The folder path is added one level at a time. Any folder under the project directory
			// that is not yet known to the project is added first, through recursion, and then
			// this directory is added below its parent item.
			EnvDTE.Project envDTEProject = CodeRush.Solution.FindEnvDTEProject(projectName);
			// Check if the directory have already existed.
			if (envDTEProject == null)
				return;
			ProjectItem projectItem = CodeRush.Solution.FindProjectItemByPath(envDTEProject,PathUtils.AddDirSeparatorIfNeed(directoryName));
			if (projectItem != null)
				return;
			// Get the project dir path.
			string projectDirPath = System.IO.Path.GetDirectoryName(envDTEProject.FileName);
			// If the directoryName is the same as the projectDirPath.
			if (string.Compare((projectDirPath), directoryName, true) == 0 || (!directoryName.StartsWith(projectDirPath, StringComparison.OrdinalIgnoreCase)))
				return;
			// Get the parent dir path.
			string parentDirPath = System.IO.Path.GetDirectoryName(directoryName);
			// If the parent dir path is project dir path, directly add it.
			if (string.Compare(parentDirPath, projectDirPath, true) == 0) {
				AddItemToProject(projectName, directoryName, AddItemType.Directory);
				return;
			}
			// Add a '\' to indicate this is dir and not file.
			string parentDirPathWithSlash = PathUtils.AddDirSeparatorIfNeed(parentDirPath);
			// Check if the parent dir have already existed.
			ProjectItem parentDir = CodeRush.Solution.FindProjectItemByPath(envDTEProject, parentDirPathWithSlash);
			if (parentDir == null) {
				// If parent dir doesn't exist, recursively add it and its parent dirs.
				AddDirectoryToProject(projectName, parentDirPath);
				// Refind the parent dir.
				parentDir = CodeRush.Solution.FindProjectItemByPath(envDTEProject, parentDirPathWithSlash);
			}
			// If the parent still cannot be found after the recursive add, the call ends silently.
			if (parentDir == null) {
				// If parent dir doesn't exist, return.
				return;
			}
			parentDir.ProjectItems.AddFromDirectory(directoryName);
		}
		/// <summary>
		/// Check if the project with the specified projectName have a directory called directoryName.
		/// </summary>
		/// <param name="projectName">The project name.</param>
		/// <param name="directoryName">The directory name.</param>
		/// <returns>True if the project have a directory called directoryName, false otherwise.</returns>
		public bool ProjectDirectoryIsExist(string projectName, string directoryName) {
			EnvDTE.Project envDTEProject = CodeRush.Solution.FindEnvDTEProject(projectName);
			if (envDTEProject == null)
				return false;
			ProjectItem projectItem = CodeRush.Solution.FindProjectItemByPath(envDTEProject, PathUtils.AddDirSeparatorIfNeed(directoryName));
			return (projectItem != null);		
		}
		/// <summary>
		/// Add a project to the solution
		/// </summary>
		/// <param name="templateName">The template name</param>
		/// <param name="projectName">The project name</param>
		/// <returns>The added project</returns>
		public EnvDTE.Project AddProject(string templateName, string projectName) {
			Solution solution = CodeRush.Solution.Active;
			// The cast to Solution2 is required to reach GetProjectTemplate. The template is
			// looked up for the language of the active editor.
			Solution2 insolition = (Solution2)solution;
			string language = GetCurrentLanguageId();
			string templatePath = insolition.GetProjectTemplate(templateName, language);
			if (string.IsNullOrEmpty(templatePath))
				return null;
			// It's important to pass absolute path as 2nd parameter.
			// Otherwise project would be added in solution folder even if
			// we later try to exclude it from the project tree explicitly.
			string projectLocation = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(solution.FullName), projectName);
			// Some templates make AddFromTemplate return null even though the project was created,
			// so the name lookup below is used as a fallback.
			EnvDTE.Project addedProject = solution.AddFromTemplate(templatePath, projectLocation, projectName, false);
			if (addedProject == null)
				addedProject = CodeRush.Solution.FindEnvDTEProject(projectName);
			if (addedProject == null)
				return null;
			return addedProject;
		}
		/// <summary>
		/// The hash compared here is that of project.Object, the language-specific project object,
		/// not of the EnvDTE.Project wrapper. A match must also be a valid project.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.Project FindEnvDTEProjectByHashCode(int code) {
			try {
				EnvDTE.Projects projects = Active.Projects;
				if (projects == null)
					return null;
				return FindEnvDTEProjectByHashCode(projects, code);
			}
			catch (Exception ex) {
				Log.SendException("Exception raised while searching for an EnvDTE.Project by HashCode", ex);
			}
			return null;
		}
		/// <summary>
		/// Walks the solution the same way as the name search, but compares by hash.
		/// </summary>
		EnvDTE.Project FindEnvDTEProjectByHashCode(EnvDTE.Projects projects, int code) {
			if (projects == null)
				return null;
			foreach (EnvDTE.Project project in projects) {
				if (project != null) {
					if (project.Object != null && project.Object.GetHashCode() == code && project.IsValidProject())
						return project;
					EnvDTE.Project nestedProject = FindEnvDTEProjectByHashCode(project.ProjectItems, code);
					if (nestedProject != null)
						return nestedProject;
				}
			}
			return null;
		}
		/// <summary>
		/// Failures on single items are logged and skipped, so the search continues.
		/// </summary>
		EnvDTE.Project FindEnvDTEProjectByHashCode(ProjectItems projectItems, int code) {
			if (projectItems == null)
				return null;
			foreach (ProjectItem projectItem in projectItems) {
				if (projectItem != null)
					try {
						if (projectItem.SubProject == null)
							continue;
						if (projectItem.SubProject.Object != null && projectItem.SubProject.Object.GetHashCode() == code && projectItem.SubProject.IsValidProject())
							return projectItem.SubProject;
						EnvDTE.Project envDTEProject = FindEnvDTEProjectByHashCode(projectItem.SubProject.ProjectItems, code);
						if (envDTEProject != null)
							return envDTEProject;
					}
					catch (Exception ex) {
						Log.SendException(ex);
					}
			}
			return null;
		}
		/// <summary>
		/// Searches the solution for an EnvDTE.Project with the specified name.
		/// </summary>
		/// <param name="name">Project name to find.</param>
		/// <returns>Returns a reference to the EnvDTE.Project if found; otherwise, returns a null reference (<b>Nothing</b> in Visual Basic).</returns>
		public EnvDTE.Project FindEnvDTEProject(string name) {
			try {
				EnvDTE.Projects projects = Active.Projects;
				if (projects == null)
					return null;
				return FindEnvDTEProject(projects, name);
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception raised while searching for an EnvDTE.Project with the name, '{0}'", name), ex);
			}
			return null;
		}
		/// <summary>
		/// Using the <c>projectItems</c> and the path to a project item, find the project item with the <c>path</c>.
		/// </summary>
		/// <param name="projectItems">The project items.</param>
		/// <param name="path">The path of the project item to find.</param>
		/// <returns>The project item with the <c>path</c> specified.</returns>
		public EnvDTE.ProjectItem FindProjectItemByPath(ProjectItems projectItems, string path) {
			// Each child is checked before its subtree. A nested result is checked again, which
			// repeats a test the recursive call has already passed.
			if ((projectItems == null) || (projectItems.Count == 0) || (path == null) || (path == string.Empty)) return null;
			foreach (ProjectItem projectItem in projectItems) {
				if (IsValidProjectItemPath(projectItem, path)) return projectItem;
				ProjectItem innerItem = FindProjectItemByPath(projectItem.ProjectItems, path);
				if (IsValidProjectItemPath(innerItem, path)) return innerItem;
			}
			return null;
		}
		/// <summary>
		/// Using an EnvDTE.Project and the path to a project item, find the project item.
		/// </summary>
		/// <param name="project">The project to search.</param>
		/// <param name="path">The path of the project item.</param>
		/// <returns>The project item with the <c>path</c> specified.</returns>
		public EnvDTE.ProjectItem FindProjectItemByPath(EnvDTE.Project project, string path) {
			if ((project == null) || (path == null) || (path == string.Empty)) return null;
			return FindProjectItemByPath(project.ProjectItems, path);
		}
		/// <summary>
		/// Using the <c>projectItems</c> and the name of a project item, find the project item with that name.
		/// </summary>
		/// <param name="projectItems">The project items.</param>
		/// <param name="name">The name of the project item to find.</param>
		/// <returns>The project item with the <c>name</c> specified.</returns>
		public EnvDTE.ProjectItem FindProjectItemByName(ProjectItems projectItems, string name) {
			// Item names are compared with exact, case-sensitive equality. Items are walked depth
			// first, in 1-based index order.
			if ((projectItems == null) || (projectItems.Count == 0) || (name == null) || (name == string.Empty)) return null;
			int projectItemCount = projectItems.Count;
			for (int index = 1; index <= projectItemCount; index++) {
				EnvDTE.ProjectItem projectItem = projectItems.Item(index);
				if (projectItem.Name == name)
					return projectItem;
				EnvDTE.ProjectItem innerMatch = FindProjectItemByName(projectItem.ProjectItems, name);
				if (innerMatch != null)
					return innerMatch;
			}
			return null;
		}
		/// <summary>
		/// Using an EnvDTE.Project and the name of a project item, find the project item.
		/// </summary>
		public EnvDTE.ProjectItem FindProjectItemByName(EnvDTE.Project project, string name) {
			if ((project == null) || (name == null) || (name == string.Empty)) return null;
			return FindProjectItemByName(project.ProjectItems, name);
		}
		/// <summary>
		/// Removes a file from a project in the Solution.
		/// </summary>
		/// <param name="projectName">Name of the project in which the file resides.</param>
		/// <param name="filePath">Path name of the file to remove.</param>
		public void RemoveFileFromProject(string projectName, string filePath) {
			if (CodeRush.StrUtil.IsNullOrEmpty(projectName)) {
				Log.SendErrorWithStackTrace("Cannot remove file from the project because projectName is null or empty.");
				return;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(filePath)) {
				Log.SendErrorWithStackTrace("Cannot remove file from the project because filePath is null or empty.");
				return;
			}
			EnvDTE.Project envDTEProject = FindEnvDTEProject(projectName);
			if (envDTEProject == null) {
				Log.SendWarningWithStackTrace("No project was found with the name, '{0}'", projectName);
				return;
			}
			try {
				ProjectItems projectItems = envDTEProject.ProjectItems;
				RemoveProjectItemWithName(projectItems, filePath);
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception raised while removing the file, '{0}', to the '{1}' project.", filePath, projectName), ex);
			}
		}
		/// <summary>
		/// Rename a file in a project in the Solution.
		/// </summary>
		/// <param name="projectName">The name of the project in which the file resides.</param>
		/// <param name="filePath">Path name of the file to rename.</param>
		/// <param name="newName">New name of the file.</param>
		public void RenameFileInProject(string projectName, string filePath, string newName) {
			if (CodeRush.StrUtil.IsNullOrEmpty(projectName)) {
				Log.SendErrorWithStackTrace("Cannot rename file in the project because projectName is null or empty.");
				return;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(filePath)) {
				Log.SendErrorWithStackTrace("Cannot rename file in the project because filePath is null or empty.");
				return;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(newName)) {
				Log.SendErrorWithStackTrace("Cannot rename file in the project because newName is null or empty.");
				return;
			}
			EnvDTE.Project envDTEProject = FindEnvDTEProject(projectName);
			if (envDTEProject == null) {
				Log.SendWarningWithStackTrace("No project was found with the name, '{0}'", projectName);
				return;
			}
			try {
				// Setting Name renames the item in the project. filePath must match the item's
				// file name exactly.
				EnvDTE.ProjectItem projectItem = FindProjectItemByPath(envDTEProject, filePath);
				if (projectItem != null) {
					projectItem.Name = newName;
				}
				else {
					Log.SendErrorWithStackTrace(String.Format("Could not find a project item with a file path, '{0}', in the '{1}' project.", filePath, projectName));
				}
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception raised while renaming file, '{0}', in the '{1}' project.", filePath, projectName), ex);
			}
		}
		/// <summary>
		/// Excludes a file from a project in the Solution.
		/// </summary>
		/// <param name="projectName">Name of the project from which the file will be removed.</param>
		/// <param name="filePath">Path name of the file to remove.</param>
		public void ExcludeFileFromProject(string projectName, string filePath) {
			if (CodeRush.StrUtil.IsNullOrEmpty(projectName)) {
				Log.SendErrorWithStackTrace("Cannot remove file from the project because projectName is null or empty.");
				return;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(filePath)) {
				Log.SendErrorWithStackTrace("Cannot remove file from the project because filePath is null or empty.");
				return;
			}
			EnvDTE.Project envDTEProject = FindEnvDTEProject(projectName);
			if (envDTEProject == null) {
				Log.SendWarningWithStackTrace("No project was found with the name, '{0}'", projectName);
				return;
			}
			try {
				ProjectItems projectItems = envDTEProject.ProjectItems;
				RemoveProjectItemWithName(projectItems, filePath, ProjectItemOperation.Exclude);
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception raised while removing the file, '{0}', to the '{1}' project.", filePath, projectName), ex);
			}
		}
		/// <summary>
		/// Finds the ProjectItem in a project by partial path of the item's file.
		/// </summary>
		/// <param name="envDTEProject">Project in which the project item for a certain file may be found.</param>
		/// <param name="path">Path of the file for a project item that will be returned. Path may represent a portion of the full path</param>
		/// <returns>Reference to the project item that contains a file with the specified path; otherwise, returns a null reference (<b>Nothing</b> in Visual Basic).</returns>
		public EnvDTE.ProjectItem FindProjectItemByPathEnding(EnvDTE.Project envDTEProject, string path) {
			ProjectItems projItems = envDTEProject.ProjectItems;
			return FindProjectItemByPathEnding(projItems, path);
		}
		/// <summary>
		/// Finds the ProjectItem in a project by partial path of the item's file.
		/// </summary>
		/// <param name="projectItems">Project in which the project item for a certain file may be found.</param>
		/// <param name="path">Path of the file for a project item that will be returned. Path may represent a portion of the full path</param>
		/// <returns>Reference to the project item that contains a file with the specified path; otherwise, returns a null reference (<b>Nothing</b> in Visual Basic).</returns>
		public EnvDTE.ProjectItem FindProjectItemByPathEnding(ProjectItems projectItems, string path) {
			// A suffix match means "Foo.cs" also matches "C:\src\MyFoo.cs". There is no null
			// check, so a null collection or path throws here.
			foreach (ProjectItem projItem in projectItems) {
				short fileNameIndex = 1;
				if (projItem.IsPhysicalFile())
					fileNameIndex = 0;
				string path2 = projItem.get_FileNames(fileNameIndex);
				if (!string.IsNullOrEmpty(path2) && path2.EndsWith(path))
					return projItem;
				ProjectItem innerItem = FindProjectItemByPathEnding(projItem.ProjectItems, path);
				if (innerItem != null)
					return innerItem;
			}
			return null;
		}
		/// <summary>
		/// Makes one project reference project with other
		/// </summary>
		/// <param name="targetProjectName">name of the project for which reference needs to be set.</param>
		/// <param name="referenceProjectName">name of the project which needs to be referenced.</param>
		/// <returns>Reference object that represents a reference to referenced project.</returns>
		public Reference AddProjectReference(string targetProjectName, string referenceProjectName) {
			if (string.IsNullOrEmpty(targetProjectName) || string.IsNullOrEmpty(referenceProjectName))
				return null;
			EnvDTE.Project targetEnvDTEProject = FindEnvDTEProject(targetProjectName);
			if (targetEnvDTEProject == null)
				return null;
			// Only projects whose Object is a VSProject can take references. Other project types
			// return null.
			VSLangProj.VSProject vsProject = targetEnvDTEProject.Object as VSLangProj.VSProject;
			if (vsProject == null)
				return null;
			EnvDTE.Project referenceEnvDTEProject = FindEnvDTEProject(referenceProjectName);
			if (referenceEnvDTEProject == null)
				return null;
			// The existing reference is looked up by the project name. Only a newly added
			// reference gets CopyLocal set to false, so an existing reference keeps its setting.
			VSLangProj.Reference vslReference = vsProject.References.Find(referenceProjectName);
			if (vslReference == null) {
				try {
					vslReference = vsProject.References.AddProject(referenceEnvDTEProject);
				}
				catch {
					Log.SendErrorWithStackTrace(
						String.Format("Could not add a {0} project reference to the {1} project.", referenceProjectName,
							targetProjectName));
				}
				if (vslReference != null) {
					vslReference.CopyLocal = false;
				}
			}
			if (vslReference == null)
				return null;
			// The raw reference is wrapped together with the target project for callers.
			return new VSReference(new VSProject(targetEnvDTEProject), vslReference);
		}
		/// <summary>
		/// Gets the active solution.
		/// </summary>
		public Solution Active {
			get { return CodeRush.ApplicationObject.Solution; }
		}
		[Obsolete("Obsoleted. Use FindProjectItemByPath instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectItem FindProjectItem(ProjectItems projectItems, string path) {
			return FindProjectItemByPath(projectItems, path);
		}
		[Obsolete("Obsoleted. Use FindProjectItemByPath instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectItem FindProjectItem(EnvDTE.Project project, string path) {
			return FindProjectItemByPath(project, path);
		}
		public System.Collections.Generic.IEnumerable<DevExpress.CodeRush.Core.Project> AllProjects {
			get { return CodeRush.Project.GetAllProjects(); }
		}
		#endregion
	}
}
#pragma warning restore 1591
