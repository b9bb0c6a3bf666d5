/*
 * A grouping node whose name comes straight from its caller, has no method info, and is dropped
 * once childless.
 */
namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public class ParentNode : CoverageNode
    {
        public ParentNode(string name, CoverageNodeKind kind) : base(kind)
        {
            this.name = name;
        }

        public override string Name => name;
        public override bool RemoveOnZeroChildren => true;
    }
}
