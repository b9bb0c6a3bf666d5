/*
 * Keeps a table of Project wrappers, keyed by each EnvDTE project's kind and file name, in step
 * with the solution open in the IDE. InitializeService subscribes to solution and project events
 * and fills the table through RefreshProjects. The handlers then add, remove or re-key single
 * entries, and FinalizeService detaches them and disposes the cached wrappers. Adding or removing
 * a wrapper also hooks or unhooks it on the web-site and CPS listeners, which are created on first
 * need and shared for the life of the service. Lookups map a DTE project, the active item or a
 * project element's file path back to a cached wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using EnvDTE;
using Log = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace DevExpress.CodeRush.Core
{
    public class ProjectServices : Service, IEnumerable
    {
        /// <summary>
        /// Maps the key from GetProjectKey to its Project wrapper. It is created on the first read
        /// of the Projects property and set to null in FinalizeService.
        /// </summary>
        private Hashtable _Projects;

        /// <summary>
        /// Shared listeners, each created once: either when its project context activates or when
        /// the first project is hooked while that context is active.
        /// </summary>
        WebSiteEventsListener _WebSiteEvents;
        CPSEventsListener _CPSEvents;

        internal ProjectServices() {}

        protected internal override void InitializeService(InitializeCause cause)
        {
            // Handlers are attached before the first RefreshProjects, so a solution already open
            // at start-up is loaded now and later changes arrive through the events.
            CodeRush.BeforeLoaded += ehBeforeLoaded;
            EventNexus.BeforeSolutionClosing += ehBeforeSolutionClosing;
            EventNexus.SolutionOpened += ehSolutionOpened;
            EventNexus.ProjectAdded += ehProjectAdded;
            EventNexus.ProjectRemoved += ehProjectRemoved;
            EventNexus.ProjectRenamed += ehProjectRenamed;
            EventNexus.WebProjectContextActivated += ehWebProjectContextActivated;
            EventNexus.CPSProjectContextActivated += ehCPSProjectContextActivated;
            RefreshProjects();
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            // The handlers are detached first, so no solution event can change the table while
            // ClearProjects disposes the wrappers.
            CodeRush.BeforeLoaded -= ehBeforeLoaded;
            EventNexus.BeforeSolutionClosing -= ehBeforeSolutionClosing;
            EventNexus.SolutionOpened -= ehSolutionOpened;
            EventNexus.ProjectAdded -= ehProjectAdded;
            EventNexus.ProjectRemoved -= ehProjectRemoved;
            EventNexus.ProjectRenamed -= ehProjectRenamed;
            EventNexus.WebProjectContextActivated -= ehWebProjectContextActivated;
            EventNexus.CPSProjectContextActivated -= ehCPSProjectContextActivated;

            ClearProjects();

            _WebSiteEvents = null;
            _CPSEvents = null;
            _Projects = null;
        }

        protected internal override string Name { get { return "Projects"; } }

        private void ehBeforeLoaded(object sender, System.EventArgs ea)
        {
            // Exceptions are logged rather than thrown back into whatever raised BeforeLoaded.
            try
            {
                RefreshProjects();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void ehWebProjectContextActivated(System.EventArgs ea)
        {
            // Only the first activation creates a listener; HookWebSiteEvents may already have
            // created it through the same field.
            if (_WebSiteEvents != null)
                return;

            _WebSiteEvents = new WebSiteEventsListener();
        }

        private void ehCPSProjectContextActivated(System.EventArgs ea)
        {
            if (_CPSEvents != null)
                return;

            _CPSEvents = new CPSEventsListener();
        }

        private void ehBeforeSolutionClosing()
        {
            Log.SendMsg("Before solution closing");
            ClearProjects();
        }

        private void ehSolutionOpened()
        {
            RefreshProjects();
        }

        private void ehProjectAdded(EnvDTE.Project project)
        {
            AddProject(project);
        }

        private void ehProjectRemoved(EnvDTE.Project project)
        {
            RemoveProject(project);
        }

        private void ehProjectRenamed(EnvDTE.Project project, string oldName)
        {
            RenameProject(project, oldName);
        }

        /// <summary>
        /// Throws on null but skips invalid projects silently. A key already in the table is
        /// ignored, so adding the same project twice keeps the first wrapper.
        /// </summary>
        private void AddProject(EnvDTE.Project project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            if (!IsValidProject(project))
                return;

            string key = GetProjectKey(project);

            if (!Projects.ContainsKey(key))
            {
                Project newProject = Project.NewProject(project);

                // Project.NewProject can return null for a project it does not wrap; such a
                // project is logged and left out of the table.
                if (newProject == null)
                {
                    Log.SendWarning("Could not add project, Type: {0}, File name: {1}", Project.ProjectKindToProjectType(project.Kind), project.FileName);
                    return;
                }

                HookWebSiteEvents(newProject);
                Projects.Add(key, newProject);
                HookCPSEvents(newProject);

                Log.SendMsg("Project added: {0}, \"{1}\"", newProject.Type, newProject.FileName);
            }
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch below receive an
        /// AccessViolationException, which the runtime otherwise does not deliver to managed catch
        /// blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        private void ClearProjects()
        {
            // Collects the kinds of the projects visited so far, joined by " ; ", so an
            // access-violation report names the kinds that were being disposed when it happened.
            StringBuilder projectKinds = new StringBuilder();

            try
            {
                foreach (DictionaryEntry kvp in Projects)
                {
                    Project project = kvp.Value as Project;
                    if (project != null)
                    {
                        if (projectKinds.Length > 0)
                            projectKinds.Append(" ; ");
                        if (!String.IsNullOrEmpty(project.Kind))
                            projectKinds.Append(project.Kind);
                        Log.SendMsg("Project removed: {0}, \"{1}\"", project.Type, project.FileName);
                        UnhookWebSiteEvents(project);
                        UnhookCPSEvents(project);
                        project.Dispose();
                    }
                }
                // Runs only after the loop completes; an exception thrown during the loop skips it
                // and leaves the table's entries in place.
                Projects.Clear();
            }
            catch (AccessViolationException ex)
            {
                DevExpress.CodeRush.Common.Logify.LogifyService.Send(ex, "projectKinds", projectKinds.ToString());
                Log.SendException(ex);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private string GetProjectKey(EnvDTE.Project project)
        {
            return GetProjectKey(project.Kind, project.FileName);
        }

        private string GetProjectKey(EnvDTE.Project project, string name)
        {
            return GetProjectKey(project.Kind, name);
        }

        /// <summary>
        /// Example: kind K and file name C:\Src\App.csproj give "K - C:\Src\App.csproj". Two
        /// projects share a key only when both kind and name match.
        /// </summary>
        private string GetProjectKey(string projectKind, string name)
        {
            return String.Format("{0} - {1}", projectKind, name);
        }

        /// <summary>
        /// Returns false for null, for the one project kind compared below and for a null FileName.
        /// It also returns false for any exception thrown while reading the DTE project, after
        /// logging it.
        /// </summary>
        private bool IsValidProject(EnvDTE.Project project)
        {
            if (project == null)
                return false;

            try
            {
                if (project.Kind == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}")
                    return false;
                string filename = project.FileName;
                if (filename == null)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException("Problem getting information from EnvDTE.Project.", ex);
                return false;
            }
        }

        /// <summary>
        /// The Hashtable indexer yields null for a missing key, so removing an uncached project
        /// does nothing. The entry leaves the table before its wrapper is unhooked and disposed.
        /// </summary>
        private void RemoveProject(EnvDTE.Project project)
        {
            string key = GetProjectKey(project);
            Project realProject = Projects[key] as Project;

            if (realProject == null)
                return;

            Log.SendMsg("Project removed: {0}, \"{1}\"", realProject.Type, realProject.FileName);
            Projects.Remove(key);
            UnhookWebSiteEvents(realProject);
            UnhookCPSEvents(realProject);
            realProject.Dispose();
        }

        /// <summary>
        /// The old key combines the project's current Kind with oldName, so the entry is found only
        /// when oldName is the name it was stored under. The same wrapper is then stored under the
        /// key built from the new file name, without being disposed or re-hooked.
        /// </summary>
        private void RenameProject(EnvDTE.Project project, string oldName)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            if (oldName == null)
                throw new ArgumentNullException("oldName");

            string oldKey = GetProjectKey(project, oldName);
            string newKey = GetProjectKey(project);
            Project realProject = Projects[oldKey] as Project;

            if (realProject == null)
                return;

            Log.SendMsg("Project renamed from \"{0}\" to \"{1}\"", oldName, realProject.FileName);
            Projects.Remove(oldKey);
            Projects.Add(newKey, realProject);
        }

        /// <summary>
        /// Rebuilds the table from scratch. Every cached wrapper is disposed first, then each
        /// EnvDTE.Project returned for an open solution goes through AddProject. With no open
        /// solution the table stays empty.
        /// </summary>
        private void RefreshProjects()
        {
            ClearProjects();
            EnvDTE.Solution solution = CodeRush.ApplicationObject.Solution;
            if (solution == null || !solution.IsOpen)
                return;
            ArrayList projects = DevExpress.CodeRush.StructuralParser.EnvDTEUtils.GetProjects(solution);
            if (projects == null)
                return;
            for (int i = 0, count = projects.Count; i < count; i++)
            {
                EnvDTE.Project project = projects[i] as EnvDTE.Project;
                if (project != null)
                {
                    AddProject(project);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the web project context is active. The shared listener is created
        /// here if the context event has not created it yet.
        /// </summary>
        private void HookWebSiteEvents(Project project)
        {
            if (!VsProjectUIContextCheck.IsWebProjectContextActive())
                return;

            if (_WebSiteEvents == null)
                _WebSiteEvents = new WebSiteEventsListener();

            _WebSiteEvents.HookWebSiteEvents(project);
        }

        /// <summary>
        /// Skips when the context is inactive or no listener exists.
        /// </summary>
        private void UnhookWebSiteEvents(Project project)
        {
            if (!VsProjectUIContextCheck.IsWebProjectContextActive())
                return;

            if (_WebSiteEvents == null)
                return;

            _WebSiteEvents.UnhookWebSiteEvents(project);
        }

        /// <summary>
        /// Mirrors HookWebSiteEvents for the CPS context and listener.
        /// </summary>
        private void HookCPSEvents(Project project)
        {
            if (!VsProjectUIContextCheck.IsCPSProjectContextActive())
                return;

            if (_CPSEvents == null)
                _CPSEvents = new CPSEventsListener();

            _CPSEvents.HookCPSEvents(project);
        }

        private void UnhookCPSEvents(Project project)
        {
            if (!VsProjectUIContextCheck.IsCPSProjectContextActive())
                return;

            if (_CPSEvents == null)
                return;

            _CPSEvents.UnhookCPSEvents(project);
        }

        /// <summary>
        /// Created lazily, so a read after FinalizeService starts a new empty table.
        /// </summary>
        private Hashtable Projects
        {
            get
            {
                if (_Projects == null)
                    _Projects = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
                return _Projects;
            }
        }

        /// <summary>
        /// Returns null for null or invalid projects, and for valid ones that are not in the table.
        /// </summary>
        public Project GetProject(EnvDTE.Project project)
        {
            if (project == null)
                return null;

            if (!IsValidProject(project))
                return null;

            return Projects[GetProjectKey(project)] as Project;
        }

        public VSLangProj.VSProject GetVSProject(EnvDTE.Project project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            return project.Object as VSLangProj.VSProject;
        }

        /// <summary>
        /// The early exit checks the solution's project count, not the table. Otherwise it yields
        /// the cached wrappers through GetEnumerator, in the Hashtable's order.
        /// </summary>
        public IEnumerable<Project> GetAllProjects()
        {
            if (Count == 0)
                yield break;

            foreach (Project project in this)
                yield return project;
        }

        /// <summary>
        /// Scans the wrappers in turn, comparing each one's FileName with the element's FilePath
        /// while ignoring case. The first match wins, and a wrapper that throws is logged and
        /// passed over.
        /// </summary>
        public Project GetProjectForElement(DevExpress.CodeRush.StructuralParser.ProjectElement projectElement)
        {
            if (projectElement == null)
                return null;

            IEnumerable<Project> projects = GetAllProjects();
            foreach (Project project in projects)
            {
                try
                {
                    if (String.Compare(project.FileName, projectElement.FilePath, true) == 0)
                        return project;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Like AddFile, RemoveFile and RenameFile, it returns silently on a null element, an empty
        /// assembly name or file path, or no matching project; otherwise it forwards to the
        /// wrapper.
        /// </summary>
        public void AddReference(DevExpress.CodeRush.StructuralParser.ProjectElement projectElement, string assemblyName)
        {
            if (projectElement == null || String.IsNullOrEmpty(assemblyName))
                return;

            Project project = GetProjectForElement(projectElement);
            if (project == null)
                return;

            project.AddReference(assemblyName);
        }

        public void AddFile(DevExpress.CodeRush.StructuralParser.ProjectElement projectElement, string filePath)
        {
            if (projectElement == null || String.IsNullOrEmpty(filePath))
                return;

            Project project = GetProjectForElement(projectElement);
            if (project == null)
                return;

            project.AddFile(filePath);
        }

        public void RemoveFile(DevExpress.CodeRush.StructuralParser.ProjectElement projectElement, string filePath)
        {
            if (projectElement == null || String.IsNullOrEmpty(filePath))
                return;

            Project project = GetProjectForElement(projectElement);
            if (project == null)
                return;

            project.RemoveFile(filePath);
        }

        public void RenameFile(DevExpress.CodeRush.StructuralParser.ProjectElement projectElement, string filePath, string newName)
        {
            if (projectElement == null || String.IsNullOrEmpty(filePath))
                return;

            Project project = GetProjectForElement(projectElement);
            if (project == null)
                return;

            project.RenameFile(filePath, newName);
        }

        /// <summary>
        /// Maps the active project item's containing DTE project to its cached wrapper. It is null
        /// when there is no active item, when reading ContainingProject fails, or when the project
        /// is not cached.
        /// </summary>
        public Project Active
        {
            get
            {
                EnvDTE.ProjectItem projectItem = CodeRush.ProjectItems.Active;
                if (projectItem != null)
                {
                    EnvDTE.Project dteProject = null;
                    try
                    {
                        dteProject = projectItem.ContainingProject;
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(ex);
                    }
                    if (dteProject == null)
                        return null;
                    string key = GetProjectKey(dteProject);
                    return Projects[key] as Project;
                }
                return null;
            }
        }

        /// <summary>
        /// Counted from the solution's Projects collection, so it can differ from the number of
        /// cached wrappers when some projects were rejected or not wrapped.
        /// </summary>
        public int Count
        {
            get
            {
                EnvDTE.Solution solution = CodeRush.ApplicationObject.Solution;
                if (solution == null)
                    return 0;
                return solution.Projects.Count;
            }
        }

        /// <summary>
        /// The getter matches the first startup name against each cached wrapper's UniqueName. The
        /// setter replaces the startup list with this one project's unique name, and both do
        /// nothing when no solution is open.
        /// </summary>
        public Project StartupProject
        {
            get
            {
                EnvDTE.Solution sol = CodeRush.Solution.Active;
                if (sol.IsOpen)
                {
                   // The value is an array of project unique names. A null or empty value means no
                   // startup project, and only the first one is returned.
                   object[] names = sol.SolutionBuild.StartupProjects as object[];

                    if (names != null && names.Length > 0)
                        foreach (Project project in this)
                            if (project.UniqueName == names[0] as string)
                                return project;
                }

                return null;
            }
            set
            {
                EnvDTE.Solution sol = CodeRush.Solution.Active;
                if (sol.IsOpen)
                    sol.SolutionBuild.StartupProjects = value.UniqueName;
            }
        }

        public Project this[int index]
        {
            get
            {
                // The range is checked against Count, which is the solution's project count.
                if ((index < 0) || (index >= this.Count))
                    throw new ArgumentOutOfRangeException("index", index, "Index is out of range.");
                // EnvDTE collections are 1-based, so index 0 reads Item(1).
                index = index + 1;
                EnvDTE.Solution solution = CodeRush.ApplicationObject.Solution;
                if (solution == null)
                    return null;
                EnvDTE.Project dteProject = solution.Projects.Item(index);
                if (dteProject == null)
                    return null;
                string key = GetProjectKey(dteProject);
                // Null when that project has no cached wrapper.
                return Projects[key] as Project;
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Wraps the table's enumerator in DictionaryValueEnumerator; callers such as
        /// GetAllProjects cast each element to Project.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new DictionaryValueEnumerator(this.Projects.GetEnumerator());
        }

        #endregion
    }
}
