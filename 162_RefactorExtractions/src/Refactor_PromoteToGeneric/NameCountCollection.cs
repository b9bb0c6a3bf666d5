/*
 * Counts how often each name is added, using two parallel fixed-size arrays that hold at most 32
 * entries. Add either appends a new name with a count of 1 or increments the count at the name's
 * existing slot; once the arrays are full, new names are silently dropped. _Index is the number of
 * filled slots and bounds the indexed getters and every sort. The sorts are bubble sorts that move
 * a name and its count together through SwapElements, so the two arrays stay paired. The
 * parameterless GetName and GetCount read slot 0, so after a sort they return the first entry in
 * that order.
 */
namespace Refactor_PromoteToGeneric
{
	/// <summary>
	/// Class to count the occurences of names
	/// </summary>
	public class NameCountCollection
	{
		/// <summary>
		/// Capacity of both arrays; Add ignores any new name once _Index reaches this value.
		/// </summary>
		private const int INT_MaxElementsCount = 32;
		/// <summary>
		/// Returned for "not found" and for out-of-range requests, so a count of -1 means no entry.
		/// </summary>
		private const int INT_InvalidIndex = -1;

		private string[] _Strings = null;
		private int[] _Count = null;
		/// <summary>
		/// Number of filled slots and also the next free slot; slots at or beyond it hold null and
		/// 0.
		/// </summary>
		private int _Index = 0;

		private void ResetCollection()
		{
			// Clear also comes here, so fresh arrays replace the old ones instead of being wiped
			// in place.
			_Strings = new string[INT_MaxElementsCount];
			_Count = new int[INT_MaxElementsCount];
			_Index = 0;
		}

		public NameCountCollection()
		{
			ResetCollection();
		}

		/// <summary>
		/// Callers pass only indexes below _Index - 1, so index + 1 is always a filled slot.
		/// </summary>
		private void SwapElements(int index)
		{
			if ((index < 0) || (index >= _Index))
				return;
			string wkStr = _Strings[index]; _Strings[index] = _Strings[index + 1]; _Strings[index + 1] = wkStr;
			int    wkInt = _Count[index];   _Count[index]   = _Count[index + 1];   _Count[index + 1]   = wkInt;
		}

		/// <summary>
		/// Example: Add("a"), Add("b"), Add("a") leaves slot 0 = "a" with count 2, slot 1 = "b"
		/// with count 1, and _Index = 2.
		/// </summary>
		public void Add(string name)
		{
			int index = 0;
			if (!Contains(name))
			{
				if (_Index >= INT_MaxElementsCount)
					return;
				index = _Index++;
				_Count[index] = 1;
			}
			else
			{
				index = IndexOf(name);
				_Count[index]++;
			}
			_Strings[index] = name;
		}

		public bool Contains(string name)
		{
			// This scans all 32 slots, not just the filled ones; unfilled slots hold null.
			foreach (string element in _Strings)
			{
				if (element == name)
					return true;
			}
			return false;
		}

		public int IndexOf(string name)
		{
			for (int index = 0; index < _Strings.Length; ++index)
			{
				if (_Strings[index] == name)
					return index;
			}
			return INT_InvalidIndex;
		}

		public void Clear()
		{
			ResetCollection();
		}

		public string GetName()
		{
			if (_Index < 1)
				return string.Empty;
			return _Strings[0];
		}

		public int GetCount()
		{
			if (_Index < 1)
				return INT_InvalidIndex;
			return _Count[0];
		}

		/// <summary>
		/// The "index &gt;= _Index" check rejects index == Count, so unused slots are never
		/// read.
		/// </summary>
		public string GetName(int index)
		{
			if ((index < 0) || (index >= _Index))
				return string.Empty;
			return _Strings[index];
		}

		public int GetCount(int index)
		{
			if ((index < 0) || (index >= _Index))
				return INT_InvalidIndex;
			return _Count[index];
		}

		public int GetCount(string name)
		{
			int index = IndexOf(name);
			if (index == INT_InvalidIndex)
				return INT_InvalidIndex;
			return _Count[index];
		}

		public void SortByNameAscending()
		{
			// Each outer pass bubbles adjacent pairs, and string.Compare here is
			// culture-sensitive.
			for (int ctrOut = 0; ctrOut < _Index; ++ctrOut)
			{
				for (int ctrIn = 0; ctrIn < _Index - 1; ++ctrIn)
				{
					if (string.Compare(_Strings[ctrIn], _Strings[ctrIn + 1]) > 0)
						SwapElements(ctrIn);
				}
			}
		}

		public void SortByNameDescending()
		{
			for (int ctrOut = 0; ctrOut < _Index; ++ctrOut)
			{
				for (int ctrIn = 0; ctrIn < _Index - 1; ++ctrIn)
				{
					if (string.Compare(_Strings[ctrIn], _Strings[ctrIn + 1]) < 0)
						SwapElements(ctrIn);
				}
			}
		}

		public void SortByCountDescendent()
		{
			// Bubble sort needs only n - 1 passes to finish, which is why this outer bound is
			// _Index - 1.
			for (int ctrOut = 0; ctrOut < _Index - 1; ++ctrOut)
			{
				for (int ctrIn = 0; ctrIn < _Index - 1; ++ctrIn)
				{
					if (_Count[ctrIn] < _Count[ctrIn + 1])
						SwapElements(ctrIn);
				}
			}
		}

		public void SortByCountAscending()
		{
			for (int ctrOut = 0; ctrOut < _Index; ++ctrOut)
			{
				for (int ctrIn = 0; ctrIn < _Index - 1; ++ctrIn)
				{
					if (_Count[ctrIn] > _Count[ctrIn + 1])
						SwapElements(ctrIn);
				}
			}
		}

		public int Count
		{
			get
			{
				return _Index;
			}
		}

		public static int MaxElementsCount
		{
			get
			{
				return INT_MaxElementsCount;
			}
		}
	}
}
