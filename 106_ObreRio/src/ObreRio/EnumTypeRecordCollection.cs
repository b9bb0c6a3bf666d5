/*
 * Keeps a typed list of EnumTypeRecord items plus an Enabled flag and stores them through CodeRush
 * decoupled storage. Save writes a Header section with the count and the flag, then has each
 * record write itself under a section name built from its index. Load reverses this and rebuilds
 * the list from those sections. The typed members wrap the base list so callers work with
 * EnumTypeRecord directly.
 */
namespace ObreRio
{
    public class EnumTypeRecordCollection : System.Collections.CollectionBase, DevExpress.CodeRush.Core.IStorable
    {
        private const string STR_Count    = "Count";
        private const string STR_Header   = "Header";
        private const string STR_Record   = "Record";
        private const string STR_Enabled  = "Enabled";

        public EnumTypeRecordCollection() { }

        private bool _Enabled;

        #region IStorable implementation
        public void Load(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            // Clearing first makes Load replace the list rather than append to it; it also makes
            // Count zero, so when no count was saved the next read defaults to zero.
            Clear();
            _Enabled = storage.ReadBoolean(STR_Header, STR_Enabled, true);
            int count = storage.ReadInt32(STR_Header, STR_Count, Count);
            // Section names match the ones Save writes, so two saved records come back from
            // Record0 and Record1 in their saved order.
            for (int i = 0; i < count; i++)
                Add(EnumTypeRecord.FromStorage(storage, STR_Record + i.ToString()));
        }
        public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            // The count goes in the Header so Load knows how many indexed sections to read back.
            storage.WriteInt32(STR_Header, STR_Count, Count);
            storage.WriteBoolean(STR_Header, STR_Enabled, _Enabled);
            for (int i = 0; i < Count; i++)
                this[i].SaveToStorage(storage, STR_Record + i.ToString());
        }
        #endregion

        public int Add(EnumTypeRecord enumTypeRecord)
        {
            return List.Add(enumTypeRecord);
        }
        public int IndexOf(EnumTypeRecord enumTypeRecord)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Compares with the == operator of EnumTypeRecord and returns the first matching
                // position.
                if (this[i] == enumTypeRecord)
                    return i;
            }
            return -1;
        }
        public void Insert(int index, EnumTypeRecord enumTypeRecord)
        {
            List.Insert(index, enumTypeRecord);
        }
        public void Remove(EnumTypeRecord enumTypeRecord)
        {
            List.Remove(enumTypeRecord);
        }
        public EnumTypeRecord Find(EnumTypeRecord enumTypeRecord)
        {
            foreach (EnumTypeRecord item in this)
            {
                if (item == enumTypeRecord)
                    return item;
            }
            return null;
        }
        public bool Contains(EnumTypeRecord enumTypeRecord)
        {
            return Find(enumTypeRecord) != null;
        }
        public EnumTypeRecord this[int index]
        {
            get
            {
                return (EnumTypeRecord)(List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                    return;

                _Enabled = value;
            }
        }
    }
}
