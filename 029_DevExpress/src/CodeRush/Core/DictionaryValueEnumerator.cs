using System.Collections;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Walks a dictionary's values, leaving its keys out.
	/// </summary>
	internal class DictionaryValueEnumerator : IEnumerator {
		readonly IDictionaryEnumerator _Enumerator;

		public DictionaryValueEnumerator(IDictionaryEnumerator enumerator) {
			_Enumerator = enumerator;
		}
		public object Current {
			get { return _Enumerator.Value; }
		}
		public bool MoveNext() {
			return _Enumerator.MoveNext();
		}
		public void Reset() {
			_Enumerator.Reset();
		}
	}
}
