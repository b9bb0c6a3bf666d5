using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using LogAgent = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace CR_UnitTestRunner
{
	/// <summary>
	/// The IDE's build as the test runner uses it: which projects the active solution configuration builds
	/// (only their tests are searched and run), the build of a run's projects before it starts, and the files
	/// saved since their project was last built, whose tests found in the built assembly are out of date.
	/// </summary>
	public static class BuildHelper
	{
		static readonly object _Lock = new object();
		static Dictionary<string, bool> _ShouldBuildCache;
		static readonly HashSet<string> _SavedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		static BuildHelper()
		{
			EventNexus.DocumentSaved += EventNexus_DocumentSaved;
		}

		static void EventNexus_DocumentSaved(DocumentEventArgs ea)
		{
			if (ea == null || ea.Document == null || string.IsNullOrEmpty(ea.Document.FullName))
				return;
			lock (_Lock)
				_SavedFiles.Add(ea.Document.FullName);
		}

		/// <summary>A search pass keeps each project's answer until ClearCache.</summary>
		public static void PrepareCache()
		{
			lock (_Lock)
				_ShouldBuildCache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
		}

		public static void ClearCache()
		{
			lock (_Lock)
				_ShouldBuildCache = null;
		}

		/// <summary>
		/// Whether the active configuration builds the element's project. An element of no project is built by
		/// none; a project the configuration doesn't name, or a solution with no IDE build, counts as built.
		/// </summary>
		public static bool ShouldBuild(IElement element)
		{
			ProjectElement project = element as ProjectElement;
			if (project == null && element != null)
				project = element.Project as ProjectElement;
			if (project == null)
				return false;
			lock (_Lock)
			{
				bool cached;
				if (_ShouldBuildCache != null && _ShouldBuildCache.TryGetValue(project.FullName ?? string.Empty, out cached))
					return cached;
			}
			bool result = AskConfiguration(project);
			lock (_Lock)
			{
				if (_ShouldBuildCache != null)
					_ShouldBuildCache[project.FullName ?? string.Empty] = result;
			}
			return result;
		}

		static bool AskConfiguration(ProjectElement project)
		{
			try
			{
				EnvDTE.Solution solution = CodeRush.ApplicationObject == null ? null : CodeRush.ApplicationObject.Solution;
				EnvDTE.SolutionBuild build = solution == null ? null : solution.SolutionBuild;
				EnvDTE.SolutionConfiguration configuration = build == null ? null : build.ActiveConfiguration;
				if (configuration == null || configuration.SolutionContexts == null)
					return true;
				string solutionFolder = string.IsNullOrEmpty(solution.FullName) ? string.Empty : Path.GetDirectoryName(solution.FullName);
				foreach (EnvDTE.SolutionContext context in configuration.SolutionContexts)
					if (NamesProject(context.ProjectName, project, solutionFolder))
						return context.ShouldBuild;
			}
			catch (Exception ex)
			{
				LogAgent.SendException("Asking the active configuration whether it builds " + project.Name, ex);
			}
			return true;
		}

		// A context names its project by unique name (the file relative to the solution), name or full path.
		static bool NamesProject(string contextName, ProjectElement project, string solutionFolder)
		{
			if (string.IsNullOrEmpty(contextName))
				return false;
			if (string.Equals(contextName, project.Name, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(contextName, project.FullName, StringComparison.OrdinalIgnoreCase))
				return true;
			return !string.IsNullOrEmpty(project.FullName) &&
				string.Equals(Path.GetFullPath(Path.Combine(solutionFolder, contextName)), Path.GetFullPath(project.FullName), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Whether the file was saved since its project was last built here.</summary>
		public static bool HasSavedFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;
			lock (_Lock)
				return _SavedFiles.Contains(fileName);
		}

		/// <summary>
		/// Builds each project (by full name) in the active configuration through the IDE, one after another,
		/// and stops at the first that fails. False when a build fails or there is no IDE build to ask.
		/// </summary>
		public static bool BuildProjects(string[] projects)
		{
			if (projects == null)
				return false;
			try
			{
				EnvDTE.Solution solution = CodeRush.ApplicationObject == null ? null : CodeRush.ApplicationObject.Solution;
				EnvDTE.SolutionBuild build = solution == null ? null : solution.SolutionBuild;
				if (build == null || build.ActiveConfiguration == null)
				{
					LogAgent.SendError("No solution build to build the test projects with.");
					return false;
				}
				string configuration = build.ActiveConfiguration.Name;
				foreach (string project in projects)
				{
					EnvDTE.Project dteProject = FindProject(solution.Projects, project);
					if (dteProject == null)
					{
						LogAgent.SendError("The project '{0}' is not in the solution.", project);
						return false;
					}
					build.BuildProject(configuration, dteProject.UniqueName, true);
					if (build.LastBuildInfo != 0)
					{
						ShowBigError(string.Format("Build of {0} failed", dteProject.Name));
						return false;
					}
					ForgetSavedFiles(project);
				}
				return true;
			}
			catch (Exception ex)
			{
				LogAgent.SendException("Building the test projects", ex);
				return false;
			}
		}

		static EnvDTE.Project FindProject(EnvDTE.Projects projects, string fullName)
		{
			if (projects == null)
				return null;
			foreach (EnvDTE.Project project in projects)
			{
				if (project == null)
					continue;
				if (string.Equals(project.FullName, fullName, StringComparison.OrdinalIgnoreCase))
					return project;
				// a solution folder holds its projects as the items' sub-projects
				if (project.ProjectItems == null)
					continue;
				foreach (EnvDTE.ProjectItem item in project.ProjectItems)
				{
					EnvDTE.Project subProject = item.SubProject;
					if (subProject != null && string.Equals(subProject.FullName, fullName, StringComparison.OrdinalIgnoreCase))
						return subProject;
				}
			}
			return null;
		}

		// The project's saved files are in its new assembly now.
		static void ForgetSavedFiles(string projectFullName)
		{
			ProjectElement project = CodeRush.Source.ActiveSolution == null ? null : CodeRush.Source.ActiveSolution.GetProjectByFullName(projectFullName);
			if (project == null)
				return;
			lock (_Lock)
				_SavedFiles.RemoveWhere(file => project.FindDiskFile(file) != null);
		}

		/// <summary>Tells the user at the caret why the tests won't run.</summary>
		public static void ShowBigError(string message)
		{
			CodeRush.BigHint.ShowAtCaret("Unit Test Runner", message);
		}
	}
}
