/*
 * Orders import candidates by the lookup table they came from, using the priorities in
 * _TablePriorities (lower comes first), and breaks ties by namespace name. Locations that are null
 * or not in the table get priority 100, so they sort after all known tables.
 */
using DevExpress.CodeRush.StructuralParser;

using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_ImportNamespace {
  partial class ImportNamespacePlugin {
    internal class ItemByLocationComparer : IComparer<ImportNamespaceItem> {
      private Hashtable _TablePriorities = new Hashtable { 
          { @"ProjectQualifiedNames", 0},
          { @"ProjectReferencesQualifiedNames", 1},
          { @"CustomQualifiedNames", 2},
          { @"FrameworkQualifiedNames", 3},
          { @"GacQualifiedNames", 4} };

      public int Compare(ImportNamespaceItem x, ImportNamespaceItem y) {
        // For example, an item from "ProjectQualifiedNames" gets 0 and one from
        // "GacQualifiedNames" gets 4, so the project item comes first whatever its namespace.
        int xPriority = (x.Location == null) || (!_TablePriorities.ContainsKey(x.Location)) ? 100 : (int)_TablePriorities[x.Location];
        int yPriority = (y.Location == null) || (!_TablePriorities.ContainsKey(y.Location)) ? 100 : (int)_TablePriorities[y.Location];
        int prioritiesDifference = xPriority.CompareTo(yPriority);
        if (prioritiesDifference != 0)
          return prioritiesDifference;

        return x.Namespace.CompareTo(y.Namespace);
      }
    }
  }
}
