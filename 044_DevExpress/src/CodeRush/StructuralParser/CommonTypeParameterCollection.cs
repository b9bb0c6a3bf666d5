/*
 * Stores CommonTypeParameter objects in a CollectionBase list with typed add, insert, remove and
 * lookup members. It exposes them read-only through ITypeParameterCollection. Lookups scan in list
 * order, compare with == and return the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {

  [Serializable]
  internal class CommonTypeParameterCollection : CollectionBase, ITypeParameterCollection {

    public int Add(CommonTypeParameter commonElementWithTypeParameters) {
      return List.Add(commonElementWithTypeParameters);
    }

    public int IndexOf(CommonTypeParameter commonElementWithTypeParameters) {
      for (int i = 0; i < List.Count; i++) {
        if (this[i] == commonElementWithTypeParameters) {
          return i;
        }
      }
      // -1 for a miss; null is never matched, since CollectionBase rejects null entries.
      return -1;
    }

    public void Insert(int index, CommonTypeParameter commonElementWithTypeParameters) {
      List.Insert(index, commonElementWithTypeParameters);
    }

    public void Remove(CommonTypeParameter commonElementWithTypeParameters) {
      List.Remove(commonElementWithTypeParameters);
    }

    public CommonTypeParameter Find(CommonTypeParameter commonElementWithTypeParameters) {
      foreach (CommonTypeParameter CurrentTypeParameter in this) {
        if (CurrentTypeParameter == commonElementWithTypeParameters) {
          return CurrentTypeParameter;
        }
      }

      return null;
    }

    public bool Contains(CommonTypeParameter commonElementWithTypeParameters) {
      // Depends on Find returning null only for a miss, which holds because no entry is null.
      return Find(commonElementWithTypeParameters) != null;
    }

    public CommonTypeParameter this[int index] {
      get { return (CommonTypeParameter)(List[index]); }
      set { List[index] = value; }
    }

    ITypeParameter ITypeParameterCollection.this[int index] {
      get { return (ITypeParameter)(List[index]); }
    }

    int ITypeParameterCollection.IndexOf(ITypeParameter t) {
      // Arguments of another ITypeParameter implementation become null through as and so give -1.
      return IndexOf(t as CommonTypeParameter);
    }

    /// <summary>
    /// Returns null for every name without consulting the stored entries.
    /// </summary>
    ITypeParameter ITypeParameterCollection.Find(string name) {
      return null;
    }
  }
}
