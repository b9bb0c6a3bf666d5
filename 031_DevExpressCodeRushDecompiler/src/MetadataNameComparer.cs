using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Decompiler {
    /// <summary>
    /// Orders metadata tree rows by their display name for SortedCollection.
    /// </summary>
    public class MetadataNameComparer : IComparer<IMetadataTreeListRow> {
        public int Compare(IMetadataTreeListRow x, IMetadataTreeListRow y) {
            // Rows sort by DisplayName in ascending order, using culture-sensitive comparison.
            return string.Compare(x.DisplayName, y.DisplayName);
        }
    }
}
