/*
 * Keeps ExtractMethodArrow objects in a typed wrapper over CollectionBase. Add, Insert, Remove and
 * the indexer pass straight to the untyped List, and reads cast back to ExtractMethodArrow. Find
 * and IndexOf scan in order and match with ==. Invalidate and ShowArrows pass one call to every
 * arrow in list order.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
namespace Refactor_Extractions
{
	public class ExtractMethodArrowCollection : System.Collections.CollectionBase
	{
		public int Add(ExtractMethodArrow extractMethodArrow)
		{
			return List.Add(extractMethodArrow);
		}
		/// <summary>
		/// A null argument matches a null slot if one exists.
		/// </summary>
		public int IndexOf(ExtractMethodArrow extractMethodArrow)
		{
			// Find the 0 based index of the ExtractMethodArrow in the collection.
			// Returns -1 if the item isn't found.
			for (int i = 0; i < this.List.Count; i++)
			{
				if (this[i] == extractMethodArrow)
					return i;
			}
			return -1;
		}
		public void Insert(int index, ExtractMethodArrow extractMethodArrow)
		{
			List.Insert(index, extractMethodArrow);
		}
		public void Invalidate()
		{
			foreach (ExtractMethodArrow extractMethodArrow in this)
				extractMethodArrow.Invalidate();
		}
		public void Remove(ExtractMethodArrow extractMethodArrow)
		{
			List.Remove(extractMethodArrow);
		}
		/// <summary>
		/// Gives back the stored element matching under ==, or null when none does; Contains
		/// depends on that null result.
		/// </summary>
		public ExtractMethodArrow Find(ExtractMethodArrow extractMethodArrow)
		{
			foreach (ExtractMethodArrow arrow in this)
				if (arrow == extractMethodArrow)
					return arrow;
			return null;
		}
		public bool Contains(ExtractMethodArrow extractMethodArrow)
		{
			return Find(extractMethodArrow) != null;
		}
		public void ShowArrows(TextView textView)
		{
			foreach (ExtractMethodArrow extractMethodArrow in this)
				extractMethodArrow.Show(textView);
		}
		public ExtractMethodArrow this[int index]
		{
			get
			{
				return (ExtractMethodArrow)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
