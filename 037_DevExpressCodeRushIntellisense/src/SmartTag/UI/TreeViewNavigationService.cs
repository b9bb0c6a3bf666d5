/*
 * Keyboard navigation for a TreeListControl of smart tag menu items, plus a row behavior. The
 * service lazily creates a TreeListViewCellNavigation for the control's view and forwards up,
 * down, home, end and page keys to it. It returns false while no view exists. Left and right first
 * handle submenus of the selected SmartTagMenuItemViewModel and fall through to grid navigation
 * only otherwise. TreeRowBehavior hides a row's expand button when its menu item gains nested
 * actions.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
  public class TreeViewNavigationService : ServiceBase, ITreeViewNavigationService {
    
    /// <summary>
    /// Created on the first successful GetNavigation and reused afterwards, even if the view
    /// changes.
    /// </summary>
    TreeListViewCellNavigation navigation;

    /// <summary>
    /// Returns null while the control or its view is missing, and tries again on each call until a
    /// view exists.
    /// </summary>
    TreeListViewCellNavigation GetNavigation() {
      if(navigation != null) return navigation;
      if(View == null) return navigation;
      navigation = new TreeListViewCellNavigation(View);
      return navigation;
    }
    /// <summary>
    /// Reading this creates the navigation, which is why the methods below use the field directly
    /// after checking it.
    /// </summary>
    bool IsInitialized { get { return GetNavigation() != null; } }
    TreeListControl TreeListControl {  get { return AssociatedObject as TreeListControl; } }
    TreeListView View { get { return TreeListControl?.View; } }

    public bool End() {
      if(!IsInitialized) return false;
      navigation.OnEnd(null);
      return true;
    }
    public bool HandleDown() {
      if(!IsInitialized) return false;
      navigation.OnDown();
      return true;
    }
    public bool HandleUp() {
      if(!IsInitialized) return false;
      navigation.OnUp(false);
      return true;
    }
    public bool Home() {
      if(!IsInitialized) return false;
      navigation.OnHome(null);
      return true;
    }
    public bool HandlePageUp() {
      if(!IsInitialized) return false;
      navigation.OnPageUp();
      return true;
    }
    public bool HandlePageDown() {
      if(!IsInitialized) return false;
      navigation.OnPageDown();
      return true;
    }
    /// <summary>
    /// An open submenu closes first. Otherwise an item nested under another menu item selects its
    /// parent. Only a top-level item or a non-menu selection reaches grid navigation.
    /// </summary>
    public bool HandleLeft() {
      var selectedObject = TreeListControl?.SelectedItem as SmartTagMenuItemViewModel;

      if(selectedObject != null && selectedObject.HasNestedActions && selectedObject.IsSubmenuOpen) {
        selectedObject.IsSubmenuOpen = false;
        return true;
      }
      if(selectedObject?.Parent is SmartTagMenuItemViewModel) {
        TreeListControl.SelectedItem = selectedObject.Parent;
        return true;
      }
      if(!IsInitialized) return false;
      navigation.OnLeft(false);
      return true;
    }
    /// <summary>
    /// Right on a closed submenu opens it, and a second Right selects the first item in its View.
    /// An open submenu with no items, or an item without nested actions, falls through to the grid.
    /// </summary>
    public bool HandleRight() {
      var selectedObject = TreeListControl?.SelectedItem as SmartTagMenuItemViewModel;

      if(selectedObject != null && selectedObject.HasNestedActions && selectedObject.IsSubmenuOpen == false) {
        selectedObject.IsSubmenuOpen = true;
        return true;
      }

      if(selectedObject != null && selectedObject.HasNestedActions && selectedObject.IsSubmenuOpen ) {
        var item = selectedObject.View.Cast<SmartTagMenuItemViewModel>().FirstOrDefault();
        if(item != null) {
          TreeListControl.SelectedItem = item;
          return true;
        }
      }
      
      if(!IsInitialized) return false;
      navigation.OnRight(false);
      return true;
    }
  }

  /// <summary>
  /// Follows the row's menu item found in DataContext when attached; a later DataContext change is
  /// not tracked.
  /// </summary>
  public class TreeRowBehavior : DevExpress.Mvvm.UI.Interactivity.Behavior<System.Windows.Controls.ContentControl> {

    private TreeListRowData rowData;
    private SmartTagMenuItemViewModel model;
    
    protected override void OnAttached() {
      base.OnAttached();
      // When DataContext is not a TreeListRowData holding a SmartTagMenuItemViewModel, model stays
      // null and no handler is attached.
      rowData = AssociatedObject?.DataContext as TreeListRowData;
      model = rowData?.Row as SmartTagMenuItemViewModel;
      Init();
    }

    protected override void OnDetaching() {
      base.OnDetaching();
      Clear();
    }

    void Init() {
      if(this.model == null) return;
      model.HasNestedActionsChanged += ehHasNestedActionsChanged;
    }
    /// <summary>
    /// Unsubscribes and drops both references, so a late event finds model null and returns.
    /// </summary>
    void Clear() {
      if(this.model == null) return;
      model.HasNestedActionsChanged -= ehHasNestedActionsChanged;
      model = null;
      rowData = null;
    }
    void ehHasNestedActionsChanged(object sender, EventArgs e) {
      try {
        // Acts only when nested actions are present; if they go back to none, the button stays as
        // it was set.
        if(model == null || rowData == null || rowData.RowHandle == null || model.HasNestedActions == false) return;
        TreeListNode node = (rowData.View as TreeListView)?.GetNodeByRowHandle(rowData.RowHandle.Value);
        if(node == null) return;
        // Turns off the tree's own expand button for this node.
        node.IsExpandButtonVisible = DevExpress.Utils.DefaultBoolean.False;
      }
      catch(Exception ex){
        Log.SendException(ex);
      }
    }

  }
}
