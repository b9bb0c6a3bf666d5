/*
 * Backs the user info options page. It builds the entry list view model lazily on the first read
 * of ViewModel and exposes commands that add and delete entries. The list view model wraps
 * options.Entries directly, so commands that change its Items reach the stored options through the
 * list's change mirroring. When no entries were stored, one "First Name" entry with an empty value
 * is created and assigned to the options first.
 */
using DevExpress.Mvvm;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  public class UserInfoOptionsPageViewModel : ViewModelBase {
    UserInfoOptions options;
    public UserInfoOptionsPageViewModel(UserInfoOptions options) {
      this.options = options;
      InitCommands();
    }
    void InitCommands() {
      AddItemCommand = new DelegateCommand(AddItemCommandHandler);
      DeleteItemCommand = new DelegateCommand(DeleteItemCommandHandler);
    }
    void AddItemCommandHandler() {
      var viewModel = ViewModel;
      if(viewModel == null)
        return;
      // New rows start with placeholder key and value text for the user to edit.
      UserInfoEntryViewModel itemViewModel = new UserInfoEntryViewModel(new UserInfoEntry()
      {
        Key = "Key",
        Value = "Value",
      });
      viewModel.Items.Add(itemViewModel);
    }
    void DeleteItemCommandHandler() {
      var viewModel = ViewModel;
      if(viewModel == null)
        return;
      int index = viewModel.Items.IndexOf(viewModel.SelectedItem);
      // IndexOf returns -1 when nothing is selected, and then the command does nothing.
      if(index < 0)
        return;
      viewModel.Items.RemoveAt(index);
    }
    UserInfoEntryListViewModel GetViewModel() {
      // Reads the stored property directly, because going through the ViewModel getter would
      // recurse into GetOrLoadViewModel.
      return GetProperty(() => ViewModel);
    }
    void SetViewModel(UserInfoEntryListViewModel viewModel) {
      SetProperty(() => ViewModel, viewModel);
    }
    UserInfoEntryCollection CreateDefaultEntries() {
      UserInfoEntryCollection entries = new UserInfoEntryCollection();
      entries.Add(new UserInfoEntry { Key = "First Name", Value = "" });
      return entries;
    }
    UserInfoEntryListViewModel GetOrLoadViewModel() {
      if(ViewModelIsLoaded)
        return GetViewModel();
      if(options == null)
        return null;
      if(options.Entries == null) {
        UserInfoEntryCollection entries = CreateDefaultEntries();
        options.Entries = entries;
      }
      UserInfoEntryListViewModel viewModel = new UserInfoEntryListViewModel(options.Entries);
      // The list opens with its first entry selected.
      viewModel.SelectFirst();
      SetViewModel(viewModel);
      return viewModel;

    }
    public UserInfoOptions Options {
      get { return options; }
    }
    public bool ViewModelIsLoaded {
      get { return GetViewModel() != null; }
    }
    public UserInfoEntryListViewModel ViewModel {
      // The first read creates and stores the list view model; the getter returns null only when
      // no options were supplied.
      get { return GetOrLoadViewModel(); }
      set { SetProperty(() => ViewModel, value); }
    }
    public ICommand AddItemCommand { get; private set; }
    public ICommand DeleteItemCommand { get; private set; }
  }
}
