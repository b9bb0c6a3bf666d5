/*
 * Maps strings to consecutive indexes starting at 0 and back again, storing interned copies. The
 * writer and reader each hold one, and both rely on strings being registered in the same order.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser {
	internal class LiteStringTable {
		Dictionary<string, int> _StringToIndex;
		List<string> _IndexToString;
		int _Index = -1;

		public LiteStringTable() {
			_StringToIndex = new Dictionary<string, int>();
			_IndexToString = new List<string>();
		}

		public int RegisterString(string value) {
			_Index++;
			string internedValue = GlobalStringStorage.Intern(value);
			// Dictionary.Add throws on a duplicate string; IndexOf registers only absent strings.
			// For example, registering "a" and then "b" gives indexes 0 and 1 and a Count of 2.
			_StringToIndex.Add(internedValue, _Index);
			_IndexToString.Add(internedValue);
			return _Index;
		}

		public int IndexOf(string value) {
			if (value == null)
				return -1;
			int result;
			if (_StringToIndex.TryGetValue(value, out result))
				return result;
			return RegisterString(value);
		}

		public string GetString(int index) {
			if (index == -1)
				return null;
			return _IndexToString[index];
		}

		public int Count { get { return (_Index + 1); } }
	}
}
