/*
 * A single named option value. Store writes it as an Option element with Name and Value
 * attributes, using Convert.ToString and an empty string for null. Pages read back from XML
 * therefore hold string values, even where the value was an int when it was stored.
 */
using System;
using System.ComponentModel;
using System.Xml;
namespace DevExpress.CodeRush.Core.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Setting : ISettingNode {
		private string _Name;
		private object _Value;
		
		public Setting() {}
		public Setting(string name, object value) {
			_Name = name;
			_Value = value;
		}
		public object Value {
			get { return _Value; }
			set {
				// The == on object compares references, so only assigning the same instance is
				// skipped.
				if (_Value == value)
					return;
				_Value = value;
			}
		}
		public void Store(XmlTextWriter writer) {
			string value = _Value == null ? string.Empty : Convert.ToString(_Value);
			writer.WriteStartElement("Option");
			writer.WriteAttributeString("Name", _Name);
			writer.WriteAttributeString("Value", value);
			writer.WriteEndElement();
		}
		public ISettingNode Get(XmlReader reader, string name) {
			return new Setting(name, null);
		}
		public string Name { get { return _Name; } set { _Name = value; } }
	}
}
