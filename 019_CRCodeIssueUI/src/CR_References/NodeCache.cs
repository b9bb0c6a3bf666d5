/*
 * Keeps a process-wide, two-level lookup from a parent tree node to the child node already built
 * for a given element, so callers can reuse nodes instead of creating duplicates. The static outer
 * table holds one inner table per parent, and each inner table is keyed by element; entries stay
 * until Clear is called.
 */
namespace CR_References
{
    using System.Collections;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

    public sealed class NodeCache
    {
        /// <summary>
        /// Outer key is the parent node, or a boxed 0 for top-level nodes; each value is that
        /// parent's element-to-node table.
        /// </summary>
        private static Hashtable _Nodes = new Hashtable();

        public static TreeListNode GetNode(TreeListNode parentNode, object element)
        {
            Hashtable elementNodeMap = GetElementHash(parentNode);
            if (elementNodeMap.Contains(element))
                return elementNodeMap[element] as TreeListNode;
            else
                return null;
        }

        /// <summary>
        /// Any existing entry for the element is removed first, so adding twice replaces the node
        /// instead of throwing a duplicate-key error.
        /// </summary>
        public static void AddNode(TreeListNode parentNode, object element, TreeListNode newNode)
        {
            Hashtable elementNodeMap = GetElementHash(parentNode);
            if (elementNodeMap.Contains(element))
                elementNodeMap.Remove(element);
            elementNodeMap.Add(element, newNode);
        }

        private static Hashtable GetElementHash(TreeListNode parentNode)
        {
            Hashtable result;
            // A null parent maps to the boxed integer 0, so all root-level entries share one inner
            // table; a parent's table is created the first time it is asked for.
            object parentKey = (parentNode != null) ? (object) parentNode : (object) 0;
            if (_Nodes.Contains(parentKey))
                result = (Hashtable)_Nodes[parentKey];
            else
            {
                result = new Hashtable();
                _Nodes.Add(parentKey, result);
            }
            return result;
        }

        public static void Clear()
        {
            foreach (object key in _Nodes.Keys)
            {
                Hashtable hash = _Nodes[key] as Hashtable;
                if (hash != null)
                    hash.Clear();
            }
            _Nodes.Clear();
        }
    }
}
