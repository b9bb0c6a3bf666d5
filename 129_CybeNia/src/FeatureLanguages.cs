/*
 * Keeps one FeaturesByLanguage per language name and passes per-language feature queries and
 * updates on to it. Each entry is created on first request and filled from OptReplacement.Storage.
 * Every lookup goes through the indexer, so asking about an unseen language adds and loads an
 * entry as a side effect. A null or empty language maps to the "None" entry, and Save writes out
 * only the entries already created.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace CybeNia {
    public class FeatureLanguages {
      const string STR_None = "None"; 
      
      /// <summary>
      /// Created lazily by the indexer and stays null until the first lookup.
      /// </summary>
      List<FeaturesByLanguage> _Items;
      public void Save(DecoupledStorage storage) {
        if (_Items == null || _Items.Count == 0)
          return;
        foreach (FeaturesByLanguage item in _Items)
          item.Save(storage);
      }
      
      public ConfirmChangesMode? GetFeatureMode(string language, string feature) {
        FeaturesByLanguage inner = this[language];
        if (inner != null)
          return inner.GetFeatureMode(feature);
        else
          return null;
      }
      
      public void SetMode(string language, string feature, ConfirmChangesMode mode) {
        FeaturesByLanguage inner = this[language];
        if (inner != null)
          inner.SetMode(feature, mode); 
      }

      public void RegisterReplacementFeature(string language, IFeatureInfo feature) {
        FeaturesByLanguage inner = this[language];
        if (inner != null)
          inner.RegisterReplacementFeature(feature); 
      }

      public bool IsFeatureRegistered(string language, string feature) {
        FeaturesByLanguage inner = this[language];
        if (inner == null)
          return false;

        // A feature counts as registered when its language entry holds settings for it; an empty
        // feature name still reports a mode and so counts as registered.
        return inner.GetFeatureMode(feature).HasValue;
      }

      public FeaturesByLanguage this[string language] {
        get {
          if (_Items == null)
            _Items = new List<FeaturesByLanguage>();           

          if (string.IsNullOrEmpty(language))
            language = STR_None;

          FeaturesByLanguage result;
          // Linear search using an exact, case-sensitive match on the language name.
          foreach (FeaturesByLanguage item in _Items) {
            if (item.Language == language)
              return item; 
          }

          result = new FeaturesByLanguage(language);
          using (DecoupledStorage storage = OptReplacement.Storage) {
            result.Load(storage);
          }
          _Items.Add(result);
          return result;
        }
      }
    }                   
}    
