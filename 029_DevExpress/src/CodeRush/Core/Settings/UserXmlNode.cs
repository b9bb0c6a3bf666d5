/*
 * Pairs the Name attribute of a UserXmlData block with the element holding its captured child XML.
 */
using System.Xml;

namespace DevExpress.CodeRush.Core.Settings {
	class UserXmlNode {
		private string _Name;
		private XmlNode _Data;
		public UserXmlNode(string name, XmlNode data) {
			_Name = name;
			_Data = data;
		}
		public string Name { get { return _Name; } }
		public XmlNode Data { get { return _Data; } }
	}
}
