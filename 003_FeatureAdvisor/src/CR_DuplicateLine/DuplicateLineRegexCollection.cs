/*
 * Holds an ordered, type-checked list of DuplicateLineRegex entries and saves it to or loads it
 * from a DecoupledStorage. Save clears the storage, writes the count under Header/Count and then
 * writes each entry under the keys Regex0, Regex1 and so on. Load clears the list and reads the
 * same count and keys back in the same order, so both methods must agree on this naming.
 * OnValidate rejects null, and any type other than exactly DuplicateLineRegex, before the list
 * accepts an item.
 */
namespace CR_DuplicateLine
{
    using DevExpress.CodeRush.Core;
    using System;
    using System.Collections;

    public class DuplicateLineRegexCollection : CollectionBase, IStorable
    {
        public DuplicateLineRegexCollection()
        {
        }

        public DuplicateLineRegexCollection(DecoupledStorage storage)
        {
            this.Load(storage);
        }

        public int Add(DuplicateLineRegex value)
        {
            return base.List.Add(value);
        }

        public bool Contains(DuplicateLineRegex value)
        {
            // Equality here is by value through Find. Index and Remove instead rely on the list's
            // own lookup.
            return (this.Find(value) != null);
        }

        public DuplicateLineRegex Find(DuplicateLineRegex value)
        {
            foreach (DuplicateLineRegex regex in this)
            {
                // Compares nine fields and returns the first entry that equals the argument on all
                // of them. Enabled and Context are not compared, so entries that differ only in
                // those count as the same.
                if (((((((regex.Name == value.Name) && (regex.MatchWith == value.MatchWith)) && ((regex.ReplaceWith == value.ReplaceWith) && (regex.Comment == value.Comment))) && ((regex.IsRegEx == value.IsRegEx) && (regex.PreserveWhiteSpace == value.PreserveWhiteSpace))) && ((regex.OptionalWhiteSpace == value.OptionalWhiteSpace) && (regex.StripWhiteSpace == value.StripWhiteSpace))) && (regex.StripComment == value.StripComment)))
                {
                    return regex;
                }
            }
            return null;
        }

        public int Index(DuplicateLineRegex value)
        {
            return base.List.IndexOf(value);
        }

        public void Insert(int index, DuplicateLineRegex value)
        {
            base.List.Insert(index, value);
        }

        public void Load(DecoupledStorage storage)
        {
            if (storage != null)
            {
                this.Clear();
                // The fallback passed here is always 0, because Clear has just emptied the list.
                int num = storage.ReadInt32("Header", "Count", this.Count);
                for (int i = 0; i < num; i++)
                {
                    this.Add(DuplicateLineRegex.FromStorage(storage, "Regex" + i.ToString()));
                }
            }
        }

        protected override void OnValidate(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // This is an exact type check, so subclasses of DuplicateLineRegex are rejected as
            // well.
            if (value.GetType() != typeof(DuplicateLineRegex))
            {
                throw new ArgumentException(string.Format("'value' must be of type '{0}'", typeof(DuplicateLineRegex).FullName), "value");
            }
        }

        public void Remove(DuplicateLineRegex value)
        {
            base.List.Remove(value);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage != null)
            {
                // Clearing first keeps keys from a longer earlier save from lingering, for example
                // Regex5 after the list shrinks from six entries to three.
                storage.Clear();
                storage.WriteInt32("Header", "Count", this.Count);
                for (int i = 0; i < this.Count; i++)
                {
                    this[i].SaveToStorage(storage, "Regex" + i.ToString());
                }
            }
        }

        public DuplicateLineRegex this[int index]
        {
            get
            {
                return (DuplicateLineRegex) base.List[index];
            }
        }

        public DuplicateLineRegex this[string name]
        {
            get
            {
                // Searches by Name only, in list order, and returns the first hit or null. When
                // names repeat, the later entries can't be reached through this indexer.
                for (int i = 0; i < base.Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        return this[i];
                    }
                }
                return null;
            }
        }
    }
}
