/*
 * Records a folder added to a project as an undo step: executing it looks up the project by name,
 * finds the folder item by its path and removes that item from the project. The removal runs at
 * once, or is posted to the current SynchronizationContext when UsePost is set and such a context
 * exists. ReverseUnit hands back a RemovedProjectDirUndoUnit carrying the same project name, the
 * same path and the same UsePost flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EnvDTE;
using Project = EnvDTE.Project;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Replacement;


using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.Refactor.Core
{
    public class AddedProjectDirUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _ProjectName;
        string _DirPath;
        bool _UsePost = false;

        public AddedProjectDirUndoUnit(string projectName, string dirPath)
        {
            _ProjectName = projectName;
            _DirPath = dirPath;
        }
        /// <summary>
        /// Appends one DirectorySeparatorChar unless the path already ends with one; on Windows,
        /// C:\Proj\Src becomes C:\Proj\Src\ and C:\Proj\Src\ stays as it is.
        /// </summary>
        private string AddDirSeparatorIfNeed(string path)
        {
            string dirSeparator = new string(Path.DirectorySeparatorChar, 1);
            if (path.EndsWith(dirSeparator))
                return path;

            return path + dirSeparator;
        }
        private void ExcludeDirFormProject(string projectName, string dirPath)
        {
            Project project = DevExpress.CodeRush.Core.CodeRush.Solution.FindEnvDTEProject(_ProjectName);

            // If no project with that name is found, there is nothing to remove and the step ends
            // quietly.
            if (project == null)
                return;

            ProjectItem item = DevExpress.CodeRush.Core.CodeRush.Solution.FindProjectItemByPath(project, AddDirSeparatorIfNeed(_DirPath));

            // If no item is found under that path, the step is skipped without error.
            if (item != null)
                item.Remove();
        }
        
        protected override void Execute()
        {
            SynchronizationContext syncContext = SynchronizationContext.Current;


            // With no synchronization context, or with UsePost false, the removal happens before
            // Execute returns.
            if (syncContext == null || !UsePost)
            {
                ExcludeDirFormProject(_ProjectName, _DirPath);
                return;
            }

            // Posting queues the removal on the context, so Execute returns before the folder
            // leaves the project.
            syncContext.Post(state => ExcludeDirFormProject(_ProjectName, _DirPath), null);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            RemovedProjectDirUndoUnit unit = new RemovedProjectDirUndoUnit(_ProjectName, _DirPath);
            // UsePost is copied onto the reverse unit so both directions share the setting.
            unit.UsePost = UsePost;
            return unit;
        }
        protected override string Description
        {
            get
            {
                // Path.GetFileName yields the last segment, so C:\Proj\Src gives "Added Src to"
                // plus the project name; a path ending in a separator gives an empty name.
                return String.Format("Added {0} to {1}", Path.GetFileName(_DirPath), _ProjectName);
            }
        }
        protected string ProjectName
        {
            get {return _ProjectName;}
        }
        protected string DirPath
        {
            get {return _DirPath;}
        }
        public bool UsePost
        {
            get { return _UsePost; }
            set { _UsePost = value; }
        }
    }
}
