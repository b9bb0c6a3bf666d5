/*
 * Caches tree nodes in two independent tables. One maps a parent to an element-to-node table, and
 * the other maps a container to a list of its leaf nodes. A null parent or container is stored
 * under the boxed key 0. Inner tables and lists are created on first access, even by plain
 * lookups.
 */
using System.Collections;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.UserControls {
  public class NodeCache {
    Hashtable _Nodes = DictionaryFactory.CreateAdaptiveHash();
    Hashtable _LeafNodes = DictionaryFactory.CreateAdaptiveHash();

    /// <summary>
    /// Creates and registers an empty inner table when the parent is new, so GetNode and RemoveNode
    /// also add entries to _Nodes.
    /// </summary>
    private Hashtable GetElementHash(object parentNode) {
      Hashtable nodeHash;
      object key; 
      if (parentNode != null)
        key = parentNode;
      else
        key = 0;

      if (_Nodes.Contains(key))
        nodeHash = (Hashtable)_Nodes[key];
      else {
        nodeHash = DictionaryFactory.CreateAdaptiveHash();
        _Nodes.Add(key, nodeHash);
      }

      return nodeHash;
    }

    public object GetNode(object parentNode, object element) {
      Hashtable nodeHash = GetElementHash(parentNode);
      if (nodeHash.Contains(element))
        return nodeHash[element];
      else
        return null;
    }
    /// <summary>
    /// Removing first lets a repeated element replace its node instead of making Hashtable.Add
    /// throw on a duplicate key.
    /// </summary>
    public void AddNode(object parentNode, object element, object newNode) {
      Hashtable nodeHash = GetElementHash(parentNode);
      if (nodeHash.Contains(element))
        nodeHash.Remove(element);
      nodeHash.Add(element, newNode);
    }
    public void RemoveNode(object parentNode, object element) {
      Hashtable nodeHash = GetElementHash(parentNode);
      if (nodeHash.Contains(element))
        nodeHash.Remove(element);
    }
    public void AddLeafNode(object container, object newNode) {
      ArrayList container_leaf_nodes = GetLeafNodes(container);
      if (container_leaf_nodes != null)
        container_leaf_nodes.Add(newNode);
    }
    /// <summary>
    /// Always returns a list, creating and storing an empty one for a new container.
    /// </summary>
    public ArrayList GetLeafNodes(object container) {
      ArrayList container_leaf_nodes;
      object key; 
      if (container != null)
        key = container;
      else
        key = 0;

      if (_LeafNodes.Contains(key))
        container_leaf_nodes = (ArrayList)_LeafNodes[key];
      else {
        container_leaf_nodes = new ArrayList();
        _LeafNodes.Add(key, container_leaf_nodes);
      }

      return container_leaf_nodes;
    }
    public void ClearLeafNodes(object container) {
      // A null container is ignored here, so the list stored under key 0 is removed only by Clear.
      if (container != null && _LeafNodes.Contains(container)) {
        _LeafNodes.Remove(container);
      }
    }
    public void Clear() {
      // Empties each inner table, then drops the outer entries and all leaf lists.
      foreach (object key in _Nodes.Keys) {
        Hashtable cache = _Nodes[key] as Hashtable;
        if (cache != null)
          cache.Clear();
      }
      _Nodes.Clear();
      _LeafNodes.Clear();
    }
  }
}
