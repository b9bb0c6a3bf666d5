/*
 * Concrete kinds of scope node. Each Clone builds a new instance of its own type and copies the
 * name through CloneDataFrom, so a clone keeps the kind that ScopeLocation later writes as the
 * element name. Folder, file, project and solution nodes supply the type name, hint text and image
 * index shown for their scope. ElementScopeNode keeps the base defaults of empty text and the Node
 * image.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class DirectoryScopeNode : ScopeNode
    {
        /// <summary>
        /// Adds no fields, so the base copy of Name is the whole state.
        /// </summary>
        protected override void CloneDataFrom(ScopeNode node)
        {
            base.CloneDataFrom(node);
        }

        public override ScopeNode Clone()
        {
            DirectoryScopeNode folder = new DirectoryScopeNode();
            folder.CloneDataFrom(this);
            return folder;
        }

        public override string GetScopeTypeName()
        {
            return "Folder";
        }

        public override string GetScopeHintText()
        {
            return "Disable this issue in this folder.";
        }

        public override ScopeImageIndex GetScopeImageIndex()
        {
            return ScopeImageIndex.Folder;
        }
    }

    /// <summary>
    /// ScopeLocationHelper never creates this kind of node.
    /// </summary>
    public class ElementScopeNode : ScopeNode
    {
        protected override void CloneDataFrom(ScopeNode node)
        {
            base.CloneDataFrom(node);
        }

        public override ScopeNode Clone()
        {
            ElementScopeNode node = new ElementScopeNode();
            node.CloneDataFrom(this);
            return node;
        }
    }

    public class FileScopeNode : ScopeNode
    {
        protected override void CloneDataFrom(ScopeNode node)
        {
            base.CloneDataFrom(node);
        }

        public override ScopeNode Clone()
        {
            FileScopeNode node = new FileScopeNode();
            node.CloneDataFrom(this);
            return node;
        }

        public override string GetScopeTypeName()
        {
            return "File";
        }

        public override string GetScopeHintText()
        {
            return "Disable this issue in this file.";
        }

        public override ScopeImageIndex GetScopeImageIndex()
        {
            return ScopeImageIndex.File;
        }
    }

    public class ProjectScopeNode : ScopeNode
    {
        protected override void CloneDataFrom(ScopeNode node)
        {
            base.CloneDataFrom(node);
        }

        public override ScopeNode Clone()
        {
            ProjectScopeNode proj = new ProjectScopeNode();
            proj.CloneDataFrom(this);
            return proj;
        }

        public override string GetScopeTypeName()
        {
            return "Project";
        }

        /// <summary>
        /// The only hint that includes the node's name; for example, Name Web gives "Disable this
        /// issue in the Web project."
        /// </summary>
        public override string GetScopeHintText()
        {
            return string.Format("Disable this issue in the {0} project.", Name);
        }

        public override ScopeImageIndex GetScopeImageIndex()
        {
            return ScopeImageIndex.Project;
        }
    }

    public class SolutionScopeNode : ScopeNode
    {
        protected override void CloneDataFrom(ScopeNode node)
        {
            base.CloneDataFrom(node);
        }

        public override ScopeNode Clone()
        {
            SolutionScopeNode sln = new SolutionScopeNode();
            sln.CloneDataFrom(this);
            return sln;
        }

        public override string GetScopeTypeName()
        {
            return "Solution";
        }

        public override string GetScopeHintText()
        {
            return "Disable this issue throughout the entire solution.";
        }

        public override ScopeImageIndex GetScopeImageIndex()
        {
            return ScopeImageIndex.Solution;
        }
    }
}
