/*
 * Holds an ordered list of IdentifierRecord entries and persists it through DecoupledStorage. Save
 * clears the storage, writes the record count under Header, then has each record write itself to a
 * section named Record plus its index. Load clears the list and rebuilds it by reading those
 * sections back in order. Lookups compare records with ==, not by field values.
 */
using System.Collections;

namespace DorbeVia
{
    public class IdentifierRecordCollection : CollectionBase, DevExpress.CodeRush.Core.IStorable
    {
        public IdentifierRecordCollection()
        {
        }

        public void Load(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            // After Clear, this.Count is 0, so the default makes a missing Count entry load
            // nothing.
            this.Clear();

            int count = storage.ReadInt32("Header", "Count", this.Count);
            IdentifierRecord record = null;
            for (int i = 0; i < count; ++i)
            {
                record = IdentifierRecord.FromStorage(storage, "Record" + i.ToString());
                this.Add(record);
            }
        }

        public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            // Storage is cleared before writing, so what it holds afterwards comes from this save.
            storage.Clear();

            storage.WriteInt32("Header", "Count", this.Count);

            // The counter i tracks position through the foreach so that section names match the
            // indices Load will read.
            int i = 0;
            foreach (IdentifierRecord identifierRecord in this)
            {
                identifierRecord.SaveToStorage(storage, "Record" + i.ToString());
                i++;
            }
        }

        public int Add(IdentifierRecord aIdentifierRecord)
        {
            return this.List.Add(aIdentifierRecord);
        }

        /// <summary>
        /// Manual scan using == on IdentifierRecord that returns the first matching position, or -1
        /// when nothing matches.
        /// </summary>
        public int IndexOf(IdentifierRecord aIdentifierRecord)
        {
            for (int i = 0; i < this.List.Count; ++i)
            {
                if (this[i] == aIdentifierRecord)
                {
                    return (i);
                }
            }
            return (-1);
        }

        public void Insert(int index, IdentifierRecord aIdentifierRecord)
        {
            this.List.Insert(index, aIdentifierRecord);
        }

        public void Remove(IdentifierRecord aIdentifierRecord)
        {
            this.List.Remove(aIdentifierRecord);
        }

        public IdentifierRecord Find(IdentifierRecord aIdentifierRecord)
        {
            foreach (IdentifierRecord boundRecord in this)
            {
                if (boundRecord == aIdentifierRecord)
                {
                    return (boundRecord);
                }
            }
            return (null);
        }

        /// <summary>
        /// Built on Find, so it matches with the same == comparison that IndexOf uses.
        /// </summary>
        public bool Contains(IdentifierRecord aIdentifierRecord)
        {
            return (this.Find(aIdentifierRecord) != null);
        }

        public IdentifierRecord this[int index]
        {
            get
            {
                return ((IdentifierRecord)(this.List[index]));
            }
            set
            {
                this.List[index] = value;
            }
        }
    }
}
