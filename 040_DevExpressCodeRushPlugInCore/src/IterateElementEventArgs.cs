/*
 * Pairs a language element, fixed at construction, with a CanIterate flag that any code holding
 * these args can read or change.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore {
	public class IterateElementEventArgs {
		LanguageElement _Element;
		bool _CanIterate;
		public IterateElementEventArgs(LanguageElement element, bool canIterate) {
			_Element = element;
			_CanIterate = canIterate;
		}
		/// <summary>
		/// With only an element given, CanIterate starts out false.
		/// </summary>
		public IterateElementEventArgs(LanguageElement element)
			: this(element, false) {
		}
		public LanguageElement Element {
			get { return _Element; }
		}
		public bool CanIterate {
			get { return _CanIterate; }
			set { _CanIterate = value; }
		}
	}
}
