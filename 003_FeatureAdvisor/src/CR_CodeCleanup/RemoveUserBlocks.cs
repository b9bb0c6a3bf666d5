/*
 * Unwraps user blocks: each user block is removed from its parent, and clones of its children are
 * put back at the block's position. Supports refuses a block when the elements enumerated from it
 * include a variable, local, local constant or const declaration. With postorder enumeration, a
 * user block's children are visited before the block itself.
 */
using System;
using System.Collections.Generic;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class RemoveUserBlocks : CodeCleanupRuleBase
    {
        void ExecuteInternal(StructuralParser.LanguageElement element)
        {
            if (element.ElementType != StructuralParser.LanguageElementType.UserBlock) return;
            StructuralParser.LanguageElement parentElement = element.Parent;
            if (parentElement == null) return;

            // The index is read before anything changes, because it marks where the children are
            // put back.
            int indexOfNode = parentElement.Nodes.IndexOf(element);
            // The children are copied into a list before RemoveAllNodes empties the block.
            List<StructuralParser.LanguageElement> nodesOfCurrentElement = new List<StructuralParser.LanguageElement>(element.NodeCount);
            foreach (StructuralParser.LanguageElement node in element.Nodes)
                nodesOfCurrentElement.Add(node);
            element.RemoveAllNodes();
            element.IsRemoved = true;

            // A block that is not found among its parent's nodes is still removed, but its
            // children are not put back.
            if (indexOfNode < 0) return;
            StructuralParser.LanguageElementCollection nodesCollection = new StructuralParser.LanguageElementCollection();
            foreach (StructuralParser.LanguageElement node in nodesOfCurrentElement)
            {
                StructuralParser.LanguageElement clonedNode = node.Clone() as StructuralParser.LanguageElement;
                // Each clone is cleared of the removed flag, except an empty user block, which
                // keeps whatever removed flag it was cloned with.
                if (clonedNode.ElementType != StructuralParser.LanguageElementType.UserBlock || clonedNode.NodeCount != 0)
                    clonedNode.IsRemoved = false;
                nodesCollection.Add(clonedNode);
            }
            // Inserting at the original index keeps the children in their original order and at
            // the block's former position.
            parentElement.InsertNodes(indexOfNode, nodesCollection);
        }

        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get
            {
                return StructuralParser.SourceTreeEnumerationMode.Postorder;
            }
        }

        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            ExecuteInternal(element);
            return element;
        }

        public override bool Supports(StructuralParser.LanguageElement element)
        {
            if (element == null || element.ElementType != StructuralParser.LanguageElementType.UserBlock)
                return false;
            foreach (StructuralParser.LanguageElement statementElement in new StructuralParser.ElementEnumerable(element, true))
            {
                if (statementElement.ElementType == StructuralParser.LanguageElementType.Variable || statementElement.ElementType == StructuralParser.LanguageElementType.Local
                    || statementElement.ElementType == StructuralParser.LanguageElementType.LocalConstant || statementElement.ElementType == StructuralParser.LanguageElementType.Const)
                    return false;
            }
            return true;
        }

        public override string Name
        {
            get { return "Remove user blocks"; }
        }
    }
}
