using System.Xml;

namespace DevExpress.CodeRush.WPFUserControls {
	public static class XmlReaderEx {
		/// <summary>
		/// Reads forward from the current position, so a match at the current node is skipped; on
		/// false the reader ends up at end of input.
		/// </summary>
		public static bool SkipToProperty(this XmlTextReader reader, string name) {
			if(reader == null || string.IsNullOrEmpty(name))
				return false;
			while(true) {
				if(!reader.Read()) break;
				if(reader.NodeType == XmlNodeType.Element && reader.Name == name)
					return true;
			}
			return false;
		}
	}
}
