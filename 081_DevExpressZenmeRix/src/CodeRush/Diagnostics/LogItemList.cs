namespace DevExpress.CodeRush.Diagnostics {
	using System.ComponentModel;
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// The master log's messages, oldest first; a bound grid follows its changes. It is saved to
	/// and read back from an XML log file (*.dxlog).
	/// </summary>
	[XmlRoot("log")]
	public class LogItemList : BindingList<LogItem> {
		static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(LogItemList));

		public void SaveToXmlFile(string fileName) {
			LogItemList copy = new LogItemList();
			lock (this)
				foreach (LogItem item in this)
					copy.Add(item);
			using (StreamWriter writer = new StreamWriter(fileName))
				_Serializer.Serialize(writer, copy);
		}
		public static LogItemList FromXml(string fileName) {
			using (StreamReader reader = new StreamReader(fileName))
				return (LogItemList)_Serializer.Deserialize(reader);
		}
	}
}
