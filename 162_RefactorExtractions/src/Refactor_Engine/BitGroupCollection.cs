/*
 * A typed list of BitGroup objects built on CollectionBase. Members can be looked up by the ==
 * operator or by BitGroup.IsDuplicate. The list can be parsed from and printed as text whose items
 * are separated by "v", converted to long values through BitGroup.ToLong, stripped of duplicates
 * and shallow-cloned.
 */
using System;
using System.Collections;

using System.Text;

namespace Refactor_Engine
{

	public class BitGroupCollection : CollectionBase, ICloneable
	{

		public int Add(BitGroup aTruthBitGroup)
		{
			return List.Add(aTruthBitGroup);
		}
		/// <summary>
		/// Writes straight to InnerList, so the CollectionBase insert hooks do not run and the
		/// items are not checked to be BitGroup.
		/// </summary>
		public void AddRange( ICollection collection )
		{
			InnerList.AddRange( collection );
		}
		public int IndexOf(BitGroup aTruthBitGroup)
		{
			for (int i=0; i<List.Count; i++)
			{
				if (this[i]==aTruthBitGroup)
				{
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index, BitGroup aTruthBitGroup)
		{
			List.Insert(index, aTruthBitGroup);
		}
		public void Remove(BitGroup aTruthBitGroup)
		{
			List.Remove(aTruthBitGroup);
		}
		public BitGroup Find(BitGroup aTruthBitGroup)
		{
			foreach(BitGroup truthBitGroup in this)
			{
				if (truthBitGroup==aTruthBitGroup)
				{
					return truthBitGroup;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the first member for which IsDuplicate of the argument is true, or null if none
		/// is.
		/// </summary>
		public BitGroup FindFirstDuplicate(BitGroup aTruthBitGroup)
		{
			foreach(BitGroup truthBitGroup in this)
			{
				if (truthBitGroup.IsDuplicate(aTruthBitGroup) == true)
				{
					return truthBitGroup;
				}
			}
			return null;
		}
		public bool Contains(BitGroup aTruthBitGroup)
		{
			return (Find(aTruthBitGroup) != null);
		}
		public bool ContainsDuplicate(BitGroup aTruthBitGroup)
		{
			return (FindFirstDuplicate(aTruthBitGroup) != null);
		}
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}

		/// <summary>
		/// Returns null for an empty string and also when no piece parses, never an empty
		/// collection.
		/// </summary>
		public static BitGroupCollection FromString(string s)
		{
			if (s == String.Empty)
				return null;

			BitGroupCollection truthBitGroups = new BitGroupCollection();

			int lastPos = 0;
			int pos = s.IndexOf("v", lastPos);
			string tok = string.Empty;
			while (pos >= 0)
			{
				// Text between separators is passed on untrimmed, so "A v B" gives the pieces "A "
				// and " B".
				tok = s.Substring(lastPos, pos - lastPos);
				BitGroup newTruthBitGroup = BitGroup.FromString(tok);
				if (newTruthBitGroup != null)
					truthBitGroups.Add(newTruthBitGroup);
				lastPos = pos + 1;
				pos = s.IndexOf("v", lastPos);
			}
			// The text after the last "v" is the final piece; a trailing "v" leaves it empty and
			// it is skipped.
			tok = s.Substring(lastPos);
			if (tok != String.Empty)
			{
				BitGroup newTruthBitGroup = BitGroup.FromString(tok);
				if (newTruthBitGroup != null)
					truthBitGroups.Add(newTruthBitGroup);
			}
			if (truthBitGroups.Count == 0)
				return null;
			else
				return truthBitGroups;
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder(String.Empty);
			for (int i = 0; i < Count; i++ )
			{
				BitGroup elem = this[i];
				s.Append(elem.ToString());
				// The separator goes only between elements, so a single element prints without " v
				// ".
				if (i < Count-1)
					s.Append(" v ");
			}
			return s.ToString();
		}

		public long[] ToLongArray()
		{
			long[] values = new long[Count];
			for (int i=0; i<Count; i++)
			{
				values[i] = this[i].ToLong();
			}
			return values;
		}

		/// <summary>
		/// Keeps the first of each group of duplicates in the original order and drops null
		/// elements; this collection is left unchanged.
		/// </summary>
		public BitGroupCollection EliminateDuplicates()
		{
			BitGroupCollection result = new BitGroupCollection();
			if (Count == 0)
				return result;
			for (int i=0; i<Count; i++)
			{
				BitGroup elem = this[i];
				if (elem != null)
				{
					if (result.ContainsDuplicate(elem) == false)
					{
						result.Add(elem);
					}
				}
			}
			return result;
		}

		public BitGroup this[int index]
		{
			get
			{
				return (BitGroup)List[index];
			}
			set
			{
				List[index]=value;
			}
		}

		#region ICloneable - Support for cloning of components
		object ICloneable.Clone()
		{
			return Clone();
		}

		public BitGroupCollection Clone()
		{
			BitGroupCollection clone = new BitGroupCollection();
			// The clone holds the same BitGroup instances, not copies.
			clone.AddRange(InnerList);
			return clone;
		}

		#endregion
	}
}
