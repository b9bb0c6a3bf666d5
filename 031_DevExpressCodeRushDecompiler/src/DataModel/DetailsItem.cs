/*
 * Shows a grouping node with a fixed name and icon whose children are produced by a collector that
 * the caller supplies. The base class receives the static SortedChildrenCollector. That method
 * casts the row back to DetailsItem, runs the stored collector and sorts the results. ChildData
 * optionally carries data for that collector to read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.DataModel
{
    public class DetailsItem : ItemWithChildrenBase
    {
        private string name;
        private IconKind iconKind;
        /// <summary>
        /// The caller's collector, kept here so the static sorting wrapper can reach it through the
        /// item.
        /// </summary>
        private ChildrenCollectorDelegate collectorForDecorate;

        public DetailsItem(IAssemblyItem item, string name, ChildrenCollectorDelegate collector, IconKind iconKind)
            : base(item, SortedChildrenCollector)
        {
            this.name = name;
            this.iconKind = iconKind;

            collectorForDecorate = collector;
        }

        public DetailsItem(IAssemblyItem item, string name, IEnumerable childData, ChildrenCollectorDelegate collector, IconKind iconKind)
            : this(item, name, collector, iconKind)
        {
            // Stays null when the first constructor is used.
            ChildData = childData;
        }

        public override string Name => name;
        public IEnumerable ChildData { get; private set; }
        public override IconKind IconKind => iconKind;

        static IEnumerable<IMetadataTreeListRow> SortedChildrenCollector(IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
        {
            // The cast assumes the row passed in is a DetailsItem; any other row throws
            // InvalidCastException.
            DetailsItem item = (DetailsItem)currentItem;
            // The stored collector gets this item, so it can read ChildData, and its results are
            // sorted before they are returned.
            return item.collectorForDecorate(item, assemblyItem).Sort();
        }
    }
}
