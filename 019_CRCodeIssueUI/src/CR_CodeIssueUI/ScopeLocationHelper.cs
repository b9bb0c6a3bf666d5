/*
 * Builds a ScopeLocation for a source file by walking the EnvDTE automation model from the file's
 * ProjectItem up to the active solution. GetFileLocation finds the item, and GetParents climbs
 * through parent ProjectItems and Projects, inserting each at the front so the list runs from the
 * solution down to the file. Each entry is then turned into a Solution, Project, Directory or File
 * scope node, and entries of any other kind are left out. Exceptions thrown while climbing are
 * caught and logged, so a failure partway up gives a shorter path instead of an exception.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using Project = EnvDTE.Project;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;
using System.Collections;
using System.Runtime.ExceptionServices;

namespace CR_CodeIssueUI
{
    sealed class ScopeLocationHelper
    {
        public ScopeLocationHelper()
        {
        }

        /// <summary>
        /// Any failure, such as a missing property or a value of another type, gives default(T),
        /// e.g. null for string.
        /// </summary>
        T GetProperty<T>(Properties properties, string name)
        {
            if(properties == null)
                return default(T);
            try
            {
                var property = properties.Item(name);
                return (T)property.Value;
            }
            catch
            {
            }
            return default(T);
        }

        /// <summary>
        /// The result lists the solution first, then the ancestors from outermost to innermost. The
        /// item itself is not included; the caller adds it.
        /// </summary>
        ArrayList GetParents(Solution solution, ProjectItem item)
        {
            if (solution == null || item == null)
                return null;
            ArrayList parents = new ArrayList();
            GetParents(parents, item);
            parents.Insert(0, solution);
            return parents;
        }
        /// <summary>
        /// A failing Parent getter is logged and treated as no parent, which ends the climb.
        /// </summary>
        object GetItemsParent(ProjectItems items)
        {
            if (items == null)
                return null;
            object parent = null;
            try
            {
                parent = items.Parent;
			} 
            catch (Exception e)
            {
                LogBase<Log>.SendException(@"Exception inside EnvDTE.ProjectItems.Parent", e);
            }
            return parent;
        }
        /// <summary>
        /// The attribute lets the catch below also receive corrupted-state exceptions, such as
        /// access violations, which .NET 4 and later otherwise send past ordinary catch blocks. The
        /// name is read after Collection, so if Collection throws, the log shows an empty name.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        ProjectItems GetParentCollection(ProjectItem item)
        {
            if(item == null)
                return null;
            string itemName = string.Empty;
            ProjectItems items = null;
            try
            {
                items = item.Collection;
                itemName = item.Name;
                if(String.IsNullOrEmpty(itemName))
                    itemName = "UNKNOWN";
            }
            catch(Exception e)
            {
                LogBase<Log>.SendException(string.Format("Exception inside EnvDTE.ProjectItem.Collection, item.Name = {0}", itemName), e);
            }
            return items;
        }
        /// <summary>
        /// The climb stops when the parent collection or its parent is missing, or when the parent
        /// is neither a ProjectItem nor a Project. It also stops when the parent item wraps the
        /// same underlying object as the item, which would otherwise recurse forever. A Project
        /// parent continues through its ParentProjectItem, so the climb goes on through nested
        /// projects.
        /// </summary>
        void GetParents(ArrayList parents, ProjectItem item)
        {
            if (item == null)
                return;
            try
            {
                ProjectItems items = GetParentCollection(item);
                if (items == null) return;
                ProjectItem parentItem = GetItemsParent(items) as ProjectItem;
                if (parentItem != null)
                {
                    if (parentItem.Object != null)
                    {
                        if (parentItem.Object == item.Object)
                            return;
                    }
                    parents.Insert(0, parentItem);
                    GetParents(parents, parentItem);
                    return;
                }
                Project parentProject = GetItemsParent(items) as Project;
                if (parentProject != null)
                {
                    parents.Insert(0, parentProject);
                    GetParents(parents, parentProject);
                }
            }
            catch(Exception e)
            {
                LogBase<Log>.SendException(@"Exception inside GetParents", e);
            }
        }
        /// <summary>
        /// A top-level project has no ParentProjectItem, which ends the walk just below the
        /// solution.
        /// </summary>
        void GetParents(ArrayList parents, Project project)
        {
            if (project == null)
                return;
            ProjectItem item = project.ParentProjectItem;
            if (item != null)
            {
                parents.Insert(0, item);
                GetParents(parents, item);
            }
        }

        ScopeNode GetSolutionScopeNode(Solution solution)
        {
            if (solution == null)
                return null;
            SolutionScopeNode node = new SolutionScopeNode();
            // The solution name comes from the Properties collection; if it cannot be read, the
            // node's Name is null.
            string name = GetProperty<string>(solution.Properties, "Name");
            node.Name = name;
            return node;
        }

        ScopeNode GetProjectScopeNode(Project project)
        {
            if (project == null)
                return null;
            return new ProjectScopeNode { Name = project.Name };
        }

        ScopeNode GetDirectoryScopeNode(ProjectItem projectItem)
        {
            if (projectItem == null)
                return null;
            return new DirectoryScopeNode { Name = projectItem.Name };
        }

        ScopeNode GetFileScopeNode(ProjectItem projectItem)
        {
            if (projectItem == null)
                return null;
            return new FileScopeNode { Name = projectItem.Name };
        }

        /// <summary>
        /// Exceptions from the helpers are swallowed and the item is treated as not a folder, so it
        /// can still be tested as a file.
        /// </summary>
        bool IsDirectoryItem(ProjectItem projectItem)
        {
            try
            {
                return EnvDTEUtils.IsPhysicalFolder(projectItem) ||
                    EnvDTEUtils.IsVirtualFolder(projectItem);
            }
            catch { }
            return false;
        }

        bool IsFileItem(ProjectItem projectItem)
        {
            try
            {
                return EnvDTEUtils.IsPhysicalFile(projectItem);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Folder is checked before file. An item that is neither gives null and is left out of the
        /// location.
        /// </summary>
        ScopeNode GetProjectItemScopeNode(ProjectItem projectItem)
        {
            if (projectItem == null)
                return null;
            if (IsDirectoryItem(projectItem))
                return GetDirectoryScopeNode(projectItem);
            else if (IsFileItem(projectItem))
                return GetFileScopeNode(projectItem);
            return null;
        }

        /// <summary>
        /// Tests Solution first, then Project, then ProjectItem; any other object gives null.
        /// </summary>
        ScopeNode GetScopeLocationNode(object item)
        {
            Solution solution = item as Solution;
            if (solution != null)
                return GetSolutionScopeNode(solution);
            Project project = item as Project;
            if (project != null)
                return GetProjectScopeNode(project);
            ProjectItem projectItem = item as ProjectItem;
            if (projectItem != null)
                return GetProjectItemScopeNode(projectItem);
            return null;
        }

        /// <summary>
        /// Returns null when there is no active solution (nor the core's solution services) or the file is not found in it. For
        /// example, Shop.sln / Web / Controllers / Home.cs gives Solution, Project, Folder and File
        /// nodes in that order.
        /// </summary>
        public ScopeLocation GetFileLocation(ISourceFile fileNode)
        {
            if (fileNode == null || CodeRush.Solution == null)
                return null;
            Solution activeSolution = CodeRush.Solution.Active;
            if (activeSolution == null)
                return null;
            ProjectItem item = activeSolution.FindProjectItem(fileNode.Name);
            if (item == null)
                return null;
            ArrayList parents = GetParents(activeSolution, item);
            if (parents == null)
                return null;
            // The file's own item goes last, so the location ends at file level.
            parents.Add(item);
            ScopeLocation location = new ScopeLocation();
            foreach (object parent in parents)
            {
                ScopeNode node = GetScopeLocationNode(parent);
                if (node != null)
                    location.Add(node);
            }
            return location;
        }
    }
}
