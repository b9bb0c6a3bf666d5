/*
 * Wraps a UserInfoEntryCollection in a list of per-entry view models and pushes edits of that list
 * back to the collection. The constructor fills Items from the collection and then subscribes to
 * changes in Items. Adds, removes and resets of view models are mirrored as adds, removes and
 * clears of the underlying entries. UserInfoEntry is an options container that holds a persisted
 * Key and Value.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf.ViewModels;
using System;
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  public class UserInfoEntryListViewModel : ListViewModel<UserInfoEntryViewModel> {
    private UserInfoEntryCollection collection;

    public UserInfoEntryListViewModel(UserInfoEntryCollection collection) {
      this.collection = collection;
      // Loading before subscribing keeps the initial fill from being mirrored back into the
      // collection it came from.
      LoadItems();
      Items.CollectionChanged += ehItemsCollectionChanged;
    }

    public UserInfoEntryCollection Collection {
      get { return collection; }
    }

    void AddNewItemsToList(IList items) {
      if (items == null) return;
      foreach (var item in items) {
        UserInfoEntryViewModel viewModel = item as UserInfoEntryViewModel;
        // The Contains check stops an entry that is already in the collection from being added a
        // second time.
        if (viewModel != null && !collection.Contains(viewModel.Entry))
          collection.Add(viewModel.Entry);
      }
    }
    void ehItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      try {
        // Exceptions raised while mirroring are logged and not rethrown to the code that changed
        // Items.
        OnItemsCollectionChanged(e);
      } catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    void LoadItems() {
      if (collection == null) return;
      foreach (UserInfoEntry entry in collection)
        Items.Add(new UserInfoEntryViewModel(entry));
    }
    void RemoveItemsFromList(IList items) {
      if (items == null) return;
      foreach (var item in items) {
        UserInfoEntryViewModel viewModel = item as UserInfoEntryViewModel;
        if (viewModel != null && collection.Contains(viewModel.Entry))
          collection.Remove(viewModel.Entry);
      }
    }
    protected virtual void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e) {
      // Move and Replace actions are not mirrored; only Add, Remove and Reset change the
      // underlying collection.
      if (e.Action == NotifyCollectionChangedAction.Add) AddNewItemsToList(e.NewItems);
      else if (e.Action == NotifyCollectionChangedAction.Remove) RemoveItemsFromList(e.OldItems);
      else if (e.Action == NotifyCollectionChangedAction.Reset) collection.Clear();
    }
  }
  /// <summary>
  /// A persisted key/value pair in which both parts default to an empty string.
  /// </summary>
  public class UserInfoEntry : Platform.Options.OptionsContainer {
    [Platform.Options.Option, Platform.Options.OptionDefaultValue("", Platform.Options.OptionFlags.Neutral)]
    public string Key {
      get { return GetProperty(() => Key); }
      set { SetProperty(() => Key, value); }
    }
    [Platform.Options.Option, Platform.Options.OptionDefaultValue("", Platform.Options.OptionFlags.Neutral)]
    public string Value {
      get { return GetProperty(() => Value); }
      set { SetProperty(() => Value, value); }
    }
  }
}
