/*
 * Lets the user pick an existing class to receive the consolidated code. PopulateTree keeps
 * projects whose language matches one of the source projects and that would not create a circular
 * reference, then shows project, namespace and type levels. Types sitting outside any namespace
 * hang directly under their project. Types are listed only when they are not interfaces, not
 * generic and visible from every project that contains a duplicate block; that project list is
 * built once and cached. Tags tell the levels apart: a string array for projects, the full name
 * for namespaces and types. GetPosition reads them back, and IsValidNode accepts only leaf type
 * nodes.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Refactor_Consolidation;
using Helper = Refactor_Consolidation.Helper;

namespace CR_DuplicateCodeUI.Consolidation
{
    public class SourceModelTreeVisualizer : BaseTreeVisualizer
    {
        /// <summary>
        /// Filled lazily by DuplicateBlockProjects and then reused for the life of the instance.
        /// </summary>
        private List<ProjectElement> _DuplicateBlockProjects;
        private ConsolidationFileChangeResult _ConsolidationResult;

        public SourceModelTreeVisualizer(ConsolidationFileChangeResult consolidationResult)
        {
            _ConsolidationResult = consolidationResult;
        }

        /// <summary>
        /// A namespace node is created only with at least one type, and a project node only with a
        /// child, so every tagged leaf is a type node.
        /// </summary>
        public bool IsValidNode(TreeListNode node)
        {
            return (node != null && node.Tag != null && node.HasChildren == false);
        }

        protected override void PopulateTree(TreeList treeList)
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return;

            // May hold repeated languages; only membership matters to the check below.
            List<string> projectLanguages = GetValidProjectLanguages();

            foreach (ProjectElement projectElement in solution.AllProjects)
            {
                // The circularity check here is given the project file path.
                if (ConsolidationEngine.WillIntroduceCircularReference(projectElement.FilePath, _ConsolidationResult.SourceResult))
                    continue;

                if (!projectLanguages.Contains(projectElement.Language))
                    continue;

                AddProjectNode(treeList, projectElement);
            }
        }

        /// <summary>
        /// Collects the languages of the source projects by name; names that do not resolve are
        /// skipped, and if none resolve no project passes the language filter.
        /// </summary>
        private List<string> GetValidProjectLanguages()
        {
            List<string> languages = new List<string>();
            foreach (string projectFullName in _ConsolidationResult.SourceProjects)
            {
                ProjectElement projectElement = Helper.GetProjectElementByName(projectFullName);
                if (projectElement != null)
                    languages.Add(projectElement.Language);
            }

            return languages;
        }

        /// <summary>
        /// For type Foo in namespace A.B of project P, the parent gives namespace A.B and the
        /// grandparent gives P's path and name. It expects a leaf type node, the case
        /// IsValidSelectedNode checks.
        /// </summary>
        public override ConsolidationPosition GetPosition()
        {
            TreeListNode node = TreeList.FocusedNode;
            if (node == null)
                return null;

            // Assumes the project, namespace, type depth. Types without a namespace hang straight
            // under the project, so for them the parent is taken as the project node.
            TreeListNode projectNode = node.ParentNode;

            // A focused project node has no parent, so it yields no position.
            if (projectNode == null)
                return null;

            TreeListNode projectSolutionNode = projectNode.ParentNode;
            string namespaceName = null;
            // A parent with no parent of its own and an array tag is the project, so the type has
            // no namespace and the namespace name stays null.
            if (projectSolutionNode == null && projectNode.Tag is string[])
                projectSolutionNode = projectNode;
            else
                namespaceName = (string)projectNode.Tag;
            if (projectSolutionNode == null)
                return null;

            string fullTypeName = (string)node.Tag;
            // Index 0 is the project file path and index 1 its name, as set when the project node
            // was created.
            string[] projectTags = (string[])projectSolutionNode.Tag;
            string projectPath = projectTags[0];
            string projectName = projectTags[1];

            // Marked NewGeneratedFile with project position Other and targets the focused type by
            // full name.
            ConsolidationPosition position = new ConsolidationPosition(
                    ConsolidatedDeclarationPosition.NewGeneratedFile,
                    ConsolidatedDeclarationProjectPosition.Other,
                    fullTypeName,
                    projectName);
            position.ProjectPath = projectPath;
            position.NamespaceName = namespaceName;

            return position;
        }

        public override bool IsValidSelectedNode
        {
            get { return IsValidNode(TreeList.FocusedNode); }
        }

        protected override string ColumnName
        {
            get { return "Target class"; }
        }

        /// <summary>
        /// The project node is passed by ref so it is created once, on first use, and later
        /// namespaces of the same project attach to the same node.
        /// </summary>
        private void AddProjectChildNodes(TreeList treeList,
                                            ProjectElement projectElement,
                                            ref TreeListNode projectNode,
                                            INamespaceElement namespaceElement,
                                            List<ITypeElement> visibleTypes)
        {
            if (projectNode == null)
            {
                projectNode = treeList.AppendNode(new string[] { projectElement.Name }, null);
                projectNode.Tag = new string[2] { projectElement.FilePath, projectElement.Name };
                projectNode.StateImageIndex = 56;

                // Only the first project that matches the original method's project becomes
                // recommended.
                if (RecommendedNode == null &&
                    IsCurrentProject(projectElement.FullName, _ConsolidationResult))
                {
                    RecommendedNode = projectNode;
                }
            }

            // The namespace tag is its full name, while the shown text is its short name.
            TreeListNode namespaceNode = treeList.AppendNode(new string[] { namespaceElement.Name }, projectNode);
            namespaceNode.Tag = namespaceElement.FullName;
            namespaceNode.StateImageIndex = 353;

            foreach (ITypeElement typeElement in visibleTypes)
            {
                // Generic types are already removed by GetVisibleTypes, so this check does not
                // drop any more types.
                if (typeElement.IsGeneric)
                    continue;

                string fullName = typeElement.FullName;
                string name = Helper.GetGenericShortTypeName(typeElement);

                TreeListNode node = treeList.AppendNode(new string[] { name }, namespaceNode);
                node.Tag = fullName;
                node.StateImageIndex = 57;

                // Once any node is recommended, a type whose full name equals the original
                // method's parent type replaces it.
                if (RecommendedNode != null &&
                    IsCurrentType(fullName))
                {
                    RecommendedNode = node;
                }
            }
        }

        /// <summary>
        /// Compares full names, so same-named types in different namespaces do not match.
        /// </summary>
        private bool IsCurrentType(string fullTypeName)
        {
            string resultTypeName = _ConsolidationResult.OriginalBlockMethod.ParentType.FullName;
            return fullTypeName == resultTypeName;
        }


        /// <summary>
        /// Returns the project node, or null when the project has no source model, no symbols, or
        /// no type that passes the filters; in that case no node is added.
        /// </summary>
        private TreeListNode AddProjectNode(TreeList treeList, ProjectElement projectElement)
        {
            if (projectElement.SourceModel == null)
                return null;

            HybridObjectStorage projectSymbols = projectElement.ProjectSymbols;

            if (projectSymbols == null)
                return null;

            // Created lazily by whichever branch below adds the first child.
            TreeListNode projectNode = null;

            // Symbols are either namespaces, which carry their visible types, or top-level types
            // without a namespace. Those top-level types pass the same filters as namespaced types.
            foreach (IElement iel in projectSymbols.Values)
            {
                INamespaceElement namespaceElement = iel as INamespaceElement;
                if (namespaceElement != null)
                {
                    List<ITypeElement> visibleTypes = GetVisibleTypes(namespaceElement);
                    if (visibleTypes == null || visibleTypes.Count == 0)
                        continue;

                    AddProjectChildNodes(treeList, projectElement, ref projectNode, namespaceElement, visibleTypes);
                    continue;
                }

                ITypeElement type = iel as ITypeElement;
                if (type != null)
                {
                    INamespaceElement parentNamespace = type.ParentNamespace;
                    // Only types outside any namespace are handled here; types inside a namespace
                    // come in through their namespace symbol.
                    if (parentNamespace == null && !(type is IInterfaceElement) && !type.IsGeneric && IsVisible(type))
                    {
                        string name = Helper.GetGenericShortTypeName(type);
                        // If no namespace has created the project node yet, it is created here.
                        if (projectNode == null)
                        {
                            projectNode = treeList.AppendNode(new string[] { projectElement.Name }, null);
                            projectNode.Tag = new string[2] { projectElement.FilePath, projectElement.Name };
                            projectNode.StateImageIndex = 56;

                            if (RecommendedNode == null &&
                                IsCurrentProject(projectElement.FullName, _ConsolidationResult))
                            {
                                RecommendedNode = projectNode;
                            }
                        }
                        // These types hang directly under the project and are never checked
                        // against the original type for the recommended node.
                        TreeListNode node = treeList.AppendNode(new string[] { name }, projectNode);
                        node.Tag = type.FullName;
                        node.StateImageIndex = 57;
                    }
                }
            }

            return projectNode;
        }

        /// <summary>
        /// Keeps direct and nested children that are classes, structs or other non-interface types,
        /// are not generic, and pass IsVisible.
        /// </summary>
        private List<ITypeElement> GetVisibleTypes(INamespaceElement namespaceElement)
        {
            List<ITypeElement> visibleTypes = new List<ITypeElement>();

            foreach (IElement iel in namespaceElement.AllChildren)
            {
                ITypeElement typeElement = iel as ITypeElement;

                if (typeElement == null)
                    continue;
                if (typeElement is IInterfaceElement)
                    continue;
                if (typeElement.IsGeneric)
                    continue;
                if (IsVisible(typeElement) == false)
                    continue;

                visibleTypes.Add(typeElement);
            }

            return visibleTypes;
        }

        /// <summary>
        /// A type must be visible from the imports of every duplicate-block project; with no such
        /// projects every type passes.
        /// </summary>
        private bool IsVisible(ITypeElement typeDeclaration)
        {
            foreach (ProjectElement duplicateBlockProject in DuplicateBlockProjects)
            {
                if (SourceTreeResolver.IsVisibleFromImports(duplicateBlockProject, typeDeclaration) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves each project full name in the consolidation structure's keys through the active
        /// solution, one entry per key.
        /// </summary>
        private List<ProjectElement> GetDuplicateBlockProjectElements()
        {
            List<ProjectElement> list = new List<ProjectElement>();

            foreach (string projectFullName in _ConsolidationResult.Structure.Keys)
            {
                ProjectElement projectByFullName = CodeRush.Source.ActiveSolution.GetProjectByFullName(projectFullName);
                list.Add(projectByFullName);
            }

            return list;
        }

        /// <summary>
        /// Computed on first access, so the solution lookup runs once per visualizer.
        /// </summary>
        private List<ProjectElement> DuplicateBlockProjects
        {
            get
            {
                if (_DuplicateBlockProjects == null)
                {
                    _DuplicateBlockProjects = GetDuplicateBlockProjectElements();
                }

                return _DuplicateBlockProjects;
            }
        }
    }
}
