/*
 * Lets the user pick a project or folder where a new generated file for the consolidated code will
 * go. PopulateTree lists each solution project with the same language as the original code that
 * would not create a circular reference, with its physical folders nested below. Project nodes
 * carry a two-string tag and folder nodes a plain folder-name tag. GetPosition tells them apart by
 * type while walking up from the focused node, building the folder path and reading the project
 * from the root. The recommended node is the original project, or the folder that holds the
 * original file.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using EnvDTE;
using Refactor_Consolidation;
using Path = System.IO.Path;
using Project = EnvDTE.Project;

namespace CR_DuplicateCodeUI.Consolidation
{
    public class SolutionStructureTreeVisualizer : BaseTreeVisualizer
    {
        /// <summary>
        /// Supplies the original method, its file and project, the source result for the
        /// circularity check, and the namespace for the new file.
        /// </summary>
        private ConsolidationFileChangeResult _ConsolidationResult;
        private const string STR_MyProject = "My Project";
        private const string STR_Properties = "Properties";

        public SolutionStructureTreeVisualizer(ConsolidationFileChangeResult consolidationResult)
        {
            _ConsolidationResult = consolidationResult;
        }

        #region Tree building

        /// <summary>
        /// The tag is {project FullName, project Name}; GetPosition uses the first as the project
        /// path.
        /// </summary>
        private TreeListNode AddProjectNode(TreeList treeList, Project envDTEProject)
        {
            TreeListNode projectNode = treeList.AppendNode(new string[] { envDTEProject.Name }, null);
            projectNode.Tag = new string[2] { envDTEProject.FullName, envDTEProject.Name };
            projectNode.StateImageIndex = 56;

            // Only the first matching project becomes recommended. The folder scan below runs
            // afterwards, so a folder holding the original file can still replace it.
            if (RecommendedNode == null &&
                IsCurrentProject(envDTEProject.FullName, _ConsolidationResult))
            {
                RecommendedNode = projectNode;
            }

            AddFolderNodes(treeList, envDTEProject, envDTEProject.ProjectItems, projectNode);
            return projectNode;
        }

        /// <summary>
        /// Walks project items recursively. Only physical folders get nodes; files are not shown,
        /// but their sub-items are scanned under the same parent node.
        /// </summary>
        private void AddFolderNodes(TreeList treeList, Project envDTEProject, ProjectItems projectItems, TreeListNode parentNode)
        {
            foreach (ProjectItem item in projectItems)
            {
                if (!EnvDTEUtils.IsPhysicalFolder(item))
                {
                    ISourceFile sourceFile = _ConsolidationResult.OriginalBlockMethod.FirstFile;
                    if (sourceFile != null)
                    {
                        // EnvDTE file name indexes start at 1, so this is the item's first file
                        // name.
                        string fileName = item.get_FileNames(1);
                        if (sourceFile.Name == fileName)
                        {
                            // The folder that holds the original file wins over any earlier
                            // recommendation, including one in another project; a file at project
                            // root makes the project node recommended.
                            RecommendedNode = parentNode;
                        }
                    }

                    // Sub-items of a file, such as dependent files, stay under the current folder
                    // node because files get no node of their own.
                    AddFolderNodes(treeList, envDTEProject, item.ProjectItems, parentNode);
                    continue;
                }

                TreeListNode folderNode = AddFolderNode(treeList, envDTEProject, parentNode, item);
                // A skipped special folder is dropped together with everything inside it.
                if (folderNode == null)
                    continue;
                AddFolderNodes(treeList, envDTEProject, item.ProjectItems, folderNode);
            }
        }

        private string GetOriginalProjectLanguageID()
        {
            return _ConsolidationResult.OriginalBlockMethod.Project.Language;
        }

        private TreeListNode AddFolderNode(TreeList treeList, Project envDTEProject, TreeListNode parentNode, ProjectItem item)
        {
            string name = item.Name;

            // The VB "My Project" and C# "Properties" special folders are skipped. A null result
            // makes the caller skip their contents as well.
            if ((name == STR_MyProject && CodeRush.Language.IsBasicLanguage(EnvDTEUtils.GetLanguageId(envDTEProject))) ||
                (name == STR_Properties && CodeRush.Language.IsCSharpLanguage(EnvDTEUtils.GetLanguageId(envDTEProject))))
                return null;

            TreeListNode node = treeList.AppendNode(new string[] { item.Name }, parentNode);
            // A plain string tag marks a folder; GetPosition joins these names into the folder
            // path.
            node.Tag = item.Name;
            node.StateImageIndex = 47;
            return node;
        }

        protected override void PopulateTree(TreeList treeList)
        {
            // With no active solution the tree stays empty and nothing is recommended.
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return;

            string originalLanguageId = GetOriginalProjectLanguageID();

            foreach (ProjectElement projectElement in solution.AllProjects)
            {
                Project envDTEProject = CodeRush.Solution.FindEnvDTEProject(projectElement.Name);
                if (envDTEProject == null)
                    continue;

                // Projects are left out when placing code there would create a circular reference
                // with the projects of the duplicates.
                if (ConsolidationEngine.WillIntroduceCircularReference(envDTEProject.FullName, _ConsolidationResult.SourceResult))
                    continue;

                // The target must share the language of the project that holds the original
                // method.
                if (projectElement.Language != originalLanguageId)
                    continue;

                AddProjectNode(treeList, envDTEProject);
            }
        }

        protected override string ColumnName
        {
            get { return "Target location"; }
        }
        #endregion

        /// <summary>
        /// Walks from the focused node to the root. For folder Sub under Utils in project P, the
        /// folder path becomes Sub, then Utils\Sub, and the project node supplies the path and name
        /// of P.
        /// </summary>
        public override ConsolidationPosition GetPosition()
        {
            TreeListNode node = TreeList.FocusedNode;
            if (node == null)
                return null;

            // These stay empty when the walk meets no tag of that kind, for example an empty
            // folder path when the project node itself is focused.
            string projectName = string.Empty;
            string rootPath = string.Empty;
            string folderPath = string.Empty;
            TreeListNode tempNode = node;

            while (tempNode != null)
            {
                string tag = tempNode.Tag as string;
                if (tag != null)
                    folderPath = Path.Combine(tag, folderPath);

                string[] tagTuples = tempNode.Tag as string[];
                if (tagTuples != null)
                {
                    rootPath = tagTuples[0];
                    projectName = tagTuples[1];
                }

                tempNode = tempNode.ParentNode;
            }

            ConsolidationPosition position = new ConsolidationPosition(
                    ConsolidatedDeclarationPosition.NewGeneratedFile,
                    ConsolidatedDeclarationProjectPosition.New,
                    string.Empty,
                    projectName);
            // The new file reuses the namespace of the consolidated declaration, whichever folder
            // is chosen.
            position.NamespaceName = _ConsolidationResult.Declaration.NamespaceName;
            position.FolderPath = folderPath;
            position.ProjectPath = rootPath;

            return position;
        }

        /// <summary>
        /// Every node added here is tagged, so any focused node is valid.
        /// </summary>
        public override bool IsValidSelectedNode
        {
            get
            {
                TreeListNode node = TreeList.FocusedNode;
                return (node != null && node.Tag != null);
            }
        }


    }
}
