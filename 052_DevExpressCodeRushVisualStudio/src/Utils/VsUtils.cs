/*
 * Maps Roslyn projects and documents, and plain file paths, to Visual Studio project objects
 * (IVsSolution, IVsProject, IVsHierarchy and EnvDTE Project/ProjectItem) and edits project
 * contents through them. Lookups start from the solution service and walk the loaded projects,
 * comparing each project's root document path. They then read the ExtObject property of a
 * hierarchy item to reach its EnvDTE automation object. Add, remove, exclude, rename and namespace
 * reads build on that chain, and failures end as null or false, with exceptions logged rather than
 * rethrown.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

#endregion

namespace DevExpress.CodeRush.VisualStudio.Utils
{
	public static class VsUtils
	{
		#region Constants
		/// <summary>
		/// Property names read by GetDefaultNamespace; whichever of the two appears first in the
		/// project's property collection wins.
		/// </summary>
		const string STR_DefaultNamespace = "DefaultNamespace";
		const string STR_RootNamespace = "RootNamespace";
		#endregion
		#region Private methods
		/// <summary>
		/// Resolves the EnvDTE project by its file path and adds an existing file or directory to
		/// its items. Returns false after logging when a path is empty, the project is not loaded
		/// or the automation call throws.
		/// </summary>
		static bool AddItemToProject(IServiceProvider serviceProvider, string projectFilePath, string name, AddItemType itemType)
		{
			string itemName = (itemType == AddItemType.File) ? "file" : "directory";
			string paramName = (itemType == AddItemType.File) ? "filePath" : "directoryName";
			if (string.IsNullOrEmpty(projectFilePath))
			{
				Log.SendErrorWithStackTrace(string.Format("Cannot add {0} to project because {1} is null or empty.", itemName, paramName));
				return false;
			}
			if (string.IsNullOrEmpty(name))
			{
				Log.SendErrorWithStackTrace(string.Format("Cannot add {0} to project because {1} is null or empty.", itemName, paramName));
				return false;
			}
			Project project = GetEnvDTEProject(serviceProvider, projectFilePath);
			if (project == null)
			{
				Log.SendWarningWithStackTrace("No project was found with path, '{0}'", projectFilePath);
				return false;
			}
			try
			{
				if (itemType == AddItemType.File)
					project.ProjectItems.AddFromFile(name);
				else
					if (itemType == AddItemType.Directory)
					project.ProjectItems.AddFromDirectory(name);
				return true;
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception raised while adding {2}, '{0}', to the '{1}' project.", name, projectFilePath, itemName), ex);
				return false;
			}
		}

		/// <summary>
		/// Delete is the default operation, so this overload takes the item out of the project and
		/// also deletes it from storage.
		/// </summary>
		static bool RemoveProjectItemWithName(
			IServiceProvider serviceProvider,
			string projectFilePath,
			string filePath)
		{
			return RemoveProjectItemWithName(serviceProvider, projectFilePath, filePath, ProjectItemOperation.Delete);
		}

		/// <summary>
		/// Finds the item through GetProjectItem, then either deletes it (Delete) or only drops it
		/// from the project while leaving the file on disk (Exclude, via ProjectItem.Remove).
		/// Returns false when the item is not found or the call throws.
		/// </summary>
		static bool RemoveProjectItemWithName(
			IServiceProvider serviceProvider,
			string projectFilePath,
			string filePath,
			ProjectItemOperation operation)
		{
			if (serviceProvider == null)
				return false;

			if (string.IsNullOrEmpty(projectFilePath) || string.IsNullOrEmpty(filePath))
				return false;
			if (string.IsNullOrEmpty(projectFilePath))
			{
				Log.SendErrorWithStackTrace("Cannot remove file from the project because projectName is null or empty.");
				return false;
			}
			if (string.IsNullOrEmpty(filePath))
			{
				Log.SendErrorWithStackTrace("Cannot remove file from the project because filePath is null or empty.");
				return false;
			}
			try
			{
				ProjectItem vsProjectItem = GetProjectItem(serviceProvider, projectFilePath, filePath);
				if (vsProjectItem == null)
					return false;
				if (operation == ProjectItemOperation.Delete)
				{
					if (!vsProjectItem.Saved)
						vsProjectItem.Save("");
					vsProjectItem.Delete();
				}
				else if (operation == ProjectItemOperation.Exclude)
					vsProjectItem.Remove();
				return true;
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception raised while removing the file, '{0}', to the '{1}' project.", filePath, projectFilePath), ex);
				return false;
			}
		}

		/// <summary>
		/// Asks the shell whether filePath is open in the code view and returns the hierarchy that
		/// owns that open document. Returns null when the document is not open or that hierarchy is
		/// not an IVsProject.
		/// </summary>
		static IVsProject GetVsProjectWithOpenDocument(IServiceProvider serviceProvider, string filePath)
		{
			IVsUIHierarchy project;
			uint itemId;
			IVsWindowFrame frame;
			Guid viewId = VSServices.GetViewGuid(OpenFileViewType.Code);

			if (!VsShellUtilities.IsDocumentOpen(serviceProvider, filePath, viewId, out project, out itemId, out frame))
				return null;

			return project as IVsProject;
		}

		/// <summary>
		/// IsDocumentInProject reports found == 1 together with the item id. For a file linked from
		/// a shared project, the item of the shared-assets project is returned first; otherwise the
		/// item is returned as seen through vsProject.
		/// </summary>
		static ProjectItem GetProjectItem(IVsProject vsProject, string filePath)
		{
			if (vsProject == null)
				return null;

			int found;
			VSDOCUMENTPRIORITY[] priority = new VSDOCUMENTPRIORITY[1];
			uint itemId;
			if (vsProject.IsDocumentInProject(filePath, out found, priority, out itemId) == VSConstants.S_OK && found == 1)
			{
				ProjectItem sharedProjectItem = GetSharedProjectItem(vsProject, itemId);
				if (sharedProjectItem != null)
					return sharedProjectItem;
				return GetProjectItem(vsProject, itemId);
			}
			return null;
		}

		static ProjectItem GetProjectItem(IVsProject vsProject, uint itemId)
		{
			if (vsProject == null)
				return null;

			// Reading ExtObject for an item id gives that item's EnvDTE automation object;
			// anything other than a ProjectItem becomes null.
			IVsHierarchy hierarchy = vsProject as IVsHierarchy;
			object extObject = null;
			if (hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject) != VSConstants.S_OK)
				return null;

			return extObject as ProjectItem;
		}

		static ProjectItem GetSharedProjectItem(IVsProject vsProject, uint itemId)
		{
			if (vsProject == null)
				return null;

			IVsHierarchy hierarchy = vsProject as IVsHierarchy;
			// Only items that the project links in from a shared-assets project go further. The id
			// is then translated to that shared hierarchy and its own item id before ExtObject is
			// read.
			if (!SharedProjectUtilities.IsSharedItem(hierarchy, itemId))
				return null;

			IVsHierarchy sharedHierarchy;
			uint sharedItemId;
			if (!SharedProjectUtilities.TryGetItemInSharedAssetsProject(hierarchy, itemId, out sharedHierarchy, out sharedItemId))
				return null;

			object extObject = null;
			if (sharedHierarchy.GetProperty(sharedItemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject) != VSConstants.S_OK)
				return null;

			return extObject as ProjectItem;
		}
		#endregion
		/// <summary>
		/// Returns null for a null provider, or when the SVsSolution service is absent or is not an
		/// IVsSolution.
		/// </summary>
		public static IVsSolution GetActiveVsSolution(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				return null;
			return serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
		}

		public static IVsOutputGroup[] GetOutputGroups(IVsProjectCfg2 cfg2)
		{
			if (cfg2 == null)
				return new IVsOutputGroup[0];
			// Two-call pattern: the first call, with size 0 and a null array, only reports the
			// count in numGroups[0]; the second fills an array of exactly that size. Zero groups
			// give an empty array.
			uint[] numGroups = new uint[1];
			cfg2.get_OutputGroups(0, null, numGroups);
			uint arraySize = numGroups[0];
			IVsOutputGroup[] groups = new IVsOutputGroup[arraySize];
			cfg2.get_OutputGroups(arraySize, groups, numGroups);
			return groups;
		}

		public static IVsOutput2[] GetOutputs(IVsOutputGroup outputGroup)
		{
			if (outputGroup == null)
				return new IVsOutput2[0];
			// Same count-then-fill sequence as GetOutputGroups.
			uint[] numOutputs = new uint[1];
			outputGroup.get_Outputs(0, null, numOutputs);
			uint arraySize = numOutputs[0];
			IVsOutput2[] outputs = new IVsOutput2[arraySize];
			outputGroup.get_Outputs(arraySize, outputs, numOutputs);
			return outputs;
		}

		public static IEnumerable<IVsHierarchy> GetLoadedProjects(IVsSolution solution)
		{
			return GetProjectsInSolution(solution, __VSENUMPROJFLAGS.EPF_LOADEDINSOLUTION);
		}

		/// <summary>
		/// Lazy iterator: the solution is not queried until the sequence is enumerated, and each
		/// enumeration starts a fresh project enumerator.
		/// </summary>
		public static IEnumerable<IVsHierarchy> GetProjectsInSolution(IVsSolution solution,
																	  __VSENUMPROJFLAGS flags)
		{
			if (solution == null)
				yield break;
			// Guid.Empty applies no project-type filter, so only the flags restrict the set.
			Guid guid = Guid.Empty;
			IEnumHierarchies enumHierarchies;
			solution.GetProjectEnum((uint)flags, ref guid, out enumHierarchies);
			if (enumHierarchies == null)
				yield break;
			IVsHierarchy[] hierarchy = new IVsHierarchy[1];
			uint fetched;
			// Fetches one hierarchy per Next call and stops at the first call that does not return
			// S_OK with exactly one item.
			while (enumHierarchies.Next(1, hierarchy, out fetched) == VSConstants.S_OK && fetched == 1)
			{
				if (hierarchy.Length == 0 || hierarchy[0] == null) continue;
				yield return hierarchy[0];
			}
		}

		/// <summary>
		/// Returns the root item's document moniker, which for a file-based project is its project
		/// file path.
		/// </summary>
		public static string GetProjectFilePath(IVsProject project)
		{
			string filePath = string.Empty;
			project.GetMkDocument(VSConstants.VSITEMID_ROOT, out filePath);
			return filePath;
		}

		/// <summary>
		/// Scans the loaded projects and returns the first whose root path matches filePath
		/// ignoring case; for example, "C:\Src\App.csproj" matches "c:\src\app.csproj". A project
		/// whose path lookup throws is skipped, and no match gives null.
		/// </summary>
		public static IVsProject GetVsProjectByFilePath(IVsSolution solution, string filePath)
		{
			foreach (IVsHierarchy hierarchy in GetLoadedProjects(solution))
			{
				IVsProject project = null;
				try
				{
					project = hierarchy as IVsProject;
					if (project == null)
						continue;
					string projectPath = GetProjectFilePath(project);
					if (string.IsNullOrEmpty(projectPath))
						continue;
					if (string.Compare(projectPath, filePath, true) != 0)
						continue;
				}
				catch
				{
					// skip this project
					continue;
				}
				return project; // Found
			}
			return null;
		}

		/// <summary>
		/// Goes by the Roslyn project's FilePath, so a project without one resolves to null.
		/// </summary>
		public static IVsProject GetVsProject(IServiceProvider serviceProvider, Microsoft.CodeAnalysis.Project project)
		{
			if (project == null)
				return null;

			string filePath = project.FilePath;
			return GetVsProject(serviceProvider, filePath);
		}

		public static IVsProject GetVsProject(IServiceProvider serviceProvider, string projectFilePath)
		{
			if (string.IsNullOrEmpty(projectFilePath))
				return null;

			IVsSolution solution = GetActiveVsSolution(serviceProvider);
			if (solution == null)
				return null;

			return GetVsProjectByFilePath(solution, projectFilePath);
		}

		/// <summary>
		/// Chains file path to IVsProject to EnvDTE Project; null at any step gives null.
		/// </summary>
		public static Project GetEnvDTEProject(IServiceProvider serviceProvider, string projectFilePath)
		{
			if (string.IsNullOrEmpty(projectFilePath))
				return null;

			IVsSolution solution = GetActiveVsSolution(serviceProvider);
			if (solution == null)
				return null;
			return GetEnvDTEProject(GetVsProjectByFilePath(solution, projectFilePath));
		}

		/// <summary>
		/// The root item's ExtObject is the EnvDTE Project. A null or non-hierarchy argument, or an
		/// ExtObject that is not a Project, gives null.
		/// </summary>
		public static Project GetEnvDTEProject(IVsProject vsProject)
		{
			IVsHierarchy hierarchy = vsProject as IVsHierarchy;
			if (hierarchy == null)
				return null;
			object projectObject;

			hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out projectObject);
			return projectObject as Project;
		}

		/// <summary>
		/// Returns the root document path only when GetMkDocument succeeds and the path parses as
		/// an absolute file URI. Relative paths, which make the Uri constructor throw, and non-file
		/// URIs give null.
		/// </summary>
		public static string GetProjectFullName(IVsProject vsProject)
		{
			if (vsProject == null)
				return null;

			string aFilePath;
			if (!HResult.Failed(vsProject.GetMkDocument(VSConstants.VSITEMID_ROOT, out aFilePath)))
				if (!string.IsNullOrEmpty(aFilePath))
					try
					{
						var uri = new Uri(aFilePath);
						if (uri.IsFile)
							return aFilePath;
					}
					catch (UriFormatException)
					{
						// throws exception when path has leading slash
					}
			return null;
		}

		public static ProjectItem GetProjectItem(IServiceProvider serviceProvider, Microsoft.CodeAnalysis.Document document)
		{
			if (document == null)
				return null;
			return GetProjectItem(serviceProvider, document.Project, document.FilePath);
		}

		public static ProjectItem GetProjectItem(IServiceProvider serviceProvider, Microsoft.CodeAnalysis.Project project, string filePath)
		{
			if (project == null)
				return null;
			return GetProjectItem(serviceProvider, project.FilePath, filePath);
		}

		/// <summary>
		/// Resolves the project by path. Only when no project path is given does it fall back to
		/// the project that owns the open document; a given path that matches no loaded project
		/// returns null.
		/// </summary>
		public static ProjectItem GetProjectItem(IServiceProvider serviceProvider, string projectFilePath, string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return null;

			IVsProject project = GetVsProject(serviceProvider, projectFilePath);
			if (project == null)
			{
				// open documents can exist in multiple projects. 
				// All will find them but GetVsProjectWithOpenDocument() returns the most relevant project
				if (string.IsNullOrEmpty(projectFilePath))
					project = GetVsProjectWithOpenDocument(serviceProvider, filePath);
				else
					return null;
			}
			if (project == null)
				return null;

			return GetProjectItem(project, filePath);
		}

		public static bool RenameDocument(IServiceProvider serviceProvider, Microsoft.CodeAnalysis.Document document, string newName)
		{
			if (document == null)
				return false;
			return RenameDocument(serviceProvider, document.Project, document.FilePath, newName);
		}

		public static bool RenameDocument(IServiceProvider serviceProvider, Microsoft.CodeAnalysis.Project project, string filePath, string newName)
		{
			if (project == null)
				return false;
			return RenameDocument(serviceProvider, project.FilePath, filePath, newName);
		}

		/// <summary>
		/// newName is taken without its extension, because the old file's extension is appended:
		/// renaming "C:\x\Foo.cs" with "Bar" sets the item name to "Bar.cs". Setting
		/// ProjectItem.Name performs the rename, and any exception is logged and reported as false.
		/// </summary>
		public static bool RenameDocument(IServiceProvider serviceProvider, string projectFilePath, string filePath, string newName)
		{
			if (string.IsNullOrEmpty(filePath))
				return false;
			try
			{
				string ext = Path.GetExtension(filePath);
				string itemName = newName + ext;
				ProjectItem vsProjectItem = GetProjectItem(serviceProvider, projectFilePath, filePath);
				if (vsProjectItem == null)
					return false;
				vsProjectItem.Name = itemName;
				return true;
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception raised while renaming file '{0}'.", filePath), ex);
			}
			return false;
		}


		/// <summary>
		/// Rejects empty paths up front, then adds the existing file to the project's items.
		/// </summary>
		public static bool AddFileToProject(IServiceProvider serviceProvider, string projectFilePath, string filePath)
		{
			if (string.IsNullOrEmpty(projectFilePath) || string.IsNullOrEmpty(filePath))
				return false;

			return AddItemToProject(serviceProvider, projectFilePath, filePath, AddItemType.File);
		}

		/// <summary>
		/// Removes the item from the project and deletes its file (the Delete operation).
		/// </summary>
		public static bool RemoveFileFromProject(IServiceProvider serviceProvider, string projectFilePath, string filePath)
		{
			if (string.IsNullOrEmpty(projectFilePath) || string.IsNullOrEmpty(filePath))
				return false;

			return RemoveProjectItemWithName(serviceProvider, projectFilePath, filePath);
		}

		/// <summary>
		/// Drops the item from the project but leaves its file in place.
		/// </summary>
		public static bool ExcludeFileFromProject(IServiceProvider serviceProvider, string projectFilePath, string filePath)
		{
			if (string.IsNullOrEmpty(projectFilePath) || string.IsNullOrEmpty(filePath))
				return false;

			return RemoveProjectItemWithName(serviceProvider, projectFilePath, filePath, ProjectItemOperation.Exclude);
		}

		/// <summary>
		/// Scans the EnvDTE project's properties and returns the value of the first one named
		/// RootNamespace or DefaultNamespace. Returns null when the project is not found or that
		/// value is not a string. It also returns null when reading throws, after logging the
		/// project name, or &lt;UNKNOWN&gt; if the project was not yet resolved.
		/// </summary>
		public static string GetDefaultNamespace(IServiceProvider serviceProvider, string projectFilePath)
		{
			if (serviceProvider == null || string.IsNullOrEmpty(projectFilePath))
				return null;
			Project p = null;
			try
			{
				p = GetEnvDTEProject(serviceProvider, projectFilePath);
				Properties properties = p?.Properties;
				if (properties == null)
					return null;
				// The automation Properties collection is indexed from 1, so the loop runs from 1
				// through Count inclusive.
				for (int i = 1; i <= properties.Count; i++)
				{
					Property property = properties.Item(i);
					if (property?.Name == STR_RootNamespace || property?.Name == STR_DefaultNamespace)
						return property.Value as string;
				}
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.", STR_DefaultNamespace, p?.Name ?? "<UNKNOWN>"), ex);
			}
			return null;
		}
	}
}
