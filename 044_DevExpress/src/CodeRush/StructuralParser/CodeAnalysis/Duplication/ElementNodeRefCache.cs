/*
 * Keeps a two-way map between elements and block/child references. CacheBlock gives a block child
 * index 0 and numbers its descendants from 1 in depth-first pre-order, skipping any seen twice.
 * GetNodeRef and GetNode then look up either direction and return null on a miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class ElementNodeRefCache {
        private Dictionary<IElement, ElementNodeRef> _ElementToRefHash;
        private Dictionary<string, IElement> _RefToElementHash;

        public ElementNodeRefCache() {
            _ElementToRefHash = new Dictionary<IElement, ElementNodeRef>();
            _RefToElementHash = new Dictionary<string, IElement>();
        }

        /// <summary>
        /// Dictionary.Add throws if the element or the "[block:child]" key is already present. That
        /// happens when the same block is cached twice or two blocks share a block index.
        /// </summary>
        private void CacheElement(IElement child, int blockIndex, int childIndex) {
            if (child == null)
                return;
            ElementNodeRef childRef = new ElementNodeRef();
            childRef.BlockIndex = blockIndex;
            childRef.ChildIndex = childIndex;
            _ElementToRefHash.Add(child, childRef);
            _RefToElementHash.Add(childRef.ToString(), child);
        }

        /// <summary>
        /// Pre-order: each child comes before its own descendants. An element can appear more than
        /// once if AllChildren reaches it by more than one path.
        /// </summary>
        private IEnumerable<IElement> GetFlatChildren(IElement element) {
            if (element == null)
                yield break;
            IEnumerable<IElement> children = element.AllChildren;
            if (children == null)
                yield break;
            foreach (IElement current in children) {
                yield return current;
                IEnumerable<IElement> grandChildren = GetFlatChildren(current);
                if (grandChildren != null)
                    foreach (IElement child in grandChildren)
                        yield return child;
            }
        }

        public void CacheBlock(IElement block, int blockIndex) {
            if (block == null)
                return;

            CacheElement(block, blockIndex, 0);

            IEnumerable<IElement> children = GetFlatChildren(block);
            DictionaryBasedHashSet<IElement> hashSet = new DictionaryBasedHashSet<IElement>();

            // A block with children A and B, where A has a child A1, numbers A=1, A1=2 and B=3.
            int childIndex = 1;
            foreach (IElement child in children) {
                // Repeated elements are skipped without using up an index, so the numbers stay
                // contiguous.
                if (hashSet.Contains(child))
                    continue;
                hashSet.Add(child);
                CacheElement(child, blockIndex, childIndex);
                childIndex++;
            }
        }

        public ElementNodeRef GetNodeRef(IElement node) {
            if (node == null)
                return null;
            ElementNodeRef result;
            if (_ElementToRefHash.TryGetValue(node, out result))
                return result;
            return null;
        }

        public IElement GetNode(ElementNodeRef nodeRef) {
            if (nodeRef == null)
                return null;
            IElement result;
            // The lookup is by string, so a new ElementNodeRef with the same indexes finds the
            // cached element.
            if (_RefToElementHash.TryGetValue(nodeRef.ToString(), out result))
                return result;
            return null;
        }
    }
}
