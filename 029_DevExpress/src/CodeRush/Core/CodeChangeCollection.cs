/*
 * Keeps a typed list of ChangeRec entries on top of CollectionBase. AddChangeRec rejects a record
 * that Find already matches. A record whose modified line and change kind match an earlier one
 * gets that record's Koef plus one. Lookups go through Find, and Sort reorders the inner list with
 * ChangeRecComparer.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Represents all the changes between the timestamps of two source code forms.
	/// </summary>
	public class CodeChangeCollection : CollectionBase
	{
		
		private void TransformToModifyChange(ChangeRec currentChange, ChangeRec nextChange)
		{
		}

		public int AddChangeRec(ChangeRec changeRec) 
		{
      // Returns -1 rather than an index, so callers can tell the record was not added.
      if (Find(changeRec) != null)
      {
        return -1;
      }
      ChangeRec rec = Find(changeRec.ModifiedLine, changeRec.ChangeKind);
      if (rec != null)
      {
        // Koef comes from the first match found, so if the first record is at 0, a second and a
        // third record on the same line and kind both get 1.
        changeRec.Koef = rec.Koef + 1;
      }
			return List.Add(changeRec);
		}
		
		public int IndexOf(ChangeRec changeRec) 
		{
      for (int i=0; i < List.Count; i++)
      {
        if (this[i] == changeRec)
          return i;
      }
      return -1;
		}
		
		public void Remove(ChangeRec changeRec) 
		{
      List.Remove(changeRec);
		}

		public ChangeRec this [int index]  
		{
			get  
			{
				return ((ChangeRec) (List[index]));
			}
			set  
			{
				List[index] = value;
			}
		}

    public ChangeRec Find(ChangeRec changeRec)
    {
      foreach (ChangeRec rec in this)
      {
        if (rec == changeRec)
          return rec;
      }
      return null;
    }

    public ChangeRec Find(int modifiedLine, CodeChangeKind changeKind)
    {
      foreach (ChangeRec rec in this)
      {
        if (rec.ModifiedLine == modifiedLine && rec.ChangeKind == changeKind)
          return rec;
      }
      return null;
    }

    public bool Contains(ChangeRec changeRec)
    {
      return (Find(changeRec) != null);
    }
    
    public void Sort()
    {
      InnerList.Sort(new ChangeRecComparer());
    }
    
    public void DefineModifyChanges() 
    {
    }
	}
}
