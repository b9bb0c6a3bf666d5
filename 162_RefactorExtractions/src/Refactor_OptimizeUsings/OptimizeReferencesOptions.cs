/*
 * Holds the settings for optimizing namespace references: sort mode, whether System references are
 * sorted, whether code style is used when moving, whether a keep-list is honored, and the
 * keep-list itself. They are read from and written to a DecoupledStorage under the Options section
 * with the same keys in both directions. LoadFrom starts from the constructor defaults and
 * overwrites them with stored values. The defaults are no sorting and the keep-list enabled,
 * holding System, System.Collections.Generic and System.Linq.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_OptimizeUsings {
  public class OptimizeReferencesOptions {
    public OptimizeReferencesOptions() {
      _SortMode = NamespaceReferencesSortMode.None;
      _UseCodeStyleToMove = false;
      _SortSystemReferences = false;
      _KeepReferencesList = true;
      // Copies the default array, so edits to this list never alter DEFAULT_ReferencesList.
      _ReferencesToLeaveList = new List<string>(DEFAULT_ReferencesList);
    }
    const string STR_Options = "Options";
    const string STR_KeepReferences = "KeepReferences";
    const string STR_ReferencesToLeave = "ReferencesToLeave";
    /// <summary>
    /// STR_System is a constant, so this instance initializer can use it even though it is declared
    /// further down.
    /// </summary>
    private string[] DEFAULT_ReferencesList = { STR_System, @"System.Collections.Generic", @"System.Linq" };
    const string STR_System = "System";
    NamespaceReferencesSortMode _SortMode;
    bool _UseCodeStyleToMove;
    bool _SortSystemReferences;
    bool _KeepReferencesList;
    List<string> _ReferencesToLeaveList;
    public static OptimizeReferencesOptions LoadFrom(DecoupledStorage storage) {
      OptimizeReferencesOptions res = new OptimizeReferencesOptions();
      res.Load(storage);
      return res;
    }
    public void Load(DecoupledStorage storage) {
      if (storage == null)
        return;
      // Each read falls back to the constructor's value, so loading from storage with no saved
      // keys gives the defaults.
      _SortMode = (NamespaceReferencesSortMode)storage.ReadInt32(STR_Options, @"NamespaceReferencesSortMode", (int)NamespaceReferencesSortMode.None);
      _SortSystemReferences = storage.ReadBoolean(STR_Options, @"SortSystemReferences", false);
      _KeepReferencesList = storage.ReadBoolean(STR_Options, STR_KeepReferences, true);
      _UseCodeStyleToMove = storage.ReadBoolean(STR_Options, @"UseCodeStyleToMove", false);
      string[] options = storage.ReadStrings(STR_Options, STR_ReferencesToLeave);
      // A stored list that is empty is treated like a missing one. Saving an empty keep-list and
      // loading it back restores the three default entries.
      if ((options == null) || (options.Length == 0)) {
        _ReferencesToLeaveList = new List<string>(DEFAULT_ReferencesList);
      } else {
        _ReferencesToLeaveList = new List<string>(options);
      }
    }
    public void Save(DecoupledStorage storage) {
      if (storage == null)
        return;
      storage.WriteInt32(STR_Options, @"NamespaceReferencesSortMode", (int)_SortMode);
      storage.WriteBoolean(STR_Options, @"SortSystemReferences", _SortSystemReferences);
      storage.WriteBoolean(STR_Options, STR_KeepReferences, _KeepReferencesList);
      storage.WriteBoolean(STR_Options, @"UseCodeStyleToMove", _UseCodeStyleToMove);
      storage.WriteStrings(STR_Options, STR_ReferencesToLeave, _ReferencesToLeaveList.ToArray());
    }
    #region Properties
    /// <summary>
    /// Builds a new instance on every access, so callers may change it freely.
    /// </summary>
    public static OptimizeReferencesOptions Default {
      get { return new OptimizeReferencesOptions(); }
    }
    /// <summary>
    /// Reads true only when the keep-list is enabled and holds System. The setter edits only the
    /// list, so setting true while KeepReferencesList is false still reads back false.
    /// </summary>
    public bool StoreSystemReference {
      get {
        return (_KeepReferencesList && _ReferencesToLeaveList != null && _ReferencesToLeaveList.Contains(STR_System));
      }
      set {
        // With a null list the setter does nothing.
        if (_ReferencesToLeaveList == null)
          return;
        if (value) {
          if (!_ReferencesToLeaveList.Contains(STR_System))
            _ReferencesToLeaveList.Add(STR_System);
        } else {
          if (_ReferencesToLeaveList.Contains(STR_System))
            _ReferencesToLeaveList.Remove(STR_System);
        }
      }
    }
    public bool KeepReferencesList {
      get { return _KeepReferencesList; }
      set {
        if (_KeepReferencesList == value) return;
        _KeepReferencesList = value;
      }
    }
    /// <summary>
    /// Stores the caller's list without copying, so StoreSystemReference later edits that same
    /// list.
    /// </summary>
    public List<string> ReferencesToLeaveList {
      get { return _ReferencesToLeaveList; }
      set {
        _ReferencesToLeaveList = value;
      }
    }
    public bool SortSystemReferences {
      get { return _SortSystemReferences; }
      set {
        if (_SortSystemReferences == value) return;
        _SortSystemReferences = value;
      }
    }

    public NamespaceReferencesSortMode SortMode {
      get { return _SortMode; }
      set {
        if (_SortMode == value) return;
        _SortMode = value;
      }
    }
    public bool UseCodeStyleToMove {
      get { return _UseCodeStyleToMove; }
      set {
        if (_UseCodeStyleToMove == value) return;
        _UseCodeStyleToMove = value;
      }
    }
    #endregion
  }
}
