/*
 * Watches the folder that holds a project file, including its subfolders, and passes file and
 * folder changes on to the project and, when present, to the source model service. The constructor
 * finds the folder and creates a FileSystemWatcher only when that folder exists. Start then sets
 * the filters and hooks the handlers, and Stop unhooks them; both do nothing when there is no
 * watcher. Each notification goes through the parser's synchronization service when it reports
 * InvokeRequired, and runs inline otherwise. A change to the file ending in
 * DesignTimeResolveAssemblyReferencesInput.cache is reported as a reference resolution rather than
 * a file change, and repeats are collapsed until some other change arrives.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Parser;

namespace DevExpress.CodeRush.StructuralParser
{
    public class DiskFilesWatcher
    {
        ProjectElement _Project;
        FileSystemWatcher _Watcher;
        bool _Started;

        /// <summary>
        /// Static, so one switch mutes the change, create, delete and rename handlers of every
        /// instance, and each constructor sets it back to true. ehError and ehDisposed ignore it.
        /// </summary>
        public static bool EnableEvents;

        public DiskFilesWatcher(ProjectElement project)
        {
            if (project == null)
                throw new NullReferenceException("project");
            EnableEvents = true;
            this._Project = project;

            // FullName is used as the project file path. A null or empty path leaves the watcher
            // unset, so Start and Stop do nothing for this instance.
            string path = project.FullName;
            if (path == null || path.Length == 0)
                return;

            string projectPath = null;
            try
            {
                // The folder of the full file path becomes the watched root. For example, a
                // project file at C:\src\App\App.csproj gives C:\src\App.
                path = Path.GetFullPath(path);
                if (path == null || path.Length == 0)
                    return;
                path = Path.GetDirectoryName(path);
                projectPath = path;
            }
            catch (Exception ex)
            {
                // If the path can't be resolved, the project's own full-path property is used as
                // the folder instead, and the chosen value is logged.
                Log.SendException("Couldn't get project full path.", ex);
                projectPath = project.FullPathPropertyValue;
                Log.SendMsg("Project path is set to: {0}", projectPath);
            }

            // A null or missing folder means no watcher is created, since Directory.Exists returns
            // false for null.
            if (Directory.Exists(projectPath))
            {
                this.LoadFileSystemWatcher(projectPath);
                return;
            }
        }

        ProjectElement Project
        {
            get { return this._Project; }
        }

        FileSystemWatcher Watcher
        {
            get { return this._Watcher; }
        }

        /// <summary>
        /// Only creates the watcher. No events are raised until Start sets EnableRaisingEvents.
        /// </summary>
        private void LoadFileSystemWatcher(string path)
        {
            this._Watcher = new FileSystemWatcher(path);
        }

        private void ehChanged(object sender, FileSystemEventArgs e)
        {
            if (!EnableEvents)
                return;

            // A change to the reference cache file is routed to OnReferenceResolved. Any other
            // changed path first clears the collapse flag, so the next cache change is reported
            // again.
            if (e != null && !string.IsNullOrEmpty(e.FullPath) && e.FullPath.EndsWith("DesignTimeResolveAssemblyReferencesInput.cache"))
            {
                this.OnReferenceResolved();
                return;
            }

            this._LastChangeWasReferenceResolved = false;
            this.OnFileChanged(e.FullPath);
        }

        private void ehCreated(object sender, FileSystemEventArgs e)
        {
            if (!EnableEvents)
                return;

            this.OnFileChanged(e.FullPath);
        }

        private void ehDeleted(object sender, FileSystemEventArgs e)
        {
            if (!EnableEvents)
                return;

            this.OnFileChanged(e.FullPath);
        }

        /// <summary>
        /// The new path is reported as a file change first. When that path is a folder,
        /// RenameDirectory also receives both the old and new paths. Exceptions from either step
        /// are logged.
        /// </summary>
        private void ehRenamed(object sender, RenamedEventArgs e)
        {
            try
            {
                if (!EnableEvents)
                    return;

                this.OnFileChanged(e.FullPath);

                if (Directory.Exists(e.FullPath))
                    this.OnDirectoryRenamed(e.OldFullPath, e.FullPath);
            }
            catch (Exception exception)
            {
                Log.SendException(exception);
            }
        }

        /// <summary>
        /// Turns raising off and, if the watched folder still exists, turns it back on, which
        /// restarts watching after an error such as an internal buffer overflow. If the folder is
        /// gone, the watcher stays off.
        /// </summary>
        private void ehError(object sender, ErrorEventArgs e)
        {
            if (this.Watcher == null)
                return;

            try
            {
                this.Watcher.EnableRaisingEvents = false;
                if (Directory.Exists(this.Watcher.Path))
                    this.Watcher.EnableRaisingEvents = true;
            }
            catch (Exception exception)
            {
                Log.SendException("DiskFileWatcher ehError", exception);
            }
        }

        /// <summary>
        /// Dropping the reference makes Start, Stop and ehError return early from then on.
        /// </summary>
        private void ehDisposed(object sender, EventArgs e)
        {
            this._Watcher = null;
        }

        /// <summary>
        /// Set when a reference resolution is reported and cleared by ehChanged for any other path,
        /// so a burst of changes to the cache file yields one notification. Created, deleted and
        /// renamed events leave it untouched.
        /// </summary>
        bool _LastChangeWasReferenceResolved;
        void OnReferenceResolved()
        {
            // A missing or closed project returns before the flag is set, so a later cache change
            // can still be reported.
            if (this.Project == null || this.Project.IsClosed)
                return;

            if (this._LastChangeWasReferenceResolved)
                return;

            this._LastChangeWasReferenceResolved = true;
            // When called off the synchronization thread, the work is queued with BeginInvoke and
            // this method returns at once. The flag is already set, so further cache changes queue
            // nothing more until it is cleared.
            if (ParserServices.HasSynchronizationService && ParserServices.Synchronization.InvokeRequired)
            {
                ParserServices.Synchronization.BeginInvoke(new Action(this.OnReferenceResolvedInternal), null);
                return;
            }
            this.OnReferenceResolvedInternal();
        }

        void OnReferenceResolvedInternal()
        {
            this.Project.OnReferenceResolved();
        }

        private delegate void OnFileChangedHandler(string fileName);
        /// <summary>
        /// The project is notified only while it is open, while the source model service is told
        /// either way. Exceptions from either call are caught here and go no further.
        /// </summary>
        private void FileChangedHandler(string path)
        {
            try
            {
                if (!this.Project.IsClosed)
                    this.Project.NotifyFileChanged(path);

                if (ParserServices.HasSourceModelService)
                    ParserServices.SourceModelService.OnFileChanged(path);
            }
            catch (Exception)
            {
            }
        }

        void OnFileChanged(string path)
        {
            if (ParserServices.HasSynchronizationService && ParserServices.Synchronization.InvokeRequired)
            {
                // BeginInvoke takes its arguments as an untyped object array; the
                // OnFileChangedHandler delegate fixes the single path argument.
                ParserServices.Synchronization.BeginInvoke(new OnFileChangedHandler(this.FileChangedHandler), new object[] { path });
                return;
            }
            this.FileChangedHandler(path);
        }

        private delegate void OnDirectoryRenamedHandler(string oldName, string newName);
        /// <summary>
        /// The rename is passed to the project only while it is open, and exceptions are caught
        /// here in the same way as in FileChangedHandler.
        /// </summary>
        private void DirectoryRenamedHandler(string oldFullPath, string newFullPath)
        {
            try
            {
                if (!Project.IsClosed)
                    Project.RenameDirectory(oldFullPath, newFullPath);
            }
            catch (Exception)
            {
            }
        }

        void OnDirectoryRenamed(string oldFullPath, string newFullPath)
        {
            if (ParserServices.HasSynchronizationService && ParserServices.Synchronization.InvokeRequired)
            {
                ParserServices.Synchronization.BeginInvoke(new OnDirectoryRenamedHandler(this.DirectoryRenamedHandler), new object[] { oldFullPath, newFullPath });
                return;
            }
            this.DirectoryRenamedHandler(oldFullPath, newFullPath);
        }


        /// <summary>
        /// Does nothing when there is no watcher or it is already started, so handlers are not
        /// attached twice between Stop calls. Watching covers file names, folder names and
        /// last-write times across the whole folder tree.
        /// </summary>
        public void Start()
        {
            if (this.Watcher == null || this._Started)
                return;

            this._Started = true;
            this.Watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
            this.Watcher.IncludeSubdirectories = true;
            this.Watcher.EnableRaisingEvents = true;

            this.Watcher.Changed += new FileSystemEventHandler(this.ehChanged);
            this.Watcher.Created += new FileSystemEventHandler(this.ehCreated);
            this.Watcher.Deleted += new FileSystemEventHandler(this.ehDeleted);
            this.Watcher.Renamed += new RenamedEventHandler(this.ehRenamed);
            this.Watcher.Error += new ErrorEventHandler(this.ehError);
            this.Watcher.Disposed += new EventHandler(this.ehDisposed);
        }

        public void Stop()
        {
            if (this.Watcher == null || !this._Started)
                return;

            this._Started = false;
            this.Watcher.EnableRaisingEvents = false;

            // Removing newly created delegates works because delegate equality compares target and
            // method, so each -= removes the handler added in Start.
            this.Watcher.Changed -= new FileSystemEventHandler(this.ehChanged);
            this.Watcher.Created -= new FileSystemEventHandler(this.ehCreated);
            this.Watcher.Deleted -= new FileSystemEventHandler(this.ehDeleted);
            this.Watcher.Renamed -= new RenamedEventHandler(this.ehRenamed);
            this.Watcher.Error -= new ErrorEventHandler(this.ehError);
            this.Watcher.Disposed -= new EventHandler(this.ehDisposed);
        }
    }
}
