using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DevExpress.CodeRush.Core
{
	public sealed class SerializationServices : Service
	{
		public SerializationServices() {}

    protected override internal string Name
    {
      get { return "Serialization"; }
    }

		private void ReplaceFile(string sourceFileName, string destFileName)
		{
            if (File.Exists(destFileName))
                File.Delete(destFileName);
            string directoryName = Path.GetDirectoryName(destFileName);
            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);
            File.Move(sourceFileName, destFileName);
		}

		private object LoadFromFile(string fileName, System.Runtime.Serialization.SerializationBinder serializationBinder)
		{
            object result = null;
			if (!File.Exists(fileName))
				fileName = Path.ChangeExtension(fileName, ".xml");
			if (File.Exists(fileName))
			{
				bool loadFromXML = Path.GetExtension(fileName) == ".xml";
				if (loadFromXML)
					result = LoadFromXmlFile(fileName, serializationBinder);
				else
        {
          try
          {
            result = LoadFromBinaryFile(fileName, serializationBinder);
            if (result == null && System.IO.File.Exists(System.IO.Path.ChangeExtension(fileName, ".xml")))
              result = LoadFromXmlFile(System.IO.Path.ChangeExtension(fileName, ".xml"), serializationBinder);
          }
          catch (Exception E)
          {
            fileName = System.IO.Path.ChangeExtension(fileName, ".xml");
            if (System.IO.File.Exists(fileName))
              result = LoadFromFile(fileName, serializationBinder);
            else               
              throw E;
          }
        }
			}
			return result;
		}

		private void SaveToFile(object obj, string fileName)
		{
			string directoryName = Path.GetDirectoryName(fileName);
			if (directoryName.Length == 0 || !Directory.Exists(directoryName))
				Directory.CreateDirectory(directoryName);
			SaveToBinaryFile(obj, fileName);
			SaveToXMLFile(obj, Path.ChangeExtension(fileName, ".xml"));
		}

		/// <summary>
		/// (Deprecated) Loads an object from an arbitrary location.
		/// </summary>
		/// <param name="fileName">The path to the file where the load should occur.</param>
		public object SmartLoad(string fileName)
		{
			return SmartLoad(fileName, null);
		}

		/// <summary>
		/// (Deprecated) Loads an object from an arbitrary location, specifying a custom serializationBinder to resolve incoming Assembly Versions.
		/// </summary>
		/// <param name="fileName">The path to the file where the load should occur.</param>
		/// <param name="serializationBinder">A class that implements SerializationBinder.</param>
		public object SmartLoad(string fileName, System.Runtime.Serialization.SerializationBinder serializationBinder)
		{
            // Make sure the path is rooted, and deal with it if it's not
			string realFileName = Path.IsPathRooted(fileName) ? fileName : CodeRush.Options.Paths.GetSettingsReadPath(fileName);
			return LoadFromFile(realFileName, serializationBinder);
		}

        private static bool IsSoapSerialization(string realFileName)
        {
            using (FileStream stream = File.OpenRead(realFileName))
            {
                byte[] bytes = new byte[5];
                stream.Read(bytes, 0, bytes.Length);
                return Encoding.ASCII.GetString(bytes) == @"<SOAP";
            }
        }

        /// <summary>
        /// Loads an object from disk. The object must be serialized using XmlSerializer.
        /// </summary>
        /// <param name="fileName">The path to the file where the load should occur.</param>
        /// <param name="type">Type of object to load.</param>
        /// <param name="serializationBinder">A class that implements SerializationBinder.</param>
        public object SmartLoadXml(string fileName, Type type, System.Runtime.Serialization.SerializationBinder serializationBinder)
        {
            string realFileName = Path.IsPathRooted(fileName) ? fileName : CodeRush.Options.Paths.GetSettingsReadPath(fileName); // Make sure the path is rooted, and deal with it if it's not
            if (!File.Exists(realFileName))
                return null;
            if (IsSoapSerialization(realFileName))
                return LoadFromFile(realFileName, serializationBinder);  // Load using old method
            try
            {
                return DeserializeXml(realFileName, type);
            }
            catch (Exception exception)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(String.Format("Problem loading and deserializing from XML: {0}", fileName), exception);
                return null;
            }
        }
        
		/// <summary>
		/// Saves an object to an arbitrary location.
		/// </summary>
		/// <param name="obj">The object to save.</param>
		/// <param name="fileName">The path to the file where the save should occur.</param>
		public void SmartSave(object obj, string fileName)
		{
			string realFileName = Path.IsPathRooted(fileName) ? fileName : CodeRush.Options.Paths.GetSettingsWritePath(fileName);  // Make sure the path is rooted, and deal with it if it's not
			SaveToFile(obj, realFileName);
		}

		/// <summary>
		/// Saves an object to disk using the XmlSerializer and a standard .Net XML format. Provides useful feedback on failure.
		/// Saved XML can be loaded with SmartLoadXml. Saved file is always version independant.
		/// </summary>
		/// <param name="obj">The object to save.</param>
		/// <param name="fileName">The path to the file where the save should occur.</param>
		public void SmartSaveXml(object obj, string fileName)
		{
			string realFileName = Path.IsPathRooted(fileName) ? fileName : CodeRush.Options.Paths.GetSettingsWritePath(fileName);  // Make sure the path is rooted, and deal with it if it's not
			string directoryName = Path.GetDirectoryName(realFileName);
			if (!Directory.Exists(directoryName))
				Directory.CreateDirectory(directoryName);
            try
            {
                SerializeXml(realFileName, obj);
            }
            catch (Exception exception)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(String.Format("Problem serializing to XML and saving: {0}", realFileName), exception);
                FrmErrorSavingSettings.ShowError(realFileName, obj, SettingsFileType.SMARTXML, exception);
            }
		}

		/// <summary>
		/// Loads a serialized XML object from disk.
		/// </summary>
		/// <param name="fileName">Path to source file.</param>
		public object LoadFromXmlFile(string fileName)
		{
			return LoadFromXmlFile(fileName, null);
		}

		/// <summary>
		/// Loads a serialized XML object from disk, specifying a custom serializationBinder to resolve incoming Assembly Versions.
		/// </summary>
		/// <param name="fileName">Path to source file.</param>
		/// <param name="serializationBinder">A class that implements SerializationBinder.</param>
		public object LoadFromXmlFile(string fileName, System.Runtime.Serialization.SerializationBinder serializationBinder)
		{
            if (!File.Exists(fileName))
                return null;
            try
            {
                using (FileStream fileStream = File.OpenRead(fileName))
                {
                    System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    if (serializationBinder != null)
                        formatter.Binder = serializationBinder;
                    return formatter.Deserialize(fileStream);
                }
            }
            catch (Exception exception)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(String.Format("Problem loading and deserializing from XML: {0}", fileName), exception);
                return null;
            }
		}

		/// <summary>
		/// Loads a serialized binary object from disk.
		/// </summary>
		/// <param name="fileName">Path to source file.</param>
		public object LoadFromBinaryFile(string fileName)
		{
			return LoadFromBinaryFile(fileName, null);
		}

		/// <summary>
		/// Loads a serialized binary object from disk, specifying a custom serializationBinder to resolve incoming Assembly Versions.
		/// </summary>
		/// <param name="fileName">Path to source file.</param>
		/// <param name="serializationBinder">A class that implements SerializationBinder.</param>
		public object LoadFromBinaryFile(string fileName, System.Runtime.Serialization.SerializationBinder serializationBinder)
		{
            if (!File.Exists(fileName))
                return null;
            try
            {
                using (FileStream fileStream = File.OpenRead(fileName))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    if (serializationBinder != null)
                        formatter.Binder = serializationBinder;
                    return formatter.Deserialize(fileStream);
                }
            }
            catch (Exception exception)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(String.Format("Problem loading and deserializing from binary: {0}", fileName), exception);
                return null;
            }
		}

		/// <summary>
		/// Saves an object to an XML file using the .Net managed serializer, useful for object graphs that will be manipulated by developers.
		/// </summary>
		/// <param name="obj">The object to save.</param>
		/// <param name="fileName">The path to the file where the save should occur.</param>
		public void SaveToXMLFile(object obj, string fileName)
		{
            string tempFileName = null;
            try
            {
                tempFileName = Path.GetTempFileName();
                using (FileStream fileStream = File.Create(tempFileName))
                {
                    System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    formatter.Serialize(fileStream, obj);
                }
                ReplaceFile(tempFileName, fileName);
            }
            catch (Exception exception)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(String.Format("Problem serializing to XML and saving: {0}", fileName), exception);
                FrmErrorSavingSettings.ShowError(fileName, obj, SettingsFileType.XML, exception);
                if (tempFileName != null && File.Exists(tempFileName))
                    File.Delete(tempFileName);
            }
		}

		/// <summary>
		/// Saves an object to a binary file for speed with the .Net managed serializer, not for manual editing.
		/// </summary>
		/// <param name="obj">The object to save.</param>
		/// <param name="fileName">The path to the file where the save should occur.</param>
		public void SaveToBinaryFile(object obj, string fileName)
		{
            string tempFileName = null;
            try
            {
                tempFileName = Path.GetTempFileName();
                using (FileStream fileStream = File.Create(tempFileName))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    formatter.Serialize(fileStream, obj);
                }
                ReplaceFile(tempFileName, fileName);
            }
            catch (Exception exception)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(String.Format("Problem serializing to binary and saving: '{0}'", fileName), exception);
                FrmErrorSavingSettings.ShowError(fileName, obj, SettingsFileType.BIN, exception);
                if (tempFileName != null && File.Exists(tempFileName))
                    File.Delete(tempFileName);
            }
		}

        public static XmlWriterSettings CreateXmlWriterSettings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true; // default: false 
            settings.IndentChars = "  "; // default: "  "
            settings.NewLineChars = "\r\n"; // default: \r\n
            return settings;
        }

        public static void SerializeXml(XmlWriter xmlWriter, object obj, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            serializer.Serialize(xmlWriter, obj);
        }

        public static void SerializeXml(Stream outputStream, object obj, Type type)
        {
            using (XmlWriter writer = XmlWriter.Create(outputStream, CreateXmlWriterSettings()))
            {
                SerializeXml(writer, obj, type);
            }
        }

        public static void SerializeXml(string outputFile, object obj, Type type)
        {
            using (XmlWriter writer = XmlWriter.Create(outputFile, CreateXmlWriterSettings()))
            {
                SerializeXml(writer, obj, type);
            }
        }
        
        public static void SerializeXml(XmlWriter xmlWriter, object obj)
        {
            SerializeXml(xmlWriter, obj, obj.GetType());
        }

        public static void SerializeXml(Stream outputStream, object obj)
        {
            SerializeXml(outputStream, obj, obj.GetType());
        }

        public static void SerializeXml(string outputFile, object obj)
        {
            SerializeXml(outputFile, obj, obj.GetType());
        }

        public static object DeserializeXml(XmlReader xmlReader, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            return serializer.Deserialize(xmlReader);
        }

        public static object DeserializeXml(Stream inputStream, Type type)
        {
            using (XmlTextReader reader = new XmlTextReader(inputStream))
            {
                reader.XmlResolver = null;
                return DeserializeXml(reader, type);
            }
        }

        public static object DeserializeXml(string inputFile, Type type)
        {
            using (XmlTextReader reader = new XmlTextReader(inputFile))
            {
                reader.XmlResolver = null;
                return DeserializeXml(reader, type);
            }
        }
    }
}
