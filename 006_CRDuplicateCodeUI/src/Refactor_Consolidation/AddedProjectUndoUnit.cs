/*
 * Undo unit that reverses adding a whole project. It finds the project through a stored hash code,
 * removes it from the active solution and deletes its folder from disk. The project name is looked
 * up from that hash on first need and cached. Its reverse is a DeletedProjectUndoUnit built from
 * the template and project name, which re-adds the project and passes the new hash back through
 * SetProjectHashCode.
 */
using System.IO;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Diagnostics;
using System;
using Project = EnvDTE.Project;

namespace Refactor_Consolidation
{
    public class AddedProjectUndoUnit : UndoUnit
    {
        string _TemplateName;
        /// <summary>
        /// Zero means no project is known, and FindEnvDTEProject then returns null.
        /// </summary>
        int _ProjectHashCode;
        bool _UsePost;
        string _ProjectName;

        public AddedProjectUndoUnit(string templateName, int projectHashCode)
        {
            _TemplateName = templateName;
            _ProjectHashCode = projectHashCode;
        }

        /// <summary>
        /// Deletes the folder holding the project file recursively, for example Lib for
        /// Lib\Lib.csproj; failures are logged rather than thrown.
        /// </summary>
        private void DeleteProjectFiles(string projectFullName)
        {
            string path = Path.GetDirectoryName(projectFullName);
            if (string.IsNullOrEmpty(path)) return;
            if (Directory.Exists(path) == false) return;
            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception exc)
            {
                Log.SendException(exc);
            }
        }

        private void ExecuteInternal()
        {
            Project project = FindEnvDTEProject();
            if (project == null) return;
            // Declared outside the try so that the warning can name the project when removal or
            // deletion fails.
            string projectFullName = "";
            try
            {
                EnvDTE.Solution solution = CodeRush.Solution.Active;
                if (solution != null)
                {
                    projectFullName = project.FullName;
                    solution.Remove(project);
                    DeleteProjectFiles(projectFullName);
                }
            }
            catch
            {
                Log.SendWarningWithStackTrace("Could not delete project " + projectFullName);
            }
        }

        Project FindEnvDTEProject()
        {
            if (_ProjectHashCode == 0) return null;
            var project = CodeRush.Solution.FindEnvDTEProjectByHashCode(_ProjectHashCode);
            // The name is cached only when none is stored yet, so a project found later does not
            // overwrite it.
            if ((project != null) && string.IsNullOrEmpty(_ProjectName)) _ProjectName = project.Name;
            return project;
        }

        string ProjectName
        {
            get
            {
                if (string.IsNullOrEmpty(_ProjectName) == false) return _ProjectName;
                FindEnvDTEProject();
                return _ProjectName;
            }
        }
        internal void SetProjectHashCode(int code)
        {
            _ProjectHashCode = code;
        }
        protected override void Execute()
        {
            System.Threading.SynchronizationContext c = System.Threading.SynchronizationContext.Current;
            // UsePost defaults to false, so unless it is set the removal runs synchronously.
            if (_UsePost == false || c == null)
            {
                ExecuteInternal();
                return;
            }
            c.Post(a => ExecuteInternal(), null);
        }

        protected override UndoUnit ReverseUnit()
        {
            // If the name was never cached and the project can no longer be found, the reverse
            // unit gets a null name.
            return new DeletedProjectUndoUnit(_TemplateName, ProjectName);
        }
        protected override string Description
        {
            get { return string.Format("Added {0} project", ProjectName); }
        }

        public bool UsePost
        {
            get { return _UsePost; }
            set { _UsePost = value; }
        }
    }
}
