/*
 * Presents an IList<uint> that reports Count 0 and IsReadOnly true, while every other member
 * throws InvalidOperationException, including both GetEnumerator methods, Contains and CopyTo.
 * Callers must test Count before using it in any other way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal class EmptyUintList : IList<uint>, ICollection<uint>, IEnumerable<uint>, IEnumerable
	{
		public int IndexOf(uint item)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		public void Insert(int index, uint item)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		public void RemoveAt(int index)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		/// <summary>
		/// Both accessors throw InvalidOperationException for every index, not
		/// ArgumentOutOfRangeException.
		/// </summary>
		public uint this[int index]
		{
			get
			{
				throw new InvalidOperationException("This method is not allowed in EmptyUintList");
			}
			set
			{
				throw new InvalidOperationException("This method is not allowed in EmptyUintList");
			}
		}
		public void Add(uint item)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		public void Clear()
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		public bool Contains(uint item)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		public void CopyTo(uint[] array, int arrayIndex)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		/// <summary>
		/// Count and IsReadOnly are the only members that answer without throwing, so Count is the
		/// way to detect emptiness.
		/// </summary>
		public int Count
		{
			get
			{
				return 0;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}
		public bool Remove(uint item)
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		/// <summary>
		/// Enumeration throws instead of yielding nothing, so a foreach over this list fails rather
		/// than running zero times.
		/// </summary>
		public IEnumerator<uint> GetEnumerator()
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			throw new InvalidOperationException("This method is not allowed in EmptyUintList");
		}
	}
}
