/*
 * Groups items into lists by feature name and reports additions and removals through the Changed
 * event. Changes made between BeginUpdate and EndUpdate are queued and delivered as one event once
 * the nesting count returns to zero. Outside a batch, each AddItem or RemoveItem raises its own
 * event. ResetUpdate discards the count and the queued changes without raising anything.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments {
  public class NamedDataDictionary<TDataType> {
    string _Name;
    Dictionary<string, List<TDataType>> _Items;
    int _UpdateCount;
    List<TDataType> _RecentlyAddedItems;
    List<TDataType> _RecentlyRemovedItems;

    public NamedDataDictionary(string name) {
      _Name = name;
      _Items = new Dictionary<string, List<TDataType>>();
      _RecentlyAddedItems = new List<TDataType>();
      _RecentlyRemovedItems = new List<TDataType>();
    }

    public event NamedDataDictionaryChangedEventHandler<TDataType> Changed;
    /// <summary>
    /// Creates an empty list on first use, so even RemoveItem leaves an entry for a new feature
    /// name.
    /// </summary>
    List<TDataType> GetFeatureItems(string featureName) {
      List<TDataType> list;
      _Items.TryGetValue(featureName, out list);
      if (list == null) {
        list = new List<TDataType>();
        _Items.Add(featureName, list);
      }
      return list;
    }
    /// <summary>
    /// Clears both queues on every non-batched call, but raises Changed only when at least one item
    /// was queued.
    /// </summary>
    protected virtual void OnChanged() {
      if (Updating)
        return;
      int count = _RecentlyAddedItems.Count + _RecentlyRemovedItems.Count;
      NamedDataDictionaryChangedEventArgs<TDataType> args = new NamedDataDictionaryChangedEventArgs<TDataType>();
      foreach (var adornment in _RecentlyAddedItems)
        args.AddAdornment(adornment);
      _RecentlyAddedItems.Clear();
      foreach (var adornment in _RecentlyRemovedItems)
        args.RemoveAdornment(adornment);
      _RecentlyRemovedItems.Clear();
      if (count > 0)
        OnChanged(args);
    }
    protected virtual void OnChanged(NamedDataDictionaryChangedEventArgs<TDataType> args) {
      if (Changed != null)
        Changed(this, args);
    }
    protected void AddItem(string feature, TDataType item) {
      if (item == null)
        return;
      List<TDataType> list = GetFeatureItems(feature);
      list.Add(item);
      _RecentlyAddedItems.Add(item);
      OnChanged();
    }
    protected void RemoveItem(string feature, TDataType item) {
      if (item == null)
        return;
      List<TDataType> list = GetFeatureItems(feature);
      // Queues only items that were actually removed; with duplicates, one occurrence goes per
      // call.
      if (list.Remove(item))
        _RecentlyRemovedItems.Add(item);
      OnChanged();
    }
    public void BeginUpdate() {
      _UpdateCount++;
    }
    /// <summary>
    /// An extra EndUpdate clamps the count at zero.
    /// </summary>
    public void EndUpdate() {
      _UpdateCount--;
      if (_UpdateCount < 0)
        _UpdateCount = 0;
      OnChanged();
    }
    public void ResetUpdate() {
      _UpdateCount = 0;
      _RecentlyAddedItems.Clear();
      _RecentlyRemovedItems.Clear();
    }
    /// <summary>
    /// Queues every current item as removed before emptying the table.
    /// </summary>
    public virtual void Clear() {
      _RecentlyRemovedItems.AddRange(GetAllItems());
      _Items.Clear();
      OnChanged();
    }
    /// <summary>
    /// Returns null for an unknown feature and the live list otherwise.
    /// </summary>
    public IEnumerable<TDataType> GetItems(string feature) {
      if (!_Items.ContainsKey(feature))
        return null;
      return _Items[feature];
    }
    public IEnumerable<TDataType> GetAllItems() {
      List<TDataType> items = new List<TDataType>();
      foreach (List<TDataType> list in _Items.Values) {
        if (list != null) {
          foreach (var item in list)
            items.Add(item);
        }
      }
      return items;
    }
    bool Updating { get { return _UpdateCount != 0; } }
    public string Name { get { return _Name; } }
  }
}
