using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	/// <summary>
	/// Adding one attribute (name="value") to an element's start tag: after its last attribute,
	/// or after its name when it has none. It can't be added when the element already has an
	/// attribute of that name (in any case).
	/// </summary>
	public class HtmlAttributeInsertion {
		readonly HtmlElement _Element;
		readonly string _Name;
		readonly string _Value;

		public HtmlAttributeInsertion(HtmlElement element, string name, string value) {
			_Element = element;
			_Name = name;
			_Value = value ?? string.Empty;
		}

		public bool CanInsert {
			get {
				if (_Element == null || string.IsNullOrEmpty(_Name))
					return false;
				foreach (HtmlAttribute attribute in _Element.Attributes)
					if (string.Equals(attribute.Name, _Name, System.StringComparison.OrdinalIgnoreCase))
						return false;
				return true;
			}
		}
		/// <summary>The text added: a space, then name="value".</summary>
		public string InsertionText {
			get { return string.Format(" {0}=\"{1}\"", _Name, _Value); }
		}
		public SourcePoint InsertionPoint {
			get {
				if (_Element == null)
					return SourcePoint.Empty;
				if (_Element.Attributes.Count > 0)
					return _Element.Attributes[_Element.Attributes.Count - 1].Range.End;
				return _Element.NameRange.End;
			}
		}
		/// <summary>Adds the attribute to the element's document; false when it can't be added there.</summary>
		public bool Insert() {
			if (!CanInsert || InsertionPoint.IsEmpty)
				return false;
			TextDocument document = _Element.Document as TextDocument;
			if (document == null && _Element.FileNode != null)
				document = DevExpress.CodeRush.Core.CodeRush.Documents.GetTextDocument(_Element.FileNode.Name);
			if (document == null)
				return false;
			document.InsertText(InsertionPoint, InsertionText);
			return true;
		}
	}
}
