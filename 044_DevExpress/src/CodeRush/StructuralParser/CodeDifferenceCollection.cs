/*
 * Keeps an ordered, typed list of CodeDifference items on top of CollectionBase's inner list, with
 * add, insert, remove, lookup and indexed access. IndexOf, Find and Contains search linearly with
 * the == operator.
 */
using System.Collections;
using System.Security;
namespace DevExpress.CodeRush.StructuralParser
{
	public class CodeDifferenceCollection : CollectionBase
	{
		public int Add(CodeDifference codeDifference)
		{
			return this.List.Add(codeDifference);
		}
		public void AddRange(CodeDifferenceCollection childDifferences)
		{
			// A null or empty source collection adds nothing and returns at once.
			if (childDifferences == null || childDifferences.Count == 0)
				return;
			for (int i = 0; i < childDifferences.Count; ++i)
			this.Add(childDifferences[i]);
		}
		public int IndexOf(CodeDifference codeDifference)
		{
			for (int i = 0; i < this.List.Count; ++i)
			{
				// Returns the first match, so a duplicate entry reports its earliest position.
				if (this[i] == codeDifference)
					return i;
			}
			return -1;
		}
		public void Insert(int index, CodeDifference codeDifference)
		{
			this.List.Insert(index, codeDifference);
		}
		public void Remove(CodeDifference codeDifference)
		{
			this.List.Remove(codeDifference);
		}
		public CodeDifference Find(CodeDifference codeDifference)
		{
			foreach (CodeDifference c in this)
			{
				if (c == codeDifference)
					return c;
			}
			return null;
		}
		public bool Contains(CodeDifference codeDifference)
		{
			return this.Find(codeDifference) != null;
		}
		public CodeDifference this[int index]
		{
			// Casts each stored item back to CodeDifference.
			get { return (CodeDifference)this.List[index]; }
			set { this.List[index] = value; }
		}
	}
}
