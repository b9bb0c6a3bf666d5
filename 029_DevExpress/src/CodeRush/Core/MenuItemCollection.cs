/*
 * Keeps MenuItem objects in a CollectionBase list with typed add, insert, remove and lookup.
 */
using System.Windows.Forms;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
	public class MenuItemCollection : CollectionBase
	{
		// Methods
		public int Add(MenuItem menuItem)
		{
			return List.Add(menuItem);
		}

		public int IndexOf(MenuItem menuItem)
		{
			// Matching is by reference, and -1 means not found.
			for(int i = 0; i < List.Count; ++i) if(this[i] == menuItem) return i;
			return - 1;
		}

		public void Insert(int index, MenuItem menuItem)
		{
			List.Insert(index, menuItem);
		}

		public void Remove(MenuItem menuItem)
		{
			List.Remove(menuItem);
		}

		public MenuItem Find(MenuItem menuItem)
		{ 
			foreach(MenuItem Item in this) 
				if(Item == menuItem) 
					return Item;
			return null;
		}
		public bool Contains(MenuItem menuItem)
		{
			// Find(null) returns null, so Contains(null) is false even when a null entry is
			// stored.
			return Find(menuItem) != null;
		}

		// Properties
		public MenuItem this[int index]
		{
			get
			{
				return (MenuItem)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
