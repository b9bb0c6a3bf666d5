using System;
using DevExpress.CodeRush.Extensions;




namespace BelvaVo
{
  /// <summary>This class encapsulates a collection of intellassist suggestions.
  /// It also maintains which one is the currently selected one.</summary>
  public class IntellassistSuggestions
  {
    /// <summary>The collection of intellassist suggestions.</summary>
    private IntellassistSuggestionCollection _Suggestions;
    /// <summary>The index of the currently selected intellassist suggestion
    /// in the collection.</summary>
    private int _Index;

    public IntellassistSuggestions()
    {
      _Suggestions = new IntellassistSuggestionCollection();
    }

    #region Properties

    /// <summary>The number of intellassist suggestions in the collection.</summary>
    public int Count { get { return _Suggestions.Count; } }
    /// <summary>The currently selected intellassist suggestion.</summary>
    public IntellassistSuggestion Current
    {
      get
      {
        // Index can be -1 after SetSuggestion finds no match, or can point past the end if the
        // collection has shrunk, so it is range-checked here instead of relying on the indexer.
        if ((_Index < 0) || (_Index > _Suggestions.Count - 1))
          return null;
        return _Suggestions[_Index];
      }
    }
    /// <summary>The index of the selected suggestion.</summary>
    public int Index { get { return _Index; } }

    #endregion

    #region Indexers

    public IntellassistSuggestion this[int index]
    {
      get { return _Suggestions[index]; }
    }

    #endregion

    #region Public Methods

    /// <summary>Moves to the next suggestion in the collection.</summary>
    public void Next()
    {
      // Moves forward and wraps from the last suggestion back to the first. On an empty collection
      // the index becomes 0, and Current then returns null.
      _Index++;
      if (_Index > _Suggestions.Count - 1)
        _Index = 0;
    }
    /// <summary>Moves to the previous suggestion in the collection.</summary>
    public void Previous()
    {
      // Moves back and wraps from the first suggestion to the last. On an empty collection the
      // index becomes -1.
      _Index--;
      if (_Index < 0)
        _Index = _Suggestions.Count - 1;
    }
    /// <summary>Shifts the intellassist suggestions to the specified value.
    /// If the value does not exist in the collection, no suggestion is
    /// selected.</summary>
    /// <param name="value">The suggestion.</param>
    public void SetSuggestion(string value)
    {
      _Index = _Suggestions.IndexOf(value);
    }
    /// <summary>Sets the collection of suggestions to use.</summary>
    /// <param name="suggestions">The new collection of intellassist suggestions
    /// to use in this class.</param>
    public void SetSuggestions(IntellassistSuggestionCollection suggestions)
    {
      // The list is copied into the existing collection instead of keeping the caller's list, so
      // later changes the caller makes to that list are not seen here.
      _Suggestions.Clear();
      _Suggestions.AddRange(suggestions);
      // Selection always goes back to the first entry, even if the new list is empty.
      _Index = 0;
    }

    #endregion
  }
}
