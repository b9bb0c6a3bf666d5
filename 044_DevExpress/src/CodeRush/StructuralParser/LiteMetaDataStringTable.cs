using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Deduplicates names for the binary cache, where each string is stored once and referred to by
	/// its index.
	/// </summary>
	class LiteMetaDataStringTable
	{
		Dictionary<string, int> _StringToIndex;
		List<string> _IndexToString;

		public LiteMetaDataStringTable()
		{
			_StringToIndex = new Dictionary<string, int>();
			_IndexToString = new List<string>();
		}

		/// <summary>
		/// Adds a string to the collection.
		/// </summary>
		/// <param name="value">The string to add. Can't be <c>null</c></param>
		/// <returns>The index the added string has in the collection.</returns>
		public int RegisterString(string value)
		{
			// The new index equals the old count, so indexes are dense from 0; the first string
			// gets 0 and the next gets 1.
			int result = _IndexToString.Count;
			_IndexToString.Add(value);
			// Dictionary.Add throws on a duplicate or null key; callers should use IndexOf to
			// avoid registering a string twice.
			_StringToIndex.Add(value, result);
			return result;
		}

		/// <summary>
		/// Gets an index for a string.
		/// </summary>
		/// <param name="value">The string to look for.</param>
		/// <returns>If <paramref name="value"/> is in the collection, returns the index of that string value. Otherwise, 
		/// adds the string, and returns its index in the collection.</returns>
		public int IndexOf(string value)
		{
			int index;
			if (_StringToIndex.TryGetValue(value, out index))
				return index;
			return RegisterString(value);
		}

		/// <summary>
		/// Returns the string at the given index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The string value at the given index.</returns>
		public string GetString(int index)
		{
			// An index that is out of range throws ArgumentOutOfRangeException.
			return _IndexToString[index];
		}

		/// <summary>
		/// Returns the amount of the strings in the collection.
		/// </summary>
		public int Count
		{
			get { return _IndexToString.Count; }
		}
	}
}
