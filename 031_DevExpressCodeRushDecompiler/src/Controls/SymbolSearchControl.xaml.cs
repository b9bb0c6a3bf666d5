/*
 * Code-behind for a symbol search panel that holds a search box named "edPattern" and a result
 * list tList. The two key handlers hand keyboard focus back and forth between them: Down in the
 * search box moves to the list and selects its first row, and Up on the first row of the list
 * returns to the search box. Search text reaches the search model in the DataContext through its
 * Pattern property. Each handler first looks up the search box and stops if it is not found.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.CodeRush.Decompiler.ViewModel;
using DevExpress.CodeRush.Wpf.Controls;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Grid;
using System.Linq;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.Decompiler.Controls {
    /// <summary>
    /// Interaction logic for SymbolSearchControl.xaml
    /// </summary>
    public partial class SymbolSearchControl {
        public SymbolSearchControl()
        {
            // This flag is static on the grid base class, so it affects every grid control, not
            // just this one; it is set before InitializeComponent so it is already on when the
            // XAML builds tList.
            DevExpress.Xpf.Grid.DataControlBase.AllowInfiniteGridSize = true;
            this.InitializeComponent();
            this.Loaded += ehLoaded;

        }


        void ehLoaded(object sender, RoutedEventArgs e)
        {

            // The handler removes itself, so its body runs for the first Loaded event only.
            this.Loaded -= ehLoaded;
            
        }
        FrameworkElement GetSearchTextBox() {
            // The search box is found by name in the element tree, so this returns null until the
            // template that contains "edPattern" has been applied.
            var headerModelKeeper = LayoutHelper.FindElementByName(this, "edPattern");
            if (headerModelKeeper == null)
                return null;
            return headerModelKeeper;
        }
        private void symbolList_KeyDown(object sender, KeyEventArgs e) {

            // With no search box there is nowhere to send focus, so the key is left for the grid
            // to handle as usual.
            if (GetSearchTextBox() == null)
                return;
            if(e.Key == Key.Up && e.KeyboardDevice.Modifiers == ModifierKeys.None){
                var node = tList.View.Nodes.FirstOrDefault();
                // Up leaves the list only when the list is empty or the first row is selected; on
                // any other row the grid moves the selection itself. Marking the key as handled
                // stops the grid from also acting on it.
                if(node == null || tList.SelectedItem == node.Content)
                {
                    FocusSearchTextBox();
                    e.Handled = true;
                }
            }
        }

        private void edPattern_KeyDown(object sender, KeyEventArgs e) {
            // Only the key is checked here, so Shift+Down and other modified Down presses also
            // jump to the list, unlike the Up handler, which requires no modifiers.
            if (e.Key == Key.Down) {
                var searchTextBox = GetSearchTextBox();
                if (searchTextBox == null)
                    return;
                // Focus moves to the list even when it has no rows; the first row is selected only
                // when one exists.
                tList.Focus();
                var node = tList.View.Nodes.FirstOrDefault();
                if(node != null)
                    tList.SelectItem(node);
                e.Handled = true;
            }
        }

        private void SearchTextBox_PerformSearch(object sender, PerformSearchEventArgs e) {
            // If the DataContext is null or not a search model, the search text is dropped.
            var model = DataContext as ISymbolSearchModel;
            if (model == null)
                return;
            model.Pattern = e.SearchText;
        }

        public void FocusSearchTextBox() {
            // If the element named "edPattern" is not a SearchTextBox, the cast yields null and no
            // focus change happens.
            var searchTextBox = GetSearchTextBox() as SearchTextBox;
            if (searchTextBox != null)
                searchTextBox.FocusSearchControl();
        }
    }

}
