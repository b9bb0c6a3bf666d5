/*
 * Holds CommonConstraint objects in an untyped CollectionBase list and exposes them both through
 * typed members and through the read-only ITypeParameterConstraintCollection view. IndexOf, Find
 * and Contains scan the list in order and compare entries with the == operator, returning the
 * first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace DevExpress.CodeRush.StructuralParser {

  [Serializable]
  internal class CommonConstraintCollection : CollectionBase, ITypeParameterConstraintCollection {

    public int Add(CommonConstraint iTypeParameter) {
      return List.Add(iTypeParameter);
    }

    public int IndexOf(CommonConstraint iTypeParameter) {
      for (int i = 0; i < List.Count; i++) {
        if (this[i] == iTypeParameter) {
          return i;
        }
      }
      // -1 signals a miss; a null argument never matches, because CollectionBase refuses null
      // entries on Add, Insert and set.
      return -1;
    }

    public void Insert(int index, CommonConstraint iTypeParameter) {
      List.Insert(index, iTypeParameter);
    }

    public void Remove(CommonConstraint iTypeParameter) {
      List.Remove(iTypeParameter);
    }

    public CommonConstraint Find(CommonConstraint iTypeParameter) {
      foreach (CommonConstraint CurrentTypeParameter in this) {
        if (CurrentTypeParameter == iTypeParameter) {
          return CurrentTypeParameter;
        }
      }
      return null;
    }

    public bool Contains(CommonConstraint iTypeParameter) {
      // Relies on Find returning null only for a miss, which holds because the list cannot contain
      // null.
      return Find(iTypeParameter) != null;
    }

    public CommonConstraint this[int index] {
      get { return (CommonConstraint)(List[index]); }
      set { List[index] = value; }
    }

    ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index] {
      get { return (ITypeParameterConstraint)(List[index]); }
    }

    /// <summary>
    /// An argument that is not a CommonConstraint becomes null through the as cast, so it matches
    /// nothing and yields -1.
    /// </summary>
    int ITypeParameterConstraintCollection.IndexOf(ITypeParameterConstraint t) {
      return IndexOf(t as CommonConstraint);
    }

  }
}
