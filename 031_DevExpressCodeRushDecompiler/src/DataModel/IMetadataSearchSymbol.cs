/*
 * Joins the tree row, icon, filtering, navigation and analysis contracts into a single search
 * result type, and adds a location and a symbol kind.
 */
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    public interface IMetadataSearchSymbol : ITreeListRow, IHasIcon, IFilteredSymbol, ISupportMetadataNavigation, Analyze.ISupportAnalyze {
        string Location { get; }
        SymbolType SymbolType { get; }
    }
}
