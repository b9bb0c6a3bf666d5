/*
 * A MEF-exported service that reads and drives Visual Studio's Solution Explorer through the
 * EnvDTE UIHierarchy it gets from the imported ISolutionExplorerProvider. Selection queries walk
 * the current selection with Visit, a depth-first traversal that enters a node's children only
 * when the supplied predicate returns true, and they collect distinct names into lists. Project
 * queries check the active solution configuration's SolutionContexts so that projects excluded
 * from the build are skipped. Navigation first finds a project node under the first root node and
 * then a file or folder node beneath it, expanding collapsed nodes along the way and, when asked,
 * restoring their earlier expanded state. EnvDTE collections here are indexed from 1.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using EnvDTE;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.SolutionExplorer;
using DevExpress.CodeRush.Foundation.Navigation.QuickFileNav;

namespace DevExpress.CodeRush.VisualStudio.Services
{
    /// <summary>
    /// The class is exported under both contracts. Its members expect the imports to be set
    /// already; for example, the SolutionExplorer property reads SolutionExplorerProvider without a
    /// null check.
    /// </summary>
    [Export(typeof(ISolutionExplorerServices))]
    [Export(typeof(ISolutionExplorerItemSelectionService))]
    public class SolutionExplorerServices : ISolutionExplorerServices, ISolutionExplorerItemSelectionService
    {
        [Import]
        internal ISolutionExplorerProvider SolutionExplorerProvider { get; set; }
        [Import]
        private IVsServiceProvider VsServices { get; set; }

        #region Files
        /// <summary>
        /// Walks FileNames from index 1 through FileCount. A path that exists as a file is yielded.
        /// A path that is a directory makes the method walk the item's child ProjectItems
        /// recursively instead. A path that is neither is skipped, and the first null or empty name
        /// ends the whole sequence. Callers remove duplicates themselves.
        /// </summary>
        private IEnumerable<string> GetFilesForProjectItem(ProjectItem projectItem)
        {
            for (short i = 1; i <= projectItem.FileCount; i++)
            {
                string fileName = projectItem.get_FileNames(i);
                if (string.IsNullOrEmpty(fileName))
                    yield break;

                if (FileSystem.FileExists(fileName))
                {
                    yield return fileName;
                }
                else if (FileSystem.DirectoryExists(fileName))
                {
                    foreach (ProjectItem item in projectItem.ProjectItems)
                        foreach (string s in GetFilesForProjectItem(item))
                            yield return s;
                }
            }
        }
        #endregion

        #region GetSelectedEnvDTEProject() method
        /// <summary>
        /// Reduces the single-selection lookup to a project. That is either the selected object
        /// itself when it is a Project, or the Project exposed by a ProjectItem's Object. Anything
        /// else gives null.
        /// </summary>
        private Project GetSelectedEnvDTEProject()
        {
            UIHierarchyItem oItem = GetSelectedItemInSolutionExplorer();
            if (oItem == null)
                return null;
            Project project = oItem.Object as Project;
            if (project != null)
                return project;
            ProjectItem projectItem = oItem.Object as ProjectItem;
            if (projectItem != null)
                project = projectItem.Object as Project;
            if (project != null)
                return project;
            return null;
        }
        #endregion
        #region GetSelectedItemInSolutionExplorer() method
        /// <summary>
        /// SelectedItems is tried first as a single UIHierarchyItem and then as a one-element
        /// array. With several items selected, or any other shape, the method falls back to
        /// searching the tree under the first root node for the first selected descendant in tree
        /// order.
        /// </summary>
        private UIHierarchyItem GetSelectedItemInSolutionExplorer()
        {
            UIHierarchy uIHierarchy = SolutionExplorer;
            if (uIHierarchy == null)
                return null;
            if (uIHierarchy.SelectedItems == null)
                return null;
            UIHierarchyItem uIHierarchyItem = uIHierarchy.SelectedItems as UIHierarchyItem;
            if (uIHierarchyItem != null)
                return uIHierarchyItem;
            object[] items = uIHierarchy.SelectedItems as object[];
            if (items != null && items.Length == 1)
            {
                uIHierarchyItem = items[0] as UIHierarchyItem;
                if (uIHierarchyItem != null)
                    return uIHierarchyItem;
            }
            if (uIHierarchy != null && uIHierarchy.UIHierarchyItems.Count > 0)
                return GetSelectedItemInSolutionExplorer(uIHierarchy.UIHierarchyItems.Item(1));
            return null;
        }
        /// <summary>
        /// The search is depth-first in tree order. Each child is tested before its own subtree, so
        /// the first selected node met is returned. The item passed in is never tested itself.
        /// </summary>
        private UIHierarchyItem GetSelectedItemInSolutionExplorer(UIHierarchyItem item)
        {
            if (item.UIHierarchyItems.Count > 0)
            {
                for (int i = 1; i <= item.UIHierarchyItems.Count; i++)
                {
                    var inner = item.UIHierarchyItems.Item(i);
                    if (inner != null && inner.IsSelected)
                        return inner;
                    var innerSearchResult = GetSelectedItemInSolutionExplorer(inner);
                    if (innerSearchResult != null && innerSearchResult.IsSelected)
                        return innerSearchResult;
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Accepts a single UIHierarchyItem, a UIHierarchyItems collection, or an object array (the
        /// shapes SelectedItems can take) and ignores anything else. For an item, the visitor runs
        /// first and the children are visited only if it returns true, so returning false prunes
        /// that subtree. Collections are walked from index 1 and arrays from index 0.
        /// </summary>
        private void Visit(object items, Predicate<UIHierarchyItem> visitor)
        {
            if (items == null)
                return;
            UIHierarchyItem item = items as UIHierarchyItem;
            if (item != null)
            {
                if (visitor(item))
                    Visit(item.UIHierarchyItems, visitor);
                return;
            }
            UIHierarchyItems collection = items as UIHierarchyItems;
            if (collection != null)
            {
                int count = collection.Count;
                if (count <= 0)
                    return;

                for (int i = 1; i <= count; i++)
                    Visit(collection.Item(i), visitor);
                return;
            }
            object[] itemList = items as object[];
            if (itemList == null)
                return;
            int itemCount = itemList.Length;
            if (itemCount == 0)
                return;

            for (int i = 0; i < itemCount; i++)
                Visit(itemList[i], visitor);
        }
        private UIHierarchy SolutionExplorer
        {
            get { return SolutionExplorerProvider.SolutionExplorer; }
        }
        /// <summary>
        /// Returns distinct file paths in visit order. Duplicates are dropped with List.Contains,
        /// which compares case-sensitively. The visitor returns true for every project item it can
        /// read, so child nodes under folders are visited too. A node whose Object is not a
        /// ProjectItem, such as a project or the solution, returns false, so selecting a whole
        /// project yields no files. An exception is logged and prunes only the node that raised it.
        /// </summary>
        public IEnumerable<string> GetSelectedFileNames()
        {
            var files = new List<string>();
            Predicate<UIHierarchyItem> visitor = delegate (UIHierarchyItem item)
            {
                try
                {
                    ProjectItem projectItem = item.Object as ProjectItem;
                    if (projectItem == null || projectItem.ContainingProject == null)
                        return false;
                    foreach (string fileName in GetFilesForProjectItem(projectItem))
                    {
                        if (!files.Contains(fileName))
                            files.Add(fileName);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                    return false;
                }
            };


            VisitSelectedItems(visitor);

            return files;
        }
        #region Projects
        /// <summary>
        /// Appends each SolutionContext of the active solution configuration, reached through the
        /// project's DTE, and skips any context already in the list. A null list, a null project or
        /// a project without a DTE leaves the list unchanged.
        /// </summary>
        private void FillSolutionContexts(List<SolutionContext> solutionContexts, Project project)
        {
            if (solutionContexts == null)
                return;
            DTE dte = project == null ? null : project.DTE;
            if (dte == null)
                return;
            var activeConfiguration = dte.Solution.SolutionBuild.ActiveConfiguration;
            for (int i = 1; i <= activeConfiguration.SolutionContexts.Count; i++)
            {
                var syncContext = activeConfiguration.SolutionContexts.Item(i);
                if (!solutionContexts.Contains(syncContext))
                    solutionContexts.Add(syncContext);
            }
        }
        /// <summary>
        /// The list works as a cache: it is filled from the active configuration only while it is
        /// empty, so a caller that reuses one list reads the configuration once. The first context
        /// whose ProjectName equals the project's UniqueName, Name or FullName, ignoring case,
        /// decides the result. A project with no matching context counts as buildable. If the
        /// configuration has no contexts, the list stays empty and is refilled on each call.
        /// </summary>
        internal bool ShouldBuildProject(Project project, List<SolutionContext> solutionContexts)
        {
            if (solutionContexts == null)
                solutionContexts = new List<SolutionContext>();
            if (!solutionContexts.Any())
                FillSolutionContexts(solutionContexts, project);
            foreach (var context in solutionContexts)
            {
                if (string.Compare(context.ProjectName, project.UniqueName, true) == 0 ||
                    string.Compare(context.ProjectName, project.Name, true) == 0 ||
                    string.Compare(context.ProjectName, project.FullName, true) == 0)
                    return context.ShouldBuild;
            }
            return true;
        }
        /// <summary>
        /// Returns the distinct full paths of selected projects that are set to build, in visit
        /// order. The solutionContexts list is shared by every visit, so the configuration is read
        /// at most once per call while it holds any contexts. A project that is excluded from the
        /// build returns false, which also prunes its subtree.
        /// </summary>
        public IEnumerable<string> GetSelectedProjectFullNames()
        {
            var list = new List<string>();
            var solutionContexts = new List<SolutionContext>();
            // The delegate is first declared as null so that its own body can call it for nested
            // sub-projects.
            Func<Project, UIHierarchyItem, bool> projectVisitor = null;
            projectVisitor = delegate (Project project, UIHierarchyItem hierarchyItem)
            {
                if (project == null)
                    return false;
                if (!ShouldBuildProject(project, solutionContexts))
                    return false;

                string fullName = project.FullName;
                // A project with neither a FileName nor a FullName is treated as a container and
                // is not added. If its hierarchy node has children, true lets Visit descend into
                // them. Without such a node, its ProjectItems are walked directly instead.
                if (string.IsNullOrEmpty(project.FileName) && string.IsNullOrEmpty(fullName))
                {
                    if (hierarchyItem != null && hierarchyItem.UIHierarchyItems != null && hierarchyItem.UIHierarchyItems.Count > 0)
                        return true;
                    else if (project.ProjectItems != null && project.ProjectItems.Count > 0)
                    {
                        int count = project.ProjectItems.Count;
                        for (int i = 1; i <= count; i++)
                        {
                            ProjectItem item = project.ProjectItems.Item(i);
                            // For ordinary items SubProject can be null, and the null check at the
                            // top of the delegate turns that into false. The return value is
                            // ignored because the names are gathered in list.
                            projectVisitor(item.SubProject, null);
                        }
                        return false;
                    }
                    else
                        return true;
                }
                // A real project adds its FullName and returns false, so Visit does not go on into
                // its files.
                if (!string.IsNullOrEmpty(fullName) && !list.Contains(fullName))
                    list.Add(fullName);
                return false;
            };

            // Only nodes whose Object is a Project or a ProjectItem can return true. The solution
            // node and any other object return false, so selecting only the solution yields no
            // projects.
            Predicate<UIHierarchyItem> visitor = delegate (UIHierarchyItem item)
            {
                try
                {
                    Project project = item.Object as Project;
                    if (project != null)
                        return projectVisitor(project, item);
                    ProjectItem projectItem = item.Object as ProjectItem;
                    if (projectItem == null || projectItem.FileCount == 0)
                        return false;
                    // A project item is descended into only when its first file name is an
                    // existing directory. In that way, projects inside folders are reached while
                    // plain files stop the walk.
                    return FileSystem.DirectoryExists(projectItem.get_FileNames(1));
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                    return false;
                }
            };
            VisitSelectedItems(visitor);
            return list;
        }
        /// <summary>
        /// Uses the single-selection lookup rather than Visit. It returns an empty string, never
        /// null, when no project is found or the project has no FullName.
        /// </summary>
        public string GetFirstSelectedProjectFullName()
        {
            Project project = GetSelectedEnvDTEProject();
            if (project == null)
                return string.Empty;
            if (string.IsNullOrEmpty(project.FullName))
                return string.Empty;
            return project.FullName;
        }
        #endregion
        /// <summary>
        /// Public entry to Visit for the current selection. It does nothing when the hierarchy or
        /// its selection is null.
        /// </summary>
        public void VisitSelectedItems(Predicate<UIHierarchyItem> visitor)
        {
            UIHierarchy uIHierarchy = SolutionExplorer;
            if (uIHierarchy == null)
                return;
            if (uIHierarchy.SelectedItems == null)
                return;

            Visit(uIHierarchy.SelectedItems, visitor);
        }
        /// <summary>
        /// Searches a project's items depth-first for a project whose FileName equals
        /// projectFileName, ignoring case. Each item is taken as a Project directly or through
        /// SubProject. A nested project with a non-empty FileName is only compared and never
        /// entered, while one without a file name is searched recursively.
        /// </summary>
        private bool SolutionFolderContainsProject(Project project, string projectFileName)
        {
            if (project == null || project.ProjectItems == null)
                return false;

            foreach (ProjectItem item in project.ProjectItems)
            {
                Project solutionFolder = item as Project;
                if (solutionFolder == null)
                    solutionFolder = item.SubProject;
                if (solutionFolder == null)
                    continue;
                string folderFileName = solutionFolder.FileName;
                if (!string.IsNullOrEmpty(folderFileName))
                {
                    if (string.Compare(folderFileName, projectFileName, true) != 0)
                        continue;
                    return true;
                }
                if (SolutionFolderContainsProject(solutionFolder, projectFileName))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A node whose project has a file name either matches projectFileName, ignoring case, or
        /// ends the search on that branch. A node without a file name is entered only when
        /// SolutionFolderContainsProject finds the project somewhere beneath it, so nodes that
        /// cannot contain it are not expanded. The node is expanded before its children are
        /// enumerated. The finally block restores the earlier expanded state when saveState is
        /// true, even when a match is being returned.
        /// </summary>
        private UIHierarchyItem FindProjectNode(UIHierarchyItem uIHierarchyItem, string projectFileName, bool saveState = false)
        {
            if (uIHierarchyItem == null)
                return null;
            Project project = uIHierarchyItem.Object as Project;
            if (project == null)
                return null;
            string fileName = project.FileName;
            if (!string.IsNullOrEmpty(fileName))
            {
                if (string.Compare(fileName, projectFileName, true) == 0)
                    return uIHierarchyItem;
                return null;
            }
            if (!SolutionFolderContainsProject(project, projectFileName))
                return null;
            if (uIHierarchyItem.UIHierarchyItems == null)
                return null;
            bool originalState = uIHierarchyItem.UIHierarchyItems.Expanded;
            if (!uIHierarchyItem.UIHierarchyItems.Expanded)
                uIHierarchyItem.UIHierarchyItems.Expanded = true;
            // count is one past the last index, so the loop runs from 1 to Count. With 3 children,
            // count is 4 and i takes 1, 2 and 3.
            int count = uIHierarchyItem.UIHierarchyItems.Count + 1;
            try
            {
                for (int i = 1; i < count; i++)
                {
                    UIHierarchyItem child = FindProjectNode(uIHierarchyItem.UIHierarchyItems.Item(i), projectFileName, saveState);
                    if (child != null)
                        return child;
                }
            }
            finally
            {
                if (saveState)
                    uIHierarchyItem.UIHierarchyItems.Expanded = originalState;
            }
            return null;
        }
        /// <summary>
        /// Searches each child of the first root node in turn. Children are searched with saveState
        /// false, so nodes expanded during the search stay expanded.
        /// </summary>
        private UIHierarchyItem FindProjectNode(string projectFilePath, bool saveState = false)
        {
            if (SolutionExplorer.UIHierarchyItems == null || SolutionExplorer.UIHierarchyItems.Count < 1)
                return null;
            UIHierarchyItem solutionNode = SolutionExplorer.UIHierarchyItems.Item(1);
            if (solutionNode == null || solutionNode.UIHierarchyItems == null)
                return null;
            int count = solutionNode.UIHierarchyItems.Count + 1;
            for (int i = 1; i < count; i++)
            {
                UIHierarchyItem child = FindProjectNode(solutionNode.UIHierarchyItems.Item(i), projectFilePath, false);
                if (child != null)
                    return child;
            }
            return null;
        }
        /// <summary>
        /// Makes two passes over the same collection. The first pass looks for an item whose file
        /// name equals filePath, ignoring case. Only if none matches does the second pass enter
        /// each item whose lowercased file name is a prefix of the lowercased filePath. Example:
        /// for C:\P\Src\A.cs, an item named C:\P\Src\ fails the first pass but passes the prefix
        /// test, so its children are searched. Items that are not project items, or that have no
        /// file names, are skipped in both passes.
        /// </summary>
        private UIHierarchyItem FindFolder(UIHierarchyItems uIHierarchyItems, string filePath, bool saveState = false)
        {
            if (uIHierarchyItems == null || uIHierarchyItems.Count < 1)
                return null;
            int count = uIHierarchyItems.Count + 1;
            for (int i = 1; i < count; i++)
            {
                UIHierarchyItem item = uIHierarchyItems.Item(i);
                ProjectItem pi = item.Object as ProjectItem;
                if (pi == null)
                    continue;
                if (pi == null)
                    continue;
                if (pi.FileCount < 1)
                    continue;
                if (string.Compare(pi.get_FileNames(0), filePath, true) == 0)
                    return item;
            }
            for (int i = 1; i < count; i++)
            {
                UIHierarchyItem item = uIHierarchyItems.Item(i);
                if (item.UIHierarchyItems == null)
                    continue;
                ProjectItem pi = item.Object as ProjectItem;
                if (pi == null)
                    continue;
                if (pi == null)
                    continue;
                if (pi.FileCount < 1)
                    continue;
                string folderPath = pi.get_FileNames(0).ToLowerInvariant();
                if (!filePath.ToLowerInvariant().StartsWith(folderPath))
                    continue;
                // The item is expanded before its children are searched. Its earlier state is put
                // back only when saveState is true, whether or not a match was found below it.
                bool originalState = item.UIHierarchyItems.Expanded;
                if (!item.UIHierarchyItems.Expanded)
                    item.UIHierarchyItems.Expanded = true;
                UIHierarchyItem child = FindFolder(item.UIHierarchyItems, filePath, saveState);
                if (saveState)
                    item.UIHierarchyItems.Expanded = originalState;
                if (child != null)
                    return child;
            }
            return null;
        }
        #region ISolutionExplorerItemSelectionService implementation
        /// <summary>
        /// Reports whether SelectItem's lookup would succeed, without selecting anything. A project
        /// location only needs the project node. Otherwise the project node is expanded, the file
        /// is looked up with saveState true, and the project node's earlier expanded state is
        /// restored. Any exception is logged and reported as false.
        /// </summary>
        public bool CanSelectItem(FileNavigationLocationInfo info)
        {
            try
            {
                bool saveState = true;
                if (info is FileNavigationProjectLocationInfo)
                    return FindProjectNode(info.ProjectFileName, false) != null;
                UIHierarchyItem projectNode = FindProjectNode(info.ProjectFileName, false);
                if (projectNode == null || projectNode.UIHierarchyItems == null)
                    return false;
                bool originalState = false;
                if (saveState)
                    originalState = projectNode.UIHierarchyItems.Expanded;
                if (!projectNode.UIHierarchyItems.Expanded)
                    projectNode.UIHierarchyItems.Expanded = true;
                UIHierarchyItem itemToSelect = FindFolder(projectNode.UIHierarchyItems, info.FilePath, saveState);
                if (saveState)
                    projectNode.UIHierarchyItems.Expanded = originalState;
                return itemToSelect != null;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return false;
            }
        }
        /// <summary>
        /// Runs the same lookup as CanSelectItem but leaves expanded nodes open, because FindFolder
        /// is called with its default saveState of false. It activates the Solution Explorer window
        /// when the provider supplies one and then selects the node. It returns false when the
        /// project or the item is not found, and an exception is logged and also gives false.
        /// </summary>
        public bool SelectItem(FileNavigationLocationInfo info)
        {
            try
            {
                if (info is FileNavigationProjectLocationInfo)
                {
                    UIHierarchyItem projectNode = FindProjectNode(info.ProjectFileName, false);
                    if (projectNode == null)
                        return false;
                    SolutionExplorerProvider?.SolutionExplorerWindow?.Activate();
                    projectNode.Select(vsUISelectionType.vsUISelectionTypeSelect);
                    return true;
                }
                UIHierarchyItem projectNode2 = FindProjectNode(info.ProjectFileName, false);
                if (projectNode2 == null || projectNode2.UIHierarchyItems == null)
                    return false;
                if (!projectNode2.UIHierarchyItems.Expanded)
                    projectNode2.UIHierarchyItems.Expanded = true;
                UIHierarchyItem itemToSelect = FindFolder(projectNode2.UIHierarchyItems, info.FilePath);
                if (itemToSelect == null)
                    return false;
                SolutionExplorerProvider?.SolutionExplorerWindow?.Activate();
                itemToSelect.Select(vsUISelectionType.vsUISelectionTypeSelect);
                return true;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return false;
            }
        }
        #endregion
        /// <summary>
        /// True only when the item that GetSelectedItemInSolutionExplorer resolves is the Solution
        /// object itself. With several items selected, that method's tree-search fallback decides
        /// which item is checked.
        /// </summary>
        public bool IsSolutionItemSelected
        {
            get
            {
                UIHierarchyItem hierarchyItem = GetSelectedItemInSolutionExplorer();
                if (hierarchyItem == null)
                    return false;
                return hierarchyItem.Object is EnvDTE.Solution;
            }
        }
        public bool IsVisible
        {
            // False when the provider has no Solution Explorer window. Otherwise it reports the
            // window's Visible flag.
            get { return SolutionExplorerProvider.SolutionExplorerWindow != null && SolutionExplorerProvider.SolutionExplorerWindow.Visible; }
        }
    }
}
