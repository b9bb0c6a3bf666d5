/*
 * Stores a small per-install settings document, holding a product name and a list of auto-load
 * contexts, as PackageConfig.xml in an install folder, using XmlSerializer over the two public
 * fields. Serialize builds the XML in memory and hands the stream to a file-writing helper, and
 * DeSerialize reads it back. Both do nothing, or return null, when the folder path is empty or the
 * folder does not exist.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Security;
using System.Security.Permissions;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.VSCore {
    public class PackageConfig {
        const string STR_ConfigFile = "PackageConfig.xml";
        /// <summary>
        /// Returns an empty string when the path is null, empty or not an existing directory, and
        /// both callers treat that as a signal to stop.
        /// </summary>
        static string GetFileName(string installPath) {
            if (string.IsNullOrEmpty(installPath) || !Directory.Exists(installPath))
                return string.Empty;
            return Path.Combine(installPath, STR_ConfigFile);
        }
        public static void Serialize(PackageConfig document, string installPath) {
            string fileName = GetFileName(installPath);
            if (string.IsNullOrEmpty(fileName))
                return;
            // The permission demand sits outside the try, so a denied demand throws to the caller
            // instead of being logged.
            new FileIOPermission(FileIOPermissionAccess.Write, fileName).Demand();
            // Encoding.Unicode writes UTF-16 with a byte order mark, and the StreamReader in
            // DeSerialize detects the encoding from that mark.
            XmlTextWriter xmlWriter = new XmlTextWriter(new MemoryStream(), Encoding.Unicode);
            try {
                //Set up out desired output method.
                xmlWriter.Formatting = System.Xml.Formatting.Indented;
                //Start writing to our file.
                xmlWriter.WriteStartDocument();
                XmlSerializer ser = new XmlSerializer(typeof(PackageConfig));
                ser.Serialize(xmlWriter, document);
                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                DevExpress.ZenmeRix.IO.FileUtilities.WriteFile(fileName, xmlWriter.BaseStream);
            } catch (Exception ex) {
                Log.SendException(ex);
            } finally {
                xmlWriter.Close();
            }
        }
        public static PackageConfig DeSerialize(string installPath) {
            string fileName = GetFileName(installPath);
            if (string.IsNullOrEmpty(fileName))
                return null;
            new FileIOPermission(FileIOPermissionAccess.Read, fileName).Demand();
            if (!File.Exists(fileName))
                return null;
            try {

                using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read))
                using (TextReader reader = new StreamReader(fs)) {
                    XmlSerializer ser = new XmlSerializer(typeof(PackageConfig));
                    // A malformed file or a read error is logged and yields null, the same result
                    // as a missing file.
                    return ser.Deserialize(reader) as PackageConfig;
                }
            } catch (Exception ex) {
                Log.SendException(ex);
                return null;
            }
        }

        public List<string> AutoLoadContexts;
        public string ProductName;
    }
}
