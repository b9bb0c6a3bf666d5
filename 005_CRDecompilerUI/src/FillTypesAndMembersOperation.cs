/*
 * Tree-list operation that, for each node tagged with an AssemblyTreeNode, turns every type,
 * method, field, property and event the assembly enumerates into a SymbolInfo and appends it to a
 * shared Symbols list. Symbols go in by kind in that order, so an assembly's types come before its
 * methods. For each symbol it also passes the short and full name to the two upper-case-letter
 * caches, and the position lists those calls return are thrown away.
 */
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;

namespace CR_DecompilerUI
{
    using DevExpress.ZenmeRix.MetaData;
    using System.Collections.Generic;

    public class FillTypesAndMembersOperation : TreeListOperation
    {
        private UpperCaseLettersCache _FullNameCache;
        private UpperCaseLettersCache _NameCache;
        private Symbols _Symbols;

        /// <summary>
        /// The Symbols list is kept by reference and grows with each Execute call.
        /// </summary>
        public FillTypesAndMembersOperation(Symbols symbols, UpperCaseLettersCache nameCache, UpperCaseLettersCache fullNameCache)
        {
            this._Symbols = symbols;
            this._NameCache = nameCache;
            this._FullNameCache = fullNameCache;
        }

        private void CreateSymbolInfo(AssemblyItem assemblyItem, IMetaDataDescriptor descriptor)
        {
            if ((descriptor != null) && (assemblyItem != null))
            {
                // AssemblyItem and Descriptor must be set before Name and FullName are read, since
                // both derive from them.
                SymbolInfo item = new SymbolInfo();
                item.AssemblyItem = assemblyItem;
                item.Descriptor = descriptor;
                List<int> positionList = null;
                this._NameCache.GetUpperCaseLetters(item.Name, out positionList);
                this._FullNameCache.GetUpperCaseLetters(item.FullName, out positionList);
                this._Symbols.Add(item);
            }
        }

        public override void Execute(TreeListNode node)
        {
            // Nodes whose Tag isn't an AssemblyTreeNode are skipped.
            AssemblyTreeNode node2 = node.Tag as AssemblyTreeNode;
            if (node2 != null)
            {
                AssemblyItem assemblyItem = node2.AssemblyItem;
                foreach (IMetaDataDescriptor descriptor in assemblyItem.EnumerateTypes())
                {
                    this.CreateSymbolInfo(assemblyItem, descriptor);
                }
                foreach (IMetaDataDescriptor descriptor2 in assemblyItem.EnumerateMethods())
                {
                    this.CreateSymbolInfo(assemblyItem, descriptor2);
                }
                foreach (IMetaDataDescriptor descriptor3 in assemblyItem.EnumerateFields())
                {
                    this.CreateSymbolInfo(assemblyItem, descriptor3);
                }
                foreach (IMetaDataDescriptor descriptor4 in assemblyItem.EnumerateProperties())
                {
                    this.CreateSymbolInfo(assemblyItem, descriptor4);
                }
                foreach (IMetaDataDescriptor descriptor5 in assemblyItem.EnumerateEvents())
                {
                    this.CreateSymbolInfo(assemblyItem, descriptor5);
                }
            }
        }
    }
}
