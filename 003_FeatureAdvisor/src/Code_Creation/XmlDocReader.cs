/*
 * Loads XML documentation files and finds member elements by their name attribute. XmlDocReader
 * parses one whole file when constructed and caches each successful lookup by member name.
 * XmlDocReaderCollection's indexer maps an assembly path to a reader. It tries the .xml file
 * beside the assembly, then an en subfolder, then a fixed folder under Program Files, and stores
 * the reader under the assembly's file name for reuse.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Code_Creation
{
    /// <summary>
    /// XmlDocReader extracts method and property names and documentation from assembly XML files
    /// </summary>
    public class XmlDocReader
    {
        private XmlDocument _XmlDocument;
        private Hashtable _Items;

        public XmlDocReader(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            _Items = new Hashtable();
            _XmlDocument = new XmlDocument();
            var reader = new XmlTextReader(fileName);
            try
            {
                // Clearing the resolver keeps the load from fetching external DTDs or entities.
                reader.XmlResolver = null;
                _XmlDocument.Load(reader);
            }
            finally
            {
                reader.Close();
            }
        }

        private XmlNode GetMemberDocTag(string memberName)
        {
            // Only hits are cached, so a name that found nothing is queried again on every call.
            if (_Items.Contains(memberName))
                return _Items[memberName] as XmlNode;
            try
            {
                // Any exception from the query, such as an XPath made invalid by a double quote in
                // memberName, is caught and yields null.
                var members = _XmlDocument.SelectNodes("doc/members/member[@name=\"" + memberName + "\"]");
                // Zero or duplicate matches both return null.
                if (members.Count == 1)
                {
                    var node = members.Item(0);
                    _Items[memberName] = node;
                    return node;                    
                }
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        public XmlNode GetXmlNode(string memberName)
        {
            return GetMemberDocTag(memberName);
        }
    }

    /// <summary>
    /// XmlDocReaderCollection gives access to multiple assembly XML files
    /// </summary>
    public class XmlDocReaderCollection : DictionaryBase
    {
        private const string XML = ".xml";

        public XmlDocReader this[string assembly]
        {
            get
            {
                var AssemblyFileName = Path.GetFileName(assembly);
                var FReader = Dictionary[AssemblyFileName] as XmlDocReader;
                if (FReader == null)
                {
                    var XmlFileName = Path.ChangeExtension(assembly, XML);
                    if (!File.Exists(XmlFileName))
                    {
                        XmlFileName = Path.ChangeExtension(Path.Combine(Path.Combine(Path.GetDirectoryName(assembly), "en"), AssemblyFileName), XML);
                        if (!File.Exists(XmlFileName))
                        {
                            // Only the file name of the last candidate is reused here.
                            XmlFileName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Reference Assemblies\Microsoft\Framework\.NETFramework\v4.0\" + Path.GetFileName(XmlFileName);
                            if (!File.Exists(XmlFileName))
                                return null;
                        }
                    }
                    FReader = new XmlDocReader(XmlFileName);
                    // The key drops the directory, so same-named assemblies in different folders
                    // share one reader.
                    Dictionary.Add(AssemblyFileName, FReader);
                }
                return FReader;
            }
        }
    }
}
