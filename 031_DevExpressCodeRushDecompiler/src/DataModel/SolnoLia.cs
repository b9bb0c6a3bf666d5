/*
 * Delegate shapes that collect the child rows of a tree item; the first shape also takes a scope
 * assembly as its first argument.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    public delegate IEnumerable<IMetadataTreeListRow> ChildrenCollectorByScopeDelegate(IAssemblyItem scope, 
        IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem);
    public delegate IEnumerable<IMetadataTreeListRow> ChildrenCollectorDelegate(IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem);
}
