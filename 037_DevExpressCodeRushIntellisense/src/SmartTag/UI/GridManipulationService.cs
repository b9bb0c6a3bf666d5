/*
 * Service bound to a Grid that lets a view model clear the grid's column definitions; Grid is null
 * when the associated object is not a Grid.
 */
using System.Windows.Controls;
using DevExpress.Mvvm.UI;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public class GridManipulationService : ServiceBase, IGridManipulationService {
        protected override void OnAttached() {
            base.OnAttached();
        }

        public void ClearGridColumnDefinitions() {
            Grid.ColumnDefinitions.Clear();
        }

        protected override System.Type AssociatedType {
            get { return typeof(Grid); }
        }
        public virtual Grid Grid {
            get { return AssociatedObject as Grid; }
        }
    }
}
