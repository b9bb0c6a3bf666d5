/*
 * Maps compiled assembly paths back to workspace projects, builds them through the Visual Studio
 * automation model, and works out where each project's binaries are written. The public
 * BuildProjects gathers the projects whose output matches, plus everything they reference,
 * reverses that list, and marshals to the captured context. There it selects those projects in
 * Solution Explorer and starts a build, then puts back the windows, frames and selection.
 * GetOutputBin and GetOutputBinPure turn a Roslyn OutputFilePath into the path computed from the
 * DTE project's configuration, caching results in projectBinCache. ehWorkspaceChanged clears that
 * cache once HandleEventsIfNeeded has subscribed it.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Threading;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.Services;
using DevExpress.CodeRush.VisualStudio.Utils;
using EnvDTE;
using EnvDTE80;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
#pragma warning disable 67
namespace DevExpress.CodeRush.VisualStudio.Build
{
    class OldBuildEngine
    {
        /// <summary>
        /// Set when the workspace handler is attached, so HandleEventsIfNeeded subscribes at most
        /// once.
        /// </summary>
        bool eventsHandled;
        /// <summary>
        /// Maps a Roslyn output path to its resolved binary path; every access locks the dictionary
        /// itself, and entries are removed only by ehWorkspaceChanged. A cached empty string is
        /// returned as is by GetOutputBinPure, and GetOutputBin then falls back to the input path.
        /// </summary>
        Dictionary<string, string> projectBinCache = new Dictionary<string, string>();
        /// <summary>
        /// Captured in the constructor; DTE work is later run on it with Send, so the engine must
        /// be created on the thread whose context should own that work.
        /// </summary>
        SafeSynchronizationContext mainContext;
        public ISolutionExplorerProvider SolutionExplorerProvider { get; set; }
        public IVsServices VsServices { get; set; }
        public IWorkspaceServices WorkspaceServices { get; set; }
        public OldBuildEngine()
        {
            mainContext = SafeSynchronizationContext.Current;
        }
        DTE2 Dte { get { return VsServices.DTE; } }
        UIHierarchy SolutionExplorer { get { return SolutionExplorerWindow.Object as UIHierarchy; } }
        Window SolutionExplorerWindow { get { return Dte.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}"); } }
        /// <summary>
        /// Tries the build command first and falls back to SolutionBuild.Build(true), which waits
        /// for completion. Returns true only when the state is Done and LastBuildInfo, the count of
        /// failed projects, is zero; a build still in progress or never started counts as failure.
        /// </summary>
        bool Build()
        {
            SolutionBuild solutionBuild = Dte.Solution.SolutionBuild;
            if (!BuildFromCommand())
                solutionBuild.Build(true);
            switch (solutionBuild.BuildState)
            {
                case vsBuildState.vsBuildStateInProgress:
                case vsBuildState.vsBuildStateNotStarted:
                    {
                        return false;
                    }
                case vsBuildState.vsBuildStateDone:
                    {
                        return solutionBuild.LastBuildInfo == 0;
                    }
            }
            return false;
        }
        /// <summary>
        /// Raise returns before the build finishes, so the loop pumps the message queue until the
        /// state leaves InProgress. Returns false only when the command is unavailable, letting
        /// Build fall back.
        /// </summary>
        bool BuildFromCommand()
        {
            const int cmdId = 886; // BuildSln
            var cmd = Dte.Commands.Item("{5EFC7975-14BC-11CF-9B2B-00AA00573819}", cmdId);
            if (!cmd.IsAvailable)
            {
                return false;
            }
            object customIn = null, customOut = null;
            Dte.Commands.Raise(cmd.Guid, cmd.ID, ref customIn, ref customOut);
            var sb = Dte.Solution.SolutionBuild;
            while (sb.BuildState == vsBuildState.vsBuildStateInProgress)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            return true;
        }
        /// <summary>
        /// Pairs a Roslyn project with its Solution Explorer node; Item is filled later by
        /// GetAllProjectsHierarchies and stays null when no node matches.
        /// </summary>
        class ProjectItem
        {
            public Microsoft.CodeAnalysis.Project Project { get; set; }
            public UIHierarchyItem Item { get; set; }
            public override string ToString()
            {
                return Project.AssemblyName;
            }
        }
        /// <summary>
        /// Saves the current selection, active window, visible tool-window frames and explorer
        /// visibility before changing the selection. The finally block puts all of them back
        /// whether the build succeeds or throws, and any exception makes the result false.
        /// </summary>
        bool BuildProjects(List<ProjectItem> projects)
        {
            // A null list or an empty hierarchy, meaning no solution node, is treated as a failed
            // build.
            if (projects == null || SolutionExplorer.UIHierarchyItems.Count == 0) return false;
            var selectedItems = (Array)SolutionExplorer.SelectedItems;
            // COM collections are 1-based, so item 1 is the root solution node whose children are
            // searched.
            var rootItem = SolutionExplorer.UIHierarchyItems.Item(1);
            var activeWindow = Dte.ActiveWindow;
            var framesInfo = GetVisibleFrames();
            var solutionExplorerWasVisible = SolutionExplorerWindow.Visible;
            SolutionExplorerWindow.Activate();
            try
            {
                GetAllProjectsHierarchies(rootItem.UIHierarchyItems, projects);
                bool first = true;
                foreach (var item in projects)
                {
                    var hierarchy = item.Item;
                    if (hierarchy != null)
                    {
                        // The first matched node replaces the existing selection and the rest are
                        // toggled in, so three projects end up selected together; nodes left null
                        // are skipped without using up the first slot.
                        hierarchy.Select(first ? vsUISelectionType.vsUISelectionTypeSelect : vsUISelectionType.vsUISelectionTypeToggle);
                        first = false;
                    }
                }
                return Build();
            }
            catch
            {
                return false;
            }
            finally
            {
                if (!solutionExplorerWasVisible)
                    SolutionExplorerWindow.Visible = false;
                foreach (var frame in framesInfo)
                    frame.Show();
                if (activeWindow != null)
                    activeWindow.Activate();
                RestoreSelection(selectedItems);
            }
        }
        /// <summary>
        /// Only solution-level changes and project removal or reload invalidate cached paths; other
        /// kinds, such as document edits or added projects, leave the cache intact.
        /// </summary>
        void ehWorkspaceChanged(object sender, WorkspaceChangeEventArgs e)
        {
            switch (e.Kind)
            {
                case WorkspaceChangeKind.SolutionChanged:
                case WorkspaceChangeKind.SolutionAdded:
                case WorkspaceChangeKind.SolutionRemoved:
                case WorkspaceChangeKind.SolutionCleared:
                case WorkspaceChangeKind.SolutionReloaded:
                case WorkspaceChangeKind.ProjectRemoved:
                case WorkspaceChangeKind.ProjectReloaded:
                    {
                        lock (projectBinCache)
                            projectBinCache.Clear();
                        break;
                    }
            }
        }
        /// <summary>
        /// Adds to projects, depth first, every project that project depends on. A project
        /// reference is matched by Id and recursed into even when it was already listed. A
        /// PEReference counts when another project's resolved output equals its file path, compared
        /// case-insensitively. Only unlisted projects are checked there. Example: A references
        /// bin\Debug\B.dll, and B's obj\Debug\B.dll resolves to that path, so B is added.
        /// </summary>
        void FillReferences(Microsoft.CodeAnalysis.Project project, List<Microsoft.CodeAnalysis.Project> projects, Microsoft.CodeAnalysis.Solution solution)
        {
            if (project.ProjectReferences != null)
                foreach (var reference in project.ProjectReferences)
                    foreach (var item in solution.Projects)
                        if (item.Id == reference.ProjectId)
                        {
                            if (!projects.Contains(item))
                                projects.Add(item);
                            FillReferences(item, projects, solution);
                            break;
                        }
            if (project.MetadataReferences != null)
                foreach (var reference in project.MetadataReferences)
                {
                    var portableRef = reference as PortableExecutableReference;
                    if (portableRef != null)
                        foreach (var item in solution.Projects)
                            if (!projects.Contains(item))
                                if (string.Compare(GetOutputBin(item.OutputFilePath), portableRef.FilePath, true) == 0)
                                {
                                    projects.Add(item);
                                    FillReferences(item, projects, solution);
                                }
                }
        }
        /// <summary>
        /// Walks the tree recursively. A node backed by an EnvDTE.Project whose file exists is
        /// matched by file name, ignoring case, to the first ProjectItem still lacking a node.
        /// Descent stops at project nodes, while other nodes such as solution folders are searched
        /// further.
        /// </summary>
        void GetAllProjectsHierarchies(UIHierarchyItems items, List<ProjectItem> projects)
        {
            if (items == null || items.Count == 0) return;
            foreach (UIHierarchyItem item in items)
            {
                var project = item.Object as EnvDTE.Project;
                if (project != null && !string.IsNullOrEmpty(project.FullName) && File.Exists(project.FullName))
                {
                    foreach (var p in projects)
                        if (p.Item == null && string.Compare(project.FileName, p.Project.FilePath, true) == 0)
                        {
                            p.Item = item;
                            break;
                        }
                    continue;
                }
                GetAllProjectsHierarchies(item.UIHierarchyItems, projects);
            }
        }
        /// <summary>
        /// Finds the frame by using the window's ObjectKind as the persistence slot. A kind that is
        /// not a GUID makes the Guid constructor throw; that failure, like any other, is logged and
        /// yields null.
        /// </summary>
        IVsWindowFrame GetFrame(Window window)
        {
            if (window == null)
                return null;
            try
            {
                Guid rguidPersistenceSlot = new Guid(window.ObjectKind);
                IVsWindowFrame windowFrame;
                VsServices.Query<IVsUIShell>(typeof(SVsUIShell).GUID).FindToolWindow(0x01000000u, ref rguidPersistenceSlot, out windowFrame);
                return windowFrame;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            return null;
        }
        /// <summary>
        /// Runs on the main context. It finds the Roslyn project with exactly this OutputFilePath,
        /// then the DTE project with the same file, ignoring case. It then computes and caches that
        /// project's binary path. DTE projects whose FileName throws are skipped. A null result is
        /// not cached, so a later call looks again.
        /// </summary>
        string GetOutpuBin(string outputObj, Microsoft.CodeAnalysis.Workspace activeWorkspace)
        {
            foreach (var item in activeWorkspace.CurrentSolution.Projects)
                if (item.OutputFilePath == outputObj)
                {
                    foreach (var project in EnvDTEUtils.GetProjects(Dte.Solution))
                    {
                        try
                        {
                            var projFilPath = project.FileName;
                            if (string.IsNullOrEmpty(projFilPath)) continue;
                            if (string.Compare(projFilPath, item.FilePath, true) != 0) continue;
                        }
                        catch
                        {
                            continue;
                        }
                        var result = GetOutputBin(project);
                        lock (projectBinCache)
                            projectBinCache[outputObj] = result;
                        return result;
                    }
                    break; // We found solution project for outputObj path, but can't determine it's binaries dir
                }
            return null;
        }
        /// <summary>
        /// Prefers the first non-empty OutDir element in the project file, but only if
        /// Directory.Exists accepts it; a relative value is checked against the current working
        /// directory. Otherwise it uses the active configuration's OutputPath.
        /// </summary>
        string GetOutputBin(EnvDTE.Project project)
        {
            if (project == null || project.Properties == null) return string.Empty;
            try
            {
                var configMngr = project.ConfigurationManager;
                if (configMngr == null) return string.Empty;
                var config = configMngr.ActiveConfiguration;
                if (config == null) return string.Empty;
                var properties = config.Properties;
                if (properties == null) return string.Empty;

                string outPathSelector = string.Empty;

                try
                {
                    var xml = XDocument.Load(project.FullName).Descendants().Where(xml2 => xml2.Name.LocalName == "OutDir" && !string.IsNullOrEmpty(xml2.Value)).FirstOrDefault();
                    if (xml != null)
                        outPathSelector = xml.Value;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
                // Also covers an OutDir that could not be read, since outPathSelector is still
                // empty then.
                if (string.IsNullOrEmpty(outPathSelector) || !Directory.Exists(outPathSelector))
                {
                    var outputPathProp = properties.Item("OutputPath");
                    if (outputPathProp == null) return string.Empty;
                    outPathSelector = (string)outputPathProp.Value;
                }

                string fileName = string.Empty;
                try
                {
                    // If reading OutputFileName throws, fileName stays empty and the result is
                    // just the output directory.
                    var fileNameProp = project.Properties.Item("OutputFileName");
                    if (fileNameProp == null) return string.Empty;
                    fileName = (string)fileNameProp.Value;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
                // The directory and file name are joined by concatenation, so the directory must
                // end in a separator. Example: C:\src\A\A.csproj with bin\Debug\ and A.dll gives
                // C:\src\A\bin\Debug\A.dll; a rooted directory replaces the project folder in
                // Path.Combine.
                return new FileInfo(Path.Combine(Path.GetDirectoryName(project.FullName), outPathSelector + fileName)).FullName;

            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Collects the frames that are on screen so BuildProjects can show them again afterwards;
        /// a failure on one window is logged and does not stop the loop.
        /// </summary>
        List<IVsWindowFrame> GetVisibleFrames()
        {
            var result = new List<IVsWindowFrame>();
            if (Dte.MainWindow.Collection == null || Dte.MainWindow.Collection.Count == 0) return result;
            for (int i = 1; i <= Dte.MainWindow.Collection.Count; i++)
            {
                try
                {
                    var window = Dte.MainWindow.Collection.Item(i);
                    if (window == null) continue;
                    var frame = GetFrame(window);
                    if (frame == null) continue;
                    int visible;
                    // A non-zero HRESULT means the query failed, and only a visible flag of 1 is
                    // kept.
                    if (frame.IsOnScreen(out visible) != 0) continue;
                    if (visible != 1) continue;
                    result.Add(frame);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }
            return result;
        }
        /// <summary>
        /// Subscribes lazily on the first path lookup; while WorkspaceServices is null nothing is
        /// set, so a later call tries again.
        /// </summary>
        void HandleEventsIfNeeded()
        {
            if (eventsHandled) return;
            if (WorkspaceServices == null) return;
            eventsHandled = true;
            WorkspaceServices.WorkspaceChanged += ehWorkspaceChanged;
        }
        /// <summary>
        /// Same select-then-toggle pattern as the build selection; an empty array leaves the
        /// selection the build made.
        /// </summary>
        void RestoreSelection(Array selected)
        {
            var first = true;
            foreach (UIHierarchyItem item in selected)
            {
                if (first)
                    item.Select(vsUISelectionType.vsUISelectionTypeSelect);
                else
                    item.Select(vsUISelectionType.vsUISelectionTypeToggle);
                first = false;
            }
        }

        /// <summary>
        /// Matches projects by raw or resolved output path using exact string comparison, and adds
        /// each matching project and its dependencies once.
        /// </summary>
        public bool BuildProjects(IEnumerable<string> assemblyPaths)
        {
            if (WorkspaceServices == null) return false;
            var activeWorkspace = WorkspaceServices.GetActiveWorkspace();
            if (activeWorkspace == null || activeWorkspace.CurrentSolution == null) return false;

            var projectsForCompile = new List<Microsoft.CodeAnalysis.Project>();

            foreach (var item in activeWorkspace.CurrentSolution.Projects)
                if (assemblyPaths.Contains(item.OutputFilePath) || assemblyPaths.Contains(GetOutputBin(item.OutputFilePath)))
                    if (!projectsForCompile.Contains(item))
                    {
                        projectsForCompile.Add(item);
                        FillReferences(item, projectsForCompile, activeWorkspace.CurrentSolution);
                    }
            // Dependencies are appended after the projects that need them, so reversing puts them
            // first: A referencing B referencing C gives [A, B, C], reversed to [C, B, A].
            var projectsForCompileViceVersa = new List<ProjectItem>();
            for (int i = projectsForCompile.Count - 1; i >= 0; i--)
                projectsForCompileViceVersa.Add(new ProjectItem { Project = projectsForCompile[i] });
            bool result = false;
            // Send blocks until the build on the main context finishes, so the result is set
            // before it is returned.
            mainContext.Send(() => result = BuildProjects(projectsForCompileViceVersa));
            return result;
        }

        /// <summary>
        /// Falls back to the input path when nothing resolves, so callers always get a path back;
        /// null or empty input comes back unchanged.
        /// </summary>
        public string GetOutputBin(string outputObj)
        {
            var result = GetOutputBinPure(outputObj);
            if (!string.IsNullOrEmpty(result)) return result;
            return outputObj;
        }

        /// <summary>
        /// A cache hit returns without touching the workspace; a miss runs the DTE lookup on the
        /// main context.
        /// </summary>
        public string GetOutputBinPure(string outputObj)
        {
            if (WorkspaceServices == null || string.IsNullOrEmpty(outputObj)) return null;
            HandleEventsIfNeeded();
            string result;
            lock (projectBinCache)
                if (projectBinCache.TryGetValue(outputObj, out result)) return result;
            var activeWorkspace = WorkspaceServices.GetActiveWorkspace();
            if (activeWorkspace == null || activeWorkspace.CurrentSolution == null) return null;
            mainContext.Send(() => result = GetOutpuBin(outputObj, activeWorkspace));
            return result;
        }


        /// <summary>
        /// Collects the distinct directories, compared case-insensitively, of the file references
        /// of each project whose raw or resolved output equals assemblyPath, in the order they are
        /// first seen.
        /// </summary>
        public string[] GetReferencedAssembliesPath(string assemblyPath)
        {
            if (WorkspaceServices == null) return new string[] { };
            var activeWorkspace = WorkspaceServices.GetActiveWorkspace();
            if (activeWorkspace == null || activeWorkspace.CurrentSolution == null) return new string[] { };
            var result = new List<string>();
            foreach (var project in activeWorkspace.CurrentSolution.Projects)
            {
                if (project.OutputFilePath == assemblyPath || GetOutputBin(project.OutputFilePath) == assemblyPath)
                    foreach (var metaReference in project.MetadataReferences)
                    {
                        var portableRef = metaReference as PortableExecutableReference;
                        if (portableRef != null)
                        {
                            var dirPath = Path.GetDirectoryName(portableRef.FilePath);
                            bool exists = false;
                            foreach (var dir in result)
                                if (string.Compare(dirPath, dir, true) == 0)
                                {
                                    exists = true;
                                    break;
                                }
                            if (!exists)
                                result.Add(dirPath);
                        }
                    }
            }
            return result.ToArray();
        }

        public void AbortDebugger()
        {
            // Passing true makes Stop wait until the debugger has returned to design mode.
            VsServices.DTE.Debugger.Stop(true);
        }
    }
}
