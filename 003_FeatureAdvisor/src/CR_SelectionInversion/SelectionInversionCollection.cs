using System.Collections;
using DevExpress.CodeRush.Core;

namespace CR_SelectionInversion
{
	public class SelectionInversionCollection : IEnumerable
	{
		private ArrayList _InnerList;
		protected ArrayList InnerList 
		{
			get
			{
				if (_InnerList == null)
				{
					_InnerList = new ArrayList();
				}

				return _InnerList;
			}
		}

		/// <summary>
		/// Renumbers every rule to match its list position.
		/// </summary>
		private void UpdateOrder()
		{
			for(int i=0; i<InnerList.Count; i++)
			{
				((SelectionInversion)InnerList[i]).Order = i;
			}
		}
		#region Public Properties
		public int Count
		{
			get
			{
				return InnerList.Count;
			}
		}

		public SelectionInversion this[int index] {get {return (SelectionInversion)InnerList[index];}}

		/// <summary>
		/// Returns the first rule whose name matches exactly, or null if none does.
		/// </summary>
		public SelectionInversion this[string name]
		{
			get
			{
				for(int i=0; i<Count; i++)
				{
					if(this[i].Name == name)
					{
						return this[i];
					}
				}

				return null;
			}
		}
		#endregion Public Properties
		#region Public Methods
		/// <summary>
		/// Inserts at the sorted position found by binary search on Order. On an equal Order it
		/// lands at the index of a match. Every rule's Order is then renumbered to match its index.
		/// Example: with Orders 0,1,2, adding a rule with
		/// Order -1 puts it at index 0 with Order 0, and the others become 1,2,3.
		/// </summary>
		public int Add(SelectionInversion value)
		{
			int lIndex = InnerList.BinarySearch(value);
			if(lIndex < 0)
			{
				lIndex = ~lIndex;
			}
			InnerList.Insert(lIndex, value);

			UpdateOrder();

			return lIndex;
		}

		public void Clear()
		{
			InnerList.Clear();
		}

		public bool Contains(SelectionInversion value)
		{
			return InnerList.Contains(value);
		}

		public int IndexOf(SelectionInversion value)
		{
			return InnerList.IndexOf(value);
		}

		public void Remove(SelectionInversion value)
		{
			InnerList.Remove(value);
		}
		#endregion Public Methods

		#region Storage methods
		
		public void Load(DecoupledStorage storage)
		{
			Clear();
			// The default is the current Count, which is zero after Clear. Storage without a
			// header therefore loads no rules.
			int lCount = storage.ReadInt32("Header", "Count", this.Count);
			for(int i=0; i<lCount; i++)
			{
				SelectionInversion lInversion = new SelectionInversion();
				lInversion.Load(storage, "Inversion" + i.ToString());
				this.Add(lInversion);
			}
		}

		/// <summary>
		/// Clears the whole store first, so stale InversionN sections from a longer list don't
		/// survive. Sections are numbered by current position.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			storage.Clear();
			storage.WriteInt32("Header", "Count", this.Count);
			for (int i = 0; i < Count; i++)
			{
				this[i].Save(storage, "Inversion" + i.ToString());
			}
		}
		#endregion Storage methods

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return InnerList.GetEnumerator();
		}

		#endregion
	}
}
