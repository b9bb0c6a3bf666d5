/*
 * Shows a chosen type and its chain of base classes, so a base class can be picked as the place
 * for consolidated code. PopulateTree looks up the named type in the named project, makes it the
 * root and recommended node, then resolves each primary ancestor in turn and nests it under the
 * previous node. Each node carries a four-string tag that GetPosition reads back by index. The
 * result is a position that targets the focused type's full name in its own project.
 */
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
    public class AncestorsTreeVisualizer : BaseTreeVisualizer
    {
        private readonly string _AncestorName;
        private readonly string _ProjectName;

        /// <summary>
        /// Only stores the names; the lookup happens when BuildTree calls PopulateTree.
        /// </summary>
        public AncestorsTreeVisualizer(string projectName, string ancestorName)
        {
            _ProjectName = projectName;
            _AncestorName = ancestorName;
        }

        /// <summary>
        /// Gives an empty string both for a null type and for a type with no enclosing namespace,
        /// so the tag never holds a null namespace.
        /// </summary>
        private string GetNamespaceName(ITypeElement typeElement)
        {
            if (typeElement == null)
                return string.Empty;

            INamespaceElement parentNamespace = typeElement.ParentNamespace;
            if (parentNamespace == null)
                return string.Empty;

            return parentNamespace.FullName;
        }

        /// <summary>
        /// Index order is fixed and GetPosition relies on it: 0 project file path, 1 project name,
        /// 2 namespace, 3 full type name.
        /// </summary>
        private string[] GetNodeTag(ITypeElement typeElement)
        {
            if (typeElement == null)
                return null;

            return new string[4] { typeElement.Project.FilePath, typeElement.Project.Name, GetNamespaceName(typeElement), typeElement.FullName };
        }

        protected override void PopulateTree(TreeList treeList)
        {
            // If the type is not found the tree stays empty and RecommendedNode stays unset, so
            // nothing gets focused.
            TypeDeclaration td = Helper.FindTypeDeclarationInProject(_ProjectName, _AncestorName);
            if (td == null)
                return;

            string text = Helper.GetGenericShortTypeName(td);

            TreeListNode node = treeList.AppendNode(new string[] { text }, null);
            node.Tag = GetNodeTag(td);
            node.StateImageIndex = 57;
            // The starting type, not its ancestors, is what BuildTree focuses and expands.
            RecommendedNode = node;

            ITypeElement typeElement = td;

            // Each pass appends one level, so the tree is a single chain, for example C, then B
            // under C, then A under B. The cap of 100 passes bounds the walk even if resolution
            // keeps returning types.
            for (int i = 0; i < 100; i++)
            {
                // Resolution goes through the primary ancestor only, so a base class is followed
                // and other listed bases are not.
                typeElement = ParserServices.SourceTreeResolver.ResolveExpression(typeElement.PrimaryAncestor) as ITypeElement;

                // The chain ends at an unresolved ancestor or at one from a referenced assembly,
                // so only types in source appear; a framework base such as object is never added.
                if (typeElement == null || typeElement.InReferencedAssembly)
                    break;

                text = Helper.GetGenericShortTypeName(typeElement);

                node = treeList.AppendNode(new string[] { text }, node);
                node.StateImageIndex = 57;
                node.Tag = GetNodeTag(typeElement);
            }
        }

        protected override string ColumnName
        {
            get { return "Ancestors hierarchy"; }
        }

        public override ConsolidationPosition GetPosition()
        {
            TreeListNode node = TreeList.FocusedNode;
            if (node == null)
                return null;

            // Every node this class adds gets a tag from GetNodeTag, and the root's type is
            // already known not to be null, so the cast and the four indexes match.
            string[] nodeTag = (string[])node.Tag;
            if (nodeTag == null)
                return null;

            string projectPath = nodeTag[0];
            string projectName = nodeTag[1];
            string namespaceName = nodeTag[2];
            string fullTypeName = nodeTag[3];

            // The position is marked Base with project position Other and names the focused type,
            // so the code goes into that type in its own project.
            ConsolidationPosition position = new ConsolidationPosition(
                    ConsolidatedDeclarationPosition.Base,
                    ConsolidatedDeclarationProjectPosition.Other,
                    fullTypeName,
                    projectName);
            position.ProjectPath = projectPath;
            position.NamespaceName = namespaceName;

            return position;
        }

        /// <summary>
        /// True only when a node is focused and it has a tag, which here means any node in the
        /// chain.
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
