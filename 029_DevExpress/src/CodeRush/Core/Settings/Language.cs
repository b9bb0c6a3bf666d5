/*
 * One language level of a settings page, holding its sections, which are created on first lookup
 * by name. Store writes a Language element with a Name attribute and nests each section's own
 * output inside it. Get ignores the reader and only makes an empty, named language for the list
 * indexer.
 */
using System.ComponentModel;
using System.Xml;
using DevExpress.CodeRush.Diagnostics.Core;
namespace DevExpress.CodeRush.Core.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Language : ISettingNode {
		private string _Name;
		private ISettingNodeList<Section> _Sections;
		
		public Language() {}
		public Language(string name) {
			_Name = name;
		}
		public ISettingNodeList<Section> Sections {
			get {
				if(_Sections == null) {
					_Sections = new ISettingNodeList<Section>();
				}
				return _Sections;
			}
		}
		public void Store(XmlTextWriter writer) {
			writer.WriteStartElement("Language");
			writer.WriteAttributeString("Name", _Name);
			foreach (Section section in Sections) {
				section.Store(writer);
			}
			writer.WriteEndElement();
		}
		public ISettingNode Get(XmlReader reader, string name) {
			return new Language(name);
		}
		public string Name {
			get { return _Name; } 
			set { _Name = value; } 
		}
	}
}
