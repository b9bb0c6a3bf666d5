using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  /// <summary>
  /// The User Info page of the options dialog: the user's entries (key and value) in a grid, with buttons that add
  /// an entry and delete the selected one, through the page's view model.
  /// </summary>
  [RegisterOptionsPage(UserInfoOptions.CategoryName, UserInfoOptions.PageName)]
  public class UserInfoOptionsPage : OptionsPage {
    readonly DockPanel panel = new DockPanel();

    public UserInfoOptionsPage() {
      Description = "Information about you that templates insert (GetUserFirstName, GetUserInitials, GetUserInfo, ...).";
      var buttons = new StackPanel { Orientation = Orientation.Horizontal };
      buttons.Children.Add(CreateButton("Add", nameof(UserInfoOptionsPageViewModel.AddItemCommand)));
      buttons.Children.Add(CreateButton("Delete", nameof(UserInfoOptionsPageViewModel.DeleteItemCommand)));
      DockPanel.SetDock(buttons, Dock.Bottom);
      panel.Children.Add(buttons);
      var grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };
      grid.Columns.Add(new DataGridTextColumn { Header = "Key", Binding = new Binding("Entry.Key") });
      grid.Columns.Add(new DataGridTextColumn { Header = "Value", Binding = new Binding("Entry.Value") });
      grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ViewModel.Items"));
      grid.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("ViewModel.SelectedItem") { Mode = BindingMode.TwoWay });
      panel.Children.Add(grid);
      Content = panel;
    }
    static Button CreateButton(string text, string command) {
      var button = new Button { Content = text };
      button.SetBinding(Button.CommandProperty, new Binding(command));
      return button;
    }
    /// <summary>The page's data context is the options (which Save writes back); its grid and buttons bind to their view model.</summary>
    protected override OptionsContainer LoadOptions() {
      UserInfoOptions options = LoadOptions<UserInfoOptions>();
      panel.DataContext = new UserInfoOptionsPageViewModel(options);
      return options;
    }
  }
}
