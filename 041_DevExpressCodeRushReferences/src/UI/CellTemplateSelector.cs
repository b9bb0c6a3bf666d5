/*
 * Chooses a grid cell template by row kind. Rows whose view model is a location parent get
 * ReferenceParentTemplate, and other node rows get ReferenceTemplate. Items that are not edit-grid
 * cell data, or that have no node view model, get null.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Foundation.References.ViewModels;

namespace DevExpress.CodeRush.References.UI
{
    class CellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ReferenceTemplate { get; set; }
        public DataTemplate ReferenceParentTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is EditGridCellData))
                return null;
            var cellData = item as EditGridCellData;
            var node = cellData.RowData?.Row as INodeViewModel;
            if (node == null)
                return null;
            if (node is ILocationParentViewModel)
                return ReferenceParentTemplate;
            return ReferenceTemplate;
        }
    }
}
