/*
 * Builds and queries .resx-style XML: it adds a named string entry under the document's "root"
 * element, finds child elements and attributes by name, loads a resource file into an XmlDocument,
 * and turns arbitrary text into an identifier-like resource name. ProcessResourceName is the core
 * of naming. It camel-cases the text, marks digits that follow a "{", truncates to 42 characters
 * and substitutes "ResourceEntry" when nothing usable remains. When a document is supplied,
 * GetUniqueResName collects every existing "data" name recursively and GetUniqueName appends the
 * first free number.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio.Services
{
    public sealed class ResXHelper
    {
        /// <summary>
        /// Element and attribute names used both to build and to search resx XML; every comparison
        /// against them is an exact, case-sensitive match on the node's qualified name.
        /// </summary>
        const string STR_Root = "root";
        const string STR_Data = "data";
        const string STR_Name = "name";
        const string STR_Value = "value";
        const string STR_Comment = "comment";
        const string STR_Preserve = "preserve";
        const string STR_Xmlspace = "xml:space";

        /// <summary>
        /// Every member is static, so the private constructor only prevents instances from being
        /// created.
        /// </summary>
        ResXHelper()
        {
        }

        /// <summary>
        /// Modifies resDoc in place and returns the whole document serialized as indented XML, or
        /// an empty string when the document, name or value is missing or no "root" element exists.
        /// The name is not checked against existing entries, so a duplicate name produces a second
        /// "data" element.
        /// </summary>
        public static string AddStringResourceToXml(XmlDocument resDoc, string resName, string resValue, string resDescription)
        {
            if (resDoc == null || string.IsNullOrEmpty(resName) || string.IsNullOrEmpty(resValue))
            {
                return string.Empty;
            }
            // Only the document's direct children are searched, so "root" must be the document
            // element rather than a nested node.
            XmlNode root = FindXMLChildByName(resDoc, STR_Root);
            if (root == null)
            {
                return string.Empty;
            }
            XmlNode dataNode = resDoc.CreateNode(XmlNodeType.Element, STR_Data, string.Empty);
            XmlAttribute attrName = resDoc.CreateNode(XmlNodeType.Attribute, STR_Name, string.Empty) as XmlAttribute;
            XmlAttribute attrSpace = resDoc.CreateNode(XmlNodeType.Attribute, STR_Xmlspace, string.Empty) as XmlAttribute;
            attrName.Value = resName;
            attrSpace.Value = STR_Preserve;
            dataNode.Attributes.Append(attrName);
            dataNode.Attributes.Append(attrSpace);
            // The new element is attached before its children are added; the value element is
            // appended first and the optional comment second, matching the resx layout of value
            // followed by comment.
            root.AppendChild(dataNode);
            XmlNode node11 = resDoc.CreateNode(XmlNodeType.Element, STR_Value, string.Empty);
            node11.InnerText = resValue;
            XmlNode node12 = null;
            // An empty or null description produces no comment element at all rather than an empty
            // one.
            if (!string.IsNullOrEmpty(resDescription))
            {
                node12 = resDoc.CreateNode(XmlNodeType.Element, STR_Comment, string.Empty);
                node12.InnerText = resDescription;
            }
            dataNode.AppendChild(node11);
            if (node12 != null)
            {
                dataNode.AppendChild(node12);
            }
            // The writers are disposed before the builder is read, so all buffered output has been
            // flushed into strBuilder by the time ToString runs.
            StringBuilder strBuilder = new StringBuilder();
            using (System.IO.StringWriter stringWritter = new System.IO.StringWriter(strBuilder))
            {
                using (XmlTextWriter writer = new XmlTextWriter(stringWritter))
                {
                    writer.Formatting = Formatting.Indented;
                    resDoc.WriteTo(writer);
                }
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// Applies the same argument checks plus a non-null resProjectItem, then delegates the XML
        /// work to AddStringResourceToXml.
        /// </summary>
        public static string AddStringResource(ProjectItem resProjectItem, XmlDocument resDoc, string resName, string resValue, string resDescription)
        {
            if (resProjectItem == null || resDoc == null || string.IsNullOrEmpty(resName) || string.IsNullOrEmpty(resValue))
            {
                return string.Empty;
            }
            return AddStringResourceToXml(resDoc, resName, resValue, resDescription);
        }
        /// <summary>
        /// Searches only the immediate children of node and returns the first one whose Name equals
        /// name, or null.
        /// </summary>
        public static XmlNode FindXMLChildByName(XmlNode node, string name)
        {
            if (node == null || name == null)
            {
                return null;
            }
            return FindXMLChildByName(node.ChildNodes, name);
        }
        /// <summary>
        /// Linear scan that returns the first match in document order; an empty name returns null
        /// rather than matching anything.
        /// </summary>
        public static XmlNode FindXMLChildByName(XmlNodeList scope, string name)
        {
            if (scope == null || String.IsNullOrEmpty(name))
            {
                return null;
            }
            for (int i = 0; i < scope.Count; i++)
            {
                XmlNode node = scope[i];
                if (node.Name == name)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first node named nodeName whose attribute attrName has exactly attrValue;
        /// for example, nodeName "data", attrName "name" and attrValue "Title" finds that resource
        /// entry. Nodes without the attribute are skipped.
        /// </summary>
        public static XmlNode FindXMLChild(XmlNodeList scope, string nodeName, string attrName, string attrValue)
        {
            if (scope == null || string.IsNullOrEmpty(nodeName) || string.IsNullOrEmpty(attrName) || string.IsNullOrEmpty(attrValue))
            {
                return null;
            }
            for (int i = 0; i < scope.Count; i++)
            {
                XmlNode node = scope[i];
                if (node.Name == nodeName)
                {
                    XmlAttribute attribute = FindXMLAttrByName(node.Attributes, attrName);
                    if (attribute != null && attribute.Value == attrValue)
                    {
                        return node;
                    }
                }
            }
            return null;
        }
        public static XmlAttribute FindXMLAttrByName(XmlAttributeCollection scope, string attrName)
        {
            if (scope == null || string.IsNullOrEmpty(attrName))
            {
                return null;
            }
            for (int i = 0; i < scope.Count; i++)
            {
                XmlAttribute attribute = scope[i];
                if (attribute.Name == attrName)
                {
                    return attribute;
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the whole file into memory and closes the stream before returning, so the returned
        /// document does not hold the file open; a missing file makes File.OpenRead throw.
        /// </summary>
        public static XmlDocument LoadResourceXmlDocument(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            using (System.IO.FileStream fs = System.IO.File.OpenRead(filePath))
            {
                XmlDocument resDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // during Load.
                resDoc.XmlResolver = null;
                resDoc.Load(fs);
                return resDoc;
            }
        }
        /// <summary>
        /// An empty input falls back to "ResourceEntry" before cleaning, and the result is made
        /// unique against resDoc when one is given.
        /// </summary>
        public static string GetResourceName(XmlDocument resDoc, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "ResourceEntry";
            }
            return ProcessResourceName(name, resDoc);
        }
        /// <summary>
        /// Depth-first walk over all descendants, so "data" elements at any depth are collected,
        /// not just those under root; entries without a "name" attribute are ignored and duplicates
        /// are added as many times as they occur.
        /// </summary>
        public static void GetResourceNames(ArrayList list, XmlNode node)
        {
            if (list == null || node == null)
            {
                return;
            }
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode n = node.ChildNodes[i];
                if (n.Name == STR_Data)
                {
                    XmlAttribute attribute = n.Attributes[STR_Name];
                    if (attribute != null)
                    {
                        list.Add(attribute.Value);
                    }
                }
                GetResourceNames(list, n);
            }
        }
        /// <summary>
        /// Tries baseName, then baseName1, baseName2 and so on, until no list entry's ToString
        /// equals the candidate. With baseName "Title" and a list holding "Title" and "Title1", the
        /// loop checks "Title", then "Title1", and returns "Title2". An empty list returns baseName
        /// unchanged.
        /// </summary>
        public static string GetUniqueName(string baseName, IList list)
        {
            int iii = 0;
            string result = baseName;
            while (true)
            {
                bool match = false;
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].ToString() == result)
                    {
                        match = true;
                        break;
                    }
                }
                if (match)
                {
                    iii++;
                }
                else
                {
                    break;
                }
                result = baseName + iii.ToString();
            }
            return result;
        }
        /// <summary>
        /// A null name yields an empty string, and a null document skips the uniqueness check and
        /// returns the name as given.
        /// </summary>
        public static string GetUniqueResName(XmlDocument resDoc, string name)
        {
            if (name == null)
            {
                return string.Empty;
            }
            if (resDoc == null)
            {
                return name;
            }
            ArrayList list = new ArrayList();
            GetResourceNames(list, resDoc);
            return GetUniqueName(name, list);
        }
        /// <summary>
        /// Keeps letters and digits, with a letter required first. A skipped character upper-cases
        /// the next kept one, and a digit after "{" gets an "X" prefix. For "Value {0} items", the
        /// space and brace set the upper-case flag, "0" becomes "X0" and "i" becomes "I", giving
        /// "ValueX0Items". For "{0}", the digit cannot start the name, so the second branch appends
        /// "X0" directly.
        /// </summary>
        public static string ProcessResourceName(string name, XmlDocument resDoc = null)
        {
            StringBuilder builder = new StringBuilder();
            bool subUpper = false;
            bool bracePassed = false;
            for (int i = 0; i <= name.Length - 1; i++)
            {
                char ch = name[i];
                if (builder.Length == 0 ? char.IsLetter(ch) : char.IsLetterOrDigit(ch))
                {
                    if (subUpper)
                    {
                        ch = char.ToUpper(ch);
                    }
                    if (bracePassed && char.IsDigit(ch))
                    {
                        builder.Append("X");
                    }
                    builder.Append(ch);
                    subUpper = false;
                    bracePassed = false;
                    continue;
                }
                // Reached when the digit cannot be kept normally because nothing has been appended
                // yet; the "X" prefix gives the name a legal letter start. bracePassed is not
                // cleared here.
                if (bracePassed && char.IsDigit(ch))
                {
                    builder.Append("X");
                    builder.Append(ch);
                }
                subUpper = true;
                if (ch == '{')
                {
                    bracePassed = true;
                }
            }
            // Truncation happens before the uniqueness step, so a numeric suffix from
            // GetUniqueName can push the final name past 42 characters.
            if (builder.Length > 42)
            {
                builder = builder.Remove(42, builder.Length - 42);
            }
            var str = builder.ToString();
            if (string.IsNullOrEmpty(str))
            {
                str = "ResourceEntry";
            }
            if (resDoc == null)
            {
                return str;
            }
            return GetUniqueResName(resDoc, str);
        }
    }
}
