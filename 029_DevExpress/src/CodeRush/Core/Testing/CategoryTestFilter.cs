/*
 * A serializable test filter that selects tests by category, holding its own copy of the category
 * names. A null list means no categories, so every membership check returns false; the obsolete
 * Category property reads the first entry and appends new values without duplicates.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Testing {
  [Serializable]
  public class CategoryTestFilter : ITestFilter {    
    private List<string> _Categories;

    public CategoryTestFilter(IEnumerable<string> categories) {      
      Categories = categories;      
    }

    public bool Contains(string category) {
      if (_Categories == null)
        return false;

      return _Categories.Contains(category);
    }

    public bool ContainsAny(IEnumerable<string> categories) {
      if (_Categories == null || categories == null)
        return false;
      foreach (string item in categories) {
        if (_Categories.Contains(item))
          return true;
      }
      return false;
    }

    public TestFilterType FilterType {
      get { return TestFilterType.Category; }
    }

    [Obsolete("Use Cetegories property.")]
    public string Category {
      get {
        if (_Categories == null || _Categories.Count == 0)
          return null;
        return _Categories[0];
      }
      set {
        // A null value clears all categories, not just the first.
        if (value == null) {
          _Categories = null;
          return;
        }
        if (_Categories == null)
          _Categories = new List<string>();
        else if (_Categories.Contains(value))
          return;
        _Categories.Add(value);
      }
    }

  public IEnumerable<string> Categories {
    get { return _Categories; }
    set {
      if (value == null) {
        _Categories = null;
        return;
      }
      // Copies the sequence so later changes to the caller's collection do not reach the filter;
      // duplicates in the input are kept.
      _Categories = new List<string>(value);
    }
  }
}
}
