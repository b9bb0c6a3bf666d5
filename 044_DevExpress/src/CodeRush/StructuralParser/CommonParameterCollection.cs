/*
 * Keeps CommonParameter objects in a CollectionBase list. It adds typed Add, Insert, Remove, Find
 * and IndexOf members and a read-only indexed view through IParameterElementCollection. Lookups
 * scan in list order and compare with ==.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {

  [Serializable]
  internal class CommonParameterCollection : CollectionBase, IParameterElementCollection {

    public int Add(CommonParameter myClass) {
      return List.Add(myClass);
    }

    public int IndexOf(CommonParameter myClass) {
      for (int i = 0; i < List.Count; i++) {
        if (this[i] == myClass) {
          return i;
        }
      }

      // -1 means not found; null is never found, since CollectionBase rejects null entries.
      return -1;
    }

    public void Insert(int index, CommonParameter myClass) {
      List.Insert(index, myClass);
    }

    public void Remove(CommonParameter myClass) {
      List.Remove(myClass);
    }

    public CommonParameter Find(CommonParameter myClass) {
      // Returns the first entry in list order that compares equal with ==, or null when none does.
      foreach (CommonParameter CurrentScope in this) {
        if (CurrentScope == myClass) {
          return CurrentScope;
        }
      }

      return null;
    }

    public bool Contains(CommonParameter myClass) {
      return Find(myClass) != null;
    }

    public CommonParameter this[int index] {
      get { return (CommonParameter)(List[index]); }
      set { List[index] = value; }
    }

    int IParameterElementCollection.IndexOf(IParameterElement e) {
      // A non-CommonParameter argument becomes null through as and therefore yields -1.
      return IndexOf(e as CommonParameter);
    }

    IParameterElement IParameterElementCollection.this[int index] {
      // The interface indexer has no setter; replacing an entry needs the typed indexer.
      get { return (IParameterElement)(List[index]); }
    }
  }
}
