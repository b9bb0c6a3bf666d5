/*
 * One section of a language, holding its settings, which are created on first lookup by name.
 * Store writes a Section element with a Name attribute and then each setting's Option element. Get
 * ignores the reader and returns an empty, named section for the list indexer.
 */
using System.ComponentModel;
using System.Xml;
using DevExpress.CodeRush.Diagnostics.Core;
namespace DevExpress.CodeRush.Core.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Section : ISettingNode {
		private string _Name;
		private ISettingNodeList<Setting> _Settings;

		public Section() {}
		public Section(string name) {
			_Name = name;
		}
		public ISettingNodeList<Setting> Settings {
			get {
				if(_Settings == null) {
					_Settings = new ISettingNodeList<Setting>();
				}
				return _Settings;
			}
		}
		public void Store(XmlTextWriter writer) {
			writer.WriteStartElement("Section");
			writer.WriteAttributeString("Name", _Name);
			foreach(Setting setting in Settings)
				setting.Store(writer);
			writer.WriteEndElement();
		}
		public ISettingNode Get(XmlReader reader, string name) {
			return new Section(name);
		}
		public string Name {
			get { return _Name; } 
			set { _Name = value; } 
		}
	}
}
