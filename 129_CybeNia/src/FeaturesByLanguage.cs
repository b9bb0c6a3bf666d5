/*
 * Holds one language's feature settings keyed by feature name and persists them in
 * DecoupledStorage, with the language set as LanguageID. Load clears the dictionary, reads a count
 * from "General"/"Count" and then feature names stored as "F0", "F1" and so on, loading a
 * FeatureSettings for each non-empty name; Save writes the same layout. SetMode creates settings
 * for unknown names, while RegisterReplacementFeature replaces any settings that already exist.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace CybeNia {
public class FeaturesByLanguage : Dictionary<string, FeatureSettings> {
  const string STR_General = "General"; 
  const string STR_Fetures = "Fetures"; 
  const string STR_F = "F"; 
  const string STR_Count = "Count"; 
  const string STR_None = "None";
  string _Language = STR_None;

  /// <summary>
  /// A null or empty language keeps the "None" default, matching the mapping in FeatureLanguages.
  /// </summary>
  public FeaturesByLanguage(string language) {
    if (!string.IsNullOrEmpty(language))
      _Language = language;
  }
  public void Save(DecoupledStorage storage) {
    if (storage == null)
      return;

    storage.LanguageID = _Language;
    // Keys are copied to an array so each one gets a stable index i for its "F" + i name; three
    // features are written as F0, F1 and F2.
    string[] keys = new string [this.Count];
    Keys.CopyTo(keys, 0);
    using (storage) {
      storage.WriteInt32(STR_General, STR_Count, this.Count);
      for (int i = 0; i < keys.Length; i++) {
        string key = keys[i];
        string name = string.Format("{0}{1}", STR_F, i);
        storage.WriteString(STR_Fetures, name, key);
        this[key].Save(storage);
      }
    }
  }
  public void Load(DecoupledStorage storage) {
    this.Clear();
    if (storage == null)
      return;

    storage.LanguageID = _Language;    
    int count;
    using (storage) {
      count = storage.ReadInt32(STR_General, STR_Count, 0);
      for (int i = 0; i < count; i++) {
        string name = string.Format("{0}{1}", STR_F, i);
        string key = storage.ReadString(STR_Fetures, name, string.Empty);
        // Empty names are skipped, so a gap in the stored list does not stop later entries from
        // loading, but the loaded count can be below the stored one.
        if (!string.IsNullOrEmpty(key)) {
            FeatureSettings item = new FeatureSettings(key);
            item.Load(storage);
            this[key] = item;
        }
      }
    }
  }
  string GetStoragePageName(string basePageName) {
    if (string.IsNullOrEmpty(basePageName))
      return null;

    if (!string.IsNullOrEmpty(_Language))
      return string.Format("{0}.{1}", basePageName, _Language);
    else
      return string.Format("{0}.{1}", basePageName, STR_None);
  }
  public ConfirmChangesMode? GetFeatureMode(string feature) {
    // An empty feature name yields DontConfirm rather than null, and an unknown name yields null,
    // which callers read as not registered.
    if (string.IsNullOrEmpty(feature))
      return ConfirmChangesMode.DontConfirm;
    if (!this.ContainsKey(feature))
      return null;

    FeatureSettings item = this[feature];
    return item == null ? (ConfirmChangesMode?)null : item.Mode;
  }
  public void SetMode(string featureName, ConfirmChangesMode mode) {
    if (string.IsNullOrEmpty(featureName))
      return;
    FeatureSettings item;
    if (!this.ContainsKey(featureName)) {
        item = new FeatureSettings(featureName);
        this[featureName] = item;
    } else
      item = this[featureName];

    item.Mode = mode; 
  }
  public void RegisterReplacementFeature(IFeatureInfo feature) {
    if (feature == null || string.IsNullOrEmpty(feature.Name))
      return;
    this[feature.Name] = new FeatureSettings(feature.Name, feature.Description);
  }
  public string Language {
    get {
      return _Language; 
    }
  }
}
}
