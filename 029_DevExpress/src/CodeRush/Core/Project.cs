/*
 * Wraps an EnvDTE project and offers CodeRush operations on it: listing its items, adding,
 * removing and renaming files, and reading basic properties. NewProject is the factory. It maps
 * the project's Kind GUID string to a ProjectType and returns a VSProject for C#, Basic, VJSharp
 * and C++ projects, and a plain Project otherwise. The file operations log and return on bad input
 * or a missing project object. They also catch and log exceptions from the automation model
 * instead of letting them reach the caller.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
    public class Project : DisposableObject
    {
        /// <summary>
        /// These kind strings are compared against EnvDTE.Project.Kind in ProjectKindToProjectType,
        /// and the match is an exact, case-sensitive string comparison.
        /// </summary>
        protected const string PRJ_KIND_MISC = EnvDTE.Constants.vsProjectKindMisc;
        protected const string PRJ_KIND_SOLUTION = "{96410B9F-3542-4A14-877F-BC7227B51D3B}";
        protected const string PRJ_KIND_SOLUTION_ITEMS = EnvDTE.Constants.vsProjectKindSolutionItems;
        protected const string PRJ_KIND_UNMODELED = EnvDTE.Constants.vsProjectKindUnmodeled;
        protected const string PRJ_KIND_CSHARP = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
        protected const string PRJ_KIND_BASIC = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
        protected const string PRJ_KIND_VSA = "{13B7A3EE-4614-11D3-9BC7-00C04F79DE25}";
        protected const string PRJ_KIND_VJSHARP = "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}";
        protected const string PRJ_KIND_CPLUSPLUS = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";

        /// <summary>
        /// The wrapped automation object; the property getters below read it without a null check.
        /// </summary>
        private EnvDTE.Project _ProjectObject;

        protected internal Project(EnvDTE.Project project)
        {
            _ProjectObject = project;
        }

        /// <summary>
        /// Releases nothing; the wrapped DTE object is not touched on dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// A null project throws here rather than producing a wrapper around null. VSA projects map
        /// to their own ProjectType but still fall to the default case and get a plain Project.
        /// </summary>
        internal static Project NewProject(EnvDTE.Project project)
        {
            if (project == null)
                throw new ArgumentNullException("project");
            ProjectType projectType = ProjectKindToProjectType(project.Kind);
            switch (ProjectKindToProjectType(project.Kind))
            {
                case ProjectType.CSharp:
                case ProjectType.Basic:
                case ProjectType.VJSharp:
                case ProjectType.CPlusPlus:
                    return new VSProject(project);
                default:
                    return new Project(project);
            }
        }

        /// <summary>
        /// Unrecognised kinds, including a known GUID written in a different letter case, give
        /// ProjectType.Unknown; only null throws.
        /// </summary>
        internal static ProjectType ProjectKindToProjectType(string projectKind)
        {
            if (projectKind == null)
                throw new ArgumentNullException("projectKind");
            switch (projectKind)
            {
                case PRJ_KIND_MISC:
                    return ProjectType.Miscellaneous;
                case PRJ_KIND_SOLUTION:
                    return ProjectType.Solution;
                case PRJ_KIND_SOLUTION_ITEMS:
                    return ProjectType.SolutionItems;
                case PRJ_KIND_UNMODELED:
                    return ProjectType.Unmodeled;
                case PRJ_KIND_CSHARP:
                    return ProjectType.CSharp;
                case PRJ_KIND_BASIC:
                    return ProjectType.Basic;
                case PRJ_KIND_VJSHARP:
                    return ProjectType.VJSharp;
                case PRJ_KIND_CPLUSPLUS:
                    return ProjectType.CPlusPlus;
                case PRJ_KIND_VSA:
                    return ProjectType.VSA;
                default:
                    return ProjectType.Unknown;
            }
        }

        /// <summary>
        /// Adds a reference by assembly name to the current project.
        /// </summary>
        /// <param name="assemblyName">name of the assembly to add.</param>
        public virtual Reference AddReference(string assemblyName)
        {
            // The base type cannot add references, so it logs the project type and returns null;
            // callers must handle a null Reference.
            Log.SendErrorWithStackTrace("Cannot not add a reference to a project of type, {0}.", Type);
            return null;
        }

        /// <summary>
        /// Recursive by default, with no filtering.
        /// </summary>
        public IEnumerable<VSProjectItem> EnumerateProjectItems()
        {
            return EnumerateProjectItems(true);
        }

        public IEnumerable<VSProjectItem> EnumerateProjectItems(bool recursive)
        {
            // An accept-all filter lets this overload reuse the filtered one.
            Predicate<VSProjectItem> filter = item => { return true; };
            return EnumerateProjectItems(recursive, filter);
        }

        /// <summary>
        /// Returns a fresh list in both paths, empty when there is no wrapped project;
        /// VSProjectUtils.CollectProjectItems fills it from the project's items, passing recursive
        /// and filter through.
        /// </summary>
        public IEnumerable<VSProjectItem> EnumerateProjectItems(bool recursive, Predicate<VSProjectItem> filter)
        {
            List<VSProjectItem> items = new List<VSProjectItem>();
            if (_ProjectObject == null)
                return items;
            ProjectItems projectItems = _ProjectObject.ProjectItems;
            VSProjectUtils.CollectProjectItems(items, projectItems, recursive, filter);
            return items;
        }

        public void AddFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                Log.SendErrorWithStackTrace("Cannot add file to project because filePath is null or empty.");
                return;
            }
            EnvDTE.Project projectObject = ProjectObject;
            if (projectObject == null)
            {
                Log.SendWarningWithStackTrace("ProjectObject is not initialized");
                return;
            }
            try
            {
                // AddFromFile errors are logged with the path and swallowed, so the caller gets no
                // signal that the file was not added.
                projectObject.ProjectItems.AddFromFile(filePath);
            }
            catch (Exception ex)
            {
                Log.SendException(string.Format("Exception raised while adding file, '{0}', to the project.", filePath), ex);
            }
        }

        public void RemoveFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                Log.SendErrorWithStackTrace("Cannot add file to project because filePath is null or empty.");
                return;
            }
            EnvDTE.Project projectObject = ProjectObject;
            if (projectObject == null)
            {
                Log.SendWarningWithStackTrace("ProjectObject is not initialized");
                return;
            }
            try
            {
                ProjectItems projectItems = projectObject.ProjectItems;
                // Removal by name is delegated to the solution service, which receives the
                // project's item collection.
                CodeRush.Solution.RemoveProjectItemWithName(projectItems, filePath);
            }
            catch (Exception ex)
            {
                Log.SendException(string.Format("Exception raised while adding file, '{0}', to the project.", filePath), ex);
            }
        }

        public void RenameFile(string filePath, string newName)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                Log.SendErrorWithStackTrace("Cannot add file to project because filePath is null or empty.");
                return;
            }
            if (string.IsNullOrEmpty(newName))
            {
                Log.SendErrorWithStackTrace("Cannot add file to project because newName is null or empty.");
                return;
            }
            EnvDTE.Project projectObject = ProjectObject;
            if (projectObject == null)
            {
                Log.SendWarningWithStackTrace("ProjectObject is not initialized");
                return;
            }
            try
            {
                // Lookup by path is delegated to the solution service; a missing item is logged
                // rather than thrown.
                ProjectItem projectItem = CodeRush.Solution.FindProjectItemByPath(projectObject, filePath);
                if (projectItem != null)
                {
                    // Only the item's name changes, and newName is passed as given.
                    projectItem.Name = newName;
                }
                else
                {
                    Log.SendErrorWithStackTrace(string.Format("Could not find a project item with a file path, '{0}', in the project.", filePath));
                }
            }
            catch (Exception ex)
            {
                Log.SendException(string.Format("Exception raised while renaming file, '{0}', in the project.", filePath), ex);
            }
        }

        public CodeModel CodeModel
        {
            get { return _ProjectObject.CodeModel; }
        }

        public string FileName
        {
            get { return _ProjectObject.FileName; }
        }

        public string FullName
        {
            get { return _ProjectObject.FullName; }
        }

        public string Kind
        {
            get { return _ProjectObject.Kind; }
        }

        public string Name
        {
            get { return _ProjectObject.Name; }
        }

        /// <summary>
        /// Recomputed from Kind on each read rather than cached.
        /// </summary>
        public ProjectType Type
        {
            get { return ProjectKindToProjectType(_ProjectObject.Kind); }
        }

        public string UniqueName
        {
            get { return _ProjectObject.UniqueName; }
        }

        /// <summary>
        /// Returns the wrapped object itself, so callers can reach automation members not mirrored
        /// here.
        /// </summary>
        public EnvDTE.Project ProjectObject
        {
            get { return _ProjectObject; }
        }
    }
}
