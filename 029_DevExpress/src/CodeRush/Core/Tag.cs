using System;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// An element of an XML document built in code: a name, attributes, a text value and inner tags.
	/// ToString writes it as XML (attribute values and text escaped). Tags sort by their "name"
	/// attribute, then by their tag name.
	/// </summary>
	public class Tag : IComparable {
		readonly string _Name;
		readonly NameValueCollection _Attributes = new NameValueCollection();
		TagCollection _InnerTags;

		public Tag(string name) {
			_Name = name;
		}
		/// <summary>A tag with attributes given as "name=value;" pairs and a text value.</summary>
		public Tag(string name, string attributes, string value)
			: this(name) {
			if (!string.IsNullOrEmpty(attributes))
				foreach (string pair in attributes.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
					int equals = pair.IndexOf('=');
					if (equals > 0)
						_Attributes[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1);
				}
			Value = value;
		}

		public string Name { get { return _Name; } }
		public NameValueCollection Attributes { get { return _Attributes; } }
		public string Value { get; set; }
		public TagCollection InnerTags {
			get {
				if (_InnerTags == null)
					_InnerTags = new TagCollection();
				return _InnerTags;
			}
			set { _InnerTags = value; }
		}
		public bool HasInnerTags { get { return _InnerTags != null && _InnerTags.Count > 0; } }

		public int CompareTo(object obj) {
			Tag other = obj as Tag;
			if (other == null)
				return 1;
			int result = string.Compare(_Attributes["name"], other._Attributes["name"], StringComparison.OrdinalIgnoreCase);
			return result != 0 ? result : string.Compare(_Name, other._Name, StringComparison.OrdinalIgnoreCase);
		}

		void Write(XmlWriter writer) {
			writer.WriteStartElement(_Name);
			foreach (string key in _Attributes.AllKeys)
				writer.WriteAttributeString(key, _Attributes[key]);
			if (!string.IsNullOrEmpty(Value))
				writer.WriteString(Value);
			if (_InnerTags != null)
				foreach (Tag tag in _InnerTags)
					tag.Write(writer);
			writer.WriteEndElement();
		}
		public override string ToString() {
			StringBuilder xml = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };
			using (XmlWriter writer = XmlWriter.Create(xml, settings))
				Write(writer);
			return xml.ToString();
		}
	}
}
