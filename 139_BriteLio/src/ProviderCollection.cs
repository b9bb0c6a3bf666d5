/*
 * Keeps a typed list of ProviderBase items on top of CollectionBase, with lookups by equality and
 * in-place sorting through a supplied comparer. SortByName is one shared comparer that orders
 * providers by ProviderName.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;

namespace BriteLio
{
  public class ProviderNameComparer : IComparer
  {
    public int Compare( Object x, Object y )
    {
      ProviderBase pb1 = (ProviderBase)x;
      ProviderBase pb2 = (ProviderBase)y;
      // If either argument is null, the two are ranked as equal.
      if (pb1 != null && pb2 != null)
        return String.Compare(pb1.ProviderName, pb2.ProviderName);
      else
        return 0;
    }    
  }

  public class ProviderCollection : CollectionBase
  {
    public static ProviderNameComparer SortByName = new ProviderNameComparer();
    
    public int Add(ProviderBase aProvider)
    {
      return List.Add(aProvider);
    }
    public int IndexOf(ProviderBase aProvider)
    {
      // Returns the index of the first matching item, or -1 when there is none.
      for (int i = 0; i < List.Count; i++)
      {
        if ((ProviderBase)this[i] == aProvider)
          return i;
      }
      return -1;
    }
    public void Insert(int index, ProviderBase aProvider)
    {
      List.Insert(index, aProvider);
    }
    public void Remove(ProviderBase aProvider)
    {
      List.Remove(aProvider);
    }
    public ProviderBase Find(ProviderBase aProvider)
    {
      foreach(ProviderBase pb in this)
        if (pb == aProvider)
          return pb;
      return null;
    }
    public bool Contains(ProviderBase aProvider)
    {
      return Find(aProvider) != null;
    }
    public ProviderBase this [int aIndex]
    {
      get { return ((ProviderBase) (InnerList[aIndex])); }
    }
    /// <summary>
    /// Sorts InnerList directly, which skips the CollectionBase On* notification hooks that List
    /// operations would trigger.
    /// </summary>
    public void Sort(IComparer aComparer)
    {
      InnerList.Sort(aComparer);
    }
  }
}
