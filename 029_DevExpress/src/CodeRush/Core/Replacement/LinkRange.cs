/*
 * Holds a range and its link text, optionally with the linked-identifier list it belongs to; the
 * two-argument constructor leaves the list null.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class LinkRange {
		private ILinkedIdentifierList _List;
		private SourceRange _Range;
		private string _LinkText;

		public LinkRange(SourceRange range, string linkText)
			: this(null, range, linkText) {
		}
		public LinkRange(ILinkedIdentifierList list, SourceRange range, string linkText) {
			_List = list;
			_Range = range;
			_LinkText = linkText;
		}

		public ILinkedIdentifierList List {
			get { return _List; }
			set { _List = value; }
		}
		public SourceRange Range {
			get { return _Range; }
			set { _Range = value; }
		}
		public string LinkText {
			get { return _LinkText; }
			set { _LinkText = value; }
		}
	}
}
