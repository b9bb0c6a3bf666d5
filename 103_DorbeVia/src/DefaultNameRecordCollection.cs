/*
 * Keeps an ordered list of DefaultNameRecord entries plus an on/off flag, and persists both
 * through DecoupledStorage. Save writes a Header section holding Count and UseCollection, then has
 * each record write itself to a section named Record0, Record1 and so on. Load clears the list and
 * reads the same names back, so the two must keep the same naming and order.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;

namespace DorbeVia
{
    public class DefaultNameRecordCollection : CollectionBase, IStorable
    {
        #region Definitions
        /// <summary>
        /// Load sets this flag from the Header UseCollection entry and Save writes it back there;
        /// nothing in this class reads it to change the list's contents.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }
        #endregion // Definitions

        // this collection can be enabled or disabled
        private bool _Enabled;

        #region Construction
        public DefaultNameRecordCollection()
        {
        }
        #endregion // Construction

        #region Methods
        /// <summary>
        /// CollectionBase calls this before an item is inserted, set or removed, so a null record
        /// is rejected with ArgumentNullException instead of being stored.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
        }

        public int Add(DefaultNameRecord value)
        {
            return List.Add(value);
        }

        public bool Contains(DefaultNameRecord value)
        {
            return List.Contains(value);
        }

        public void CopyTo(DefaultNameRecord[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(DefaultNameRecord value)
        {
            return List.IndexOf(value);
        }

		/// <summary>
		/// Linear scan that returns the position of the first record whose TypeName equals name
		/// under case-sensitive string ==, or -1 when nothing matches or the list is empty.
		/// </summary>
		public int IndexOf(string name)
		{
			int i;
			for (i = 0; i < this.Count; i++)
			{
				if (this[i].TypeName == name)
					return i;
			}
			return -1;
		}

        public void Insert(int index, DefaultNameRecord value)
        {
            List.Insert(index, value);
        }

        public void Remove(DefaultNameRecord value)
        {
            List.Remove(value);
        }

        public DefaultNameRecord this[int index]
        {
            get { return (DefaultNameRecord)List[index]; }
        }

        /// <summary>
        /// Looks a record up by TypeName through IndexOf(string); an unknown name yields null
        /// instead of the exception the int indexer would throw.
        /// </summary>
        public DefaultNameRecord this[string name]
        {
            get
            {
                int index = IndexOf(name);
                if (index >= 0)
                    return (DefaultNameRecord)List[index];

                return null;
            }
        }

        public void Load(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            // Clearing first makes this.Count 0 below, so a missing Count entry loads no records.
            this.Clear();

            this._Enabled = storage.ReadBoolean("Header", "UseCollection", false);

            int count = storage.ReadInt32("Header", "Count", this.Count);
            // Records come from sections Record0 to Record(count-1); with a Count of 3 that is
            // Record0, Record1 and Record2.
            for (int i = 0; i < count; ++i)
            {
                this.Add(DefaultNameRecord.FromStorage(storage, "Record" + i.ToString()));
            }
        }

        public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            storage.WriteInt32("Header", "Count", this.Count);

            storage.WriteBoolean("Header", "UseCollection", this._Enabled);

            // Each record writes to the section named by its current position, which matches the
            // names Load reads.
            for (int i = 0; i < this.Count; ++i)
            {
                this[i].SaveToStorage(storage, "Record" + i.ToString());
            }
        }
        #endregion // Methods
    }
}
