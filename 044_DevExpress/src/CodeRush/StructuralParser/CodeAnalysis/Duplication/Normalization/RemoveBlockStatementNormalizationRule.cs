/*
 * Flattens block statements. Each collected block's children are inserted into the block's parent
 * at the block's own position, in their original order, and then the block is removed. A block is
 * left in place when it has no parent, is not found among the parent's code children, has no
 * children, or has a parent that is not an IElementModifier.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class RemoveBlockStatementNormalizationRule : NormalizationRule {
		public override IElement Execute(IElement element) {
			IElementCollection blockStatements = ElementCollector.Collect(element, new ElementTypeFilter(typeof(IBlockStatement)));
			if (blockStatements == null || blockStatements.Count <= 0)
				return element;
			foreach (IBlockStatement blockStatement in blockStatements) {
				IElement parent = blockStatement.Parent;
				if (parent == null)
					continue;
				IElementCollection parentChildren = parent.CodeChildren;
				if (parentChildren == null || parentChildren.Count <= 0)
					continue;
				int currIndex = parentChildren.IndexOf(blockStatement);
				if (currIndex < 0)
					continue;
				IElementCollection blockChildren = blockStatement.Children;
				if (blockChildren == null)
					continue;
				int blockChildrenCount = blockChildren.Count;
				if (blockChildrenCount <= 0)
					continue;
				IElementModifier parentMod = parent as IElementModifier;
				if (parentMod == null)
					continue;
				// Inserting from last to first at one index keeps the order. With children a, b, c
				// and the block at index 2: c goes to 2, then b pushes c to 3, then a pushes both.
				// The result is a, b, c at indexes 2 to 4, with the block shifted to 5.
				for (int i = blockChildrenCount - 1; i >= 0; i--) {
					parentMod.InsertChild(currIndex, blockChildren[i]);
				}
				// The block is removed only after all its children have been moved out.
				NormalizationUtils.RemoveChildElement(blockStatement);
			}
			return element;
		}
		public override SourceTreeEnumerationMode EnumerationMode {
			get {
				return SourceTreeEnumerationMode.SinglePass;
			}
		}
	}
}
