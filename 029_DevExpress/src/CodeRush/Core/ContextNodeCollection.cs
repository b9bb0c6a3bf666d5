using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The children of a ContextNode, in the order they were added.
    /// </summary>
    public class ContextNodeCollection : List<ContextNode>
    {
        /// <summary>
        /// The child with the name (compared without case), or null.
        /// </summary>
        public ContextNode Find(string name)
        {
            foreach (ContextNode node in this)
                if (string.Equals(node.Name, name, StringComparison.OrdinalIgnoreCase))
                    return node;
            return null;
        }
    }
}
