/*
 * Runs a rewrite rule over a syntax tree: Apply walks the tree, CanApply picks nodes, and
 * CollectChanges records edits in a lazily created DocumentChangeManager that is then applied to
 * the root. In the default mode nodes inside a picked node are skipped and all edits are applied
 * once to the original tree. With CheckRecursive, nested nodes are picked too and each node's
 * edits are applied at once, so later nodes see the changed tree.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using DevExpress.CodeAnalysis;
    using Microsoft.CodeAnalysis;

    public abstract class NormalizeRule : INormalizeRule {
        DocumentChangeManager changeManager;
        protected abstract DocumentChangeManager CreateChangeManager();
        protected abstract bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken);
        public abstract bool CanApply(SyntaxNode node, CancellationToken cancelationToken);
        SyntaxNode ApplyRecursive(IEnumerable<SyntaxNode> nodes, SyntaxNode root, CancellationToken cancellationToken) {
            // The root is replaced after each application, so nodes are tracked first and
            // GetCurrentNode finds each one's copy in the latest root.
            root = root.TrackNodes(nodes);
            foreach (var item in nodes) {
                // Clearing the field makes ChangeManager create a fresh manager, so edits from one
                // node are not applied again for the next.
                changeManager = null;
                cancellationToken.ThrowIfCancellationRequested();
                var current = root.GetCurrentNode(item);
                if(CollectChanges(current, root, cancellationToken)) {
                    root = ChangeManager.ApplyChanges(root);
                }
            }
            return root;
        }
        private SyntaxNode ApplyNonRecursive(IEnumerable<SyntaxNode> nodes, SyntaxNode root, CancellationToken cancellationToken) {
            changeManager = null;
            bool isChanged = false;
            foreach (var item in nodes) {
                cancellationToken.ThrowIfCancellationRequested();
                isChanged |= CollectChanges(item, root, cancellationToken);
            }
            if(!isChanged)
                return root;
            return ChangeManager.ApplyChanges(root);
        }
        /// <summary>
        /// Returns every descendant of root, root excluded, whose first DefinitionHandle annotation
        /// has the same Data as node's; empty when node has none.
        /// </summary>
        protected List<SyntaxNode> FindReferencesByDefinition(SyntaxNode root, SyntaxNode node) {
            List<SyntaxNode> result = new List<SyntaxNode>();
            var targetHandle = node.GetAnnotations("DefinitionHandle").FirstOrDefault();
            if(targetHandle == null)
                return result;
            var annotatedNodes = root.DescendantNodes();
            foreach (var item in annotatedNodes) {
                var h = item.GetAnnotations("DefinitionHandle").FirstOrDefault();
                if(h != null && h.Data == targetHandle.Data)
                    result.Add(item);
            }
            return result;
        }
        public SyntaxNode Apply(SyntaxNode root, CancellationToken cancellationToken) {
            List<SyntaxNode> appropriateDescendants = new List<SyntaxNode>();
            var descendantNodes = root.DescendantNodesAndSelf(d => {
                bool result = CanApply(d, cancellationToken);
                if(result)
                    appropriateDescendants.Add(d);
                // The callback also decides descent, skipping a picked node's children in
                // non-recursive mode; ToList forces the full walk, which is what fills
                // appropriateDescendants.
                return CheckRecursive || !result;
                }).ToList();
            if(!CheckRecursive)
                return ApplyNonRecursive(appropriateDescendants, root, cancellationToken);
            return ApplyRecursive(appropriateDescendants, root, cancellationToken);
        }
        public DocumentChangeManager ChangeManager => changeManager ?? (changeManager = CreateChangeManager());
        public virtual bool CheckRecursive => false;
    }
}
