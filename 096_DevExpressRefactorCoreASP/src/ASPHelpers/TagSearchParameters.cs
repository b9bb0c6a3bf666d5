using System;

using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	/// <summary>
	/// What a tag search looks for: a kind of tag, a tag name, an id, and an attribute by name and
	/// value. An empty string (or HtmlElementType.Unknown) filters nothing; names compare without
	/// case, as HTML does, and values exactly.
	/// </summary>
	public class TagSearchParameters {
		private const string STR_Id = "id";
		private bool _FilterByType;
		private HtmlElementType _Type;
		private string _Name;
		private string _ID;
		private string _AttributeName;
		private string _AttributeValue;

		public TagSearchParameters(HtmlElementType type, string name, string id, string attributeName, string attributeValue)
			: this(name, id, attributeName, attributeValue) {
			_Type = type;
			_FilterByType = type != HtmlElementType.Unknown;
		}
		public TagSearchParameters(string name, string id, string attributeName, string attributeValue) {
			_Name = name ?? string.Empty;
			_ID = id ?? string.Empty;
			_AttributeName = attributeName ?? string.Empty;
			_AttributeValue = attributeValue ?? string.Empty;
		}

		public bool Match(HtmlElement element) {
			if (element == null)
				return false;
			if (_FilterByType && element.HtmlElementType != _Type)
				return false;
			if (_Name.Length > 0 && !string.Equals(element.Name, _Name, StringComparison.OrdinalIgnoreCase))
				return false;
			if (_ID.Length > 0) {
				HtmlAttribute id = AttributeHelper.GetAttributeWithSpecificName(element, STR_Id);
				if (id == null || id.Value != _ID)
					return false;
			}
			if (_AttributeName.Length > 0) {
				HtmlAttribute attribute = AttributeHelper.GetAttributeWithSpecificName(element, _AttributeName);
				if (attribute == null)
					return false;
				if (_AttributeValue.Length > 0 && attribute.Value != _AttributeValue)
					return false;
			}
			return true;
		}
	}
}
