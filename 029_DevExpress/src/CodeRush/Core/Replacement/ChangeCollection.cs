/*
 * Wraps CollectionBase's untyped List as a list of Change objects. Each method either forwards to
 * List or casts what it returns. The lookups compare with ==, which Change does not overload, so
 * they match by reference.
 */
namespace DevExpress.CodeRush.Core.Replacement
{
    using System.Collections;

    public class ChangeCollection : CollectionBase
    {
        public int Add(Change change)
        {
            return this.List.Add(change);
        }
        public int IndexOf(Change change)
        {
            // Scans from the start, so with duplicates the first position is returned; -1 means
            // the instance is absent.
            for (int i = 0; i < this.List.Count; i++)
            {
                if (this[i] == change)
                    return i;
            }
            return -1;
        }
        public void Insert(int index, Change change)
        {
            this.List.Insert(index, change);
        }
        public void Remove(Change change)
        {
            this.List.Remove(change);
        }
        public Change Find(Change change)
        {
            // On a match this returns the same instance it was given, so it only tells whether the
            // change is present, which is how Contains uses it.
            foreach (Change localChange in (IEnumerable)this)
            {
                if (localChange == change)
                    return localChange;
            }
            return null;
        }
        public bool Contains(Change change)
        {
            return this.Find(change) != null;
        }
        public Change this[int index]
        {
            get
            {
                return (Change)this.List[index];
            }
            set
            {
                // Writes through List rather than the inner list, so CollectionBase's validation
                // and set hooks run.
                this.List[index] = value;
            }
        }
    }
}
