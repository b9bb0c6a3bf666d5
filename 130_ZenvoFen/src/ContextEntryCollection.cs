/*
 * Keeps ContextEntry objects in an ordered list with add, remove and index access, and lets one
 * assignment set the Choice of every entry held.
 */
namespace ZenvoFen
{
  public class ContextEntryCollection : System.Collections.CollectionBase
  {
    public void Add(ContextEntry aContextEntry)
    {
      this.InnerList.Add(aContextEntry);
    }

    public void Remove(ContextEntry aContextEntry)
    {
      this.InnerList.Remove(aContextEntry);
    }

    /// <summary>
    /// Write-only: the value reaches only the entries held at the time of assignment, so entries
    /// added later keep their own Choice.
    /// </summary>
    public ContextOption Choice
    {
      set
      {
        foreach (ContextEntry vContextEntry in this)
        {
          vContextEntry.Choice = value;
        }
      }
    }

    public ContextEntry this[int aIndex]
    {
      get
      {
        return (ContextEntry)this.InnerList[aIndex];
      }
    }
  }
}
