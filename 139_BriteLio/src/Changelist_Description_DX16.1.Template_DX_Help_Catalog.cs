/*
 * Turns XML documentation files into trees of Tag objects and pairs help providers or entries with
 * their HTML files. XmlDocReaderCollection maps an assembly path to a cached XmlDocReader, looking
 * for an .xml file with the same name beside the assembly and then in the install folder.
 * XmlDocReader loads that file once. Each indexer lookup finds the one member element whose name
 * matches, converts its summary, returns and param children into tags, and caches the result.
 * XmlDocToSubTags walks child nodes and offers each one to the Process handlers, each of which
 * acts only on its own node name. TagAttributes keeps a tag's attributes in insertion order.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.StructuralParser;
using XmlNode = System.Xml.XmlNode;

namespace BriteLio
{
	/// <summary>
	/// Holds either a tutorial page provider or a user guide entry, with an optional order and
	/// hint.
	/// </summary>
	public class UserGuideWrapper
	{
		private DevExpress.CodeRush.Extensions.TutorialPageProvider _Provider;
		private UserGuideEntry _Entry;
		private string _Hint;
		/// <summary>
		/// -1 means no order was given; only the two-argument entry constructor sets it.
		/// </summary>
		private int _Order = -1;

		public UserGuideWrapper(DevExpress.CodeRush.Extensions.TutorialPageProvider aProvider)
		{
			this._Provider = aProvider;
		}
		public UserGuideWrapper(UserGuideEntry aEntry)
		{
			this._Entry = aEntry;
		}
		public UserGuideWrapper(UserGuideEntry aEntry, int order)
		{
			this._Entry = aEntry;
			this._Order = order;
		}
		public DevExpress.CodeRush.Extensions.TutorialPageProvider Provider
		{
			get
			{
				return this._Provider;
			}
			set
			{
				this._Provider = value;
			}
		}
		public UserGuideEntry Entry
		{
			get
			{
				return this._Entry;
			}
			set
			{
				this._Entry = value;
			}
		}
		public int Order
		{
			get
			{
				return this._Order;
			}
		}
		public string Hint
		{
			get
			{
				return this._Hint;
			}
			set
			{
				this._Hint = value;
			}
		}

		/// <summary>
		/// The provider wins over the entry when both are set; returns an empty string when neither
		/// is set.
		/// </summary>
		public string HtmlFile
		{
			get
			{
				if (this._Provider != null)
					return this._Provider.HtmlFile;
				else if (this._Entry != null)
					return this._Entry.File;
				else
					return String.Empty;
			}
		}
	}

	/// <summary>
	/// Stores names in a list to keep insertion order and values in a hashtable for lookup; both
	/// are created on first write.
	/// </summary>
	public class TagAttributes
	{
		private ArrayList _KeyByIndex;
		private Hashtable _ValueByKey;

		private ArrayList KeyByIndex
		{
			get
			{
				if (this._KeyByIndex == null)
					this._KeyByIndex = new ArrayList();
				return this._KeyByIndex;
			}
		}
		private Hashtable ValueByKey
		{
			get
			{
				if (this._ValueByKey == null)
					this._ValueByKey = new Hashtable();
				return this._ValueByKey;
			}
		}

		/// <summary>
		/// Writes pairs in insertion order, separated by spaces, with the trailing space trimmed,
		/// e.g. link and name give link="X" name="y". Values are written as stored, with no
		/// escaping.
		/// </summary>
		public override string ToString()
		{
			if (this.Count == 0)
				return String.Empty;

			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();

			for (int i = 0; i < this.Count; i++)
			{
				// The fields are read directly because Count above zero means both collections
				// exist.
				string key = (string)this._KeyByIndex[i];
				string value = (string)this._ValueByKey[key];

				sb.AppendFormat("{0}=\"{1}\" ", key, value);
			}

			return sb.ToString().Trim();
		}

		public bool Contains(string name)
		{
			if (this._ValueByKey == null)
				return false;
			return this._ValueByKey.ContainsKey(name);
		}
		public void Remove(string name)
		{
			if (this._ValueByKey == null)
				return;
			if (this._ValueByKey.ContainsKey(name) == false)
				return;

			// Removes the name from both collections so the order list and the map stay in step.
			this._KeyByIndex.Remove(name);
			this._ValueByKey.Remove(name);
		}
		public int Count
		{
			get
			{
				// Checks the field rather than the property so counting never creates an empty
				// list.
				if (this._KeyByIndex == null)
					return 0;
				return this.KeyByIndex.Count;
			}
		}
		public string this[string name]
		{
			// Returns null for an unknown name without creating any storage.
			get
			{
				if (name == null)
					throw new ArgumentNullException("name");

				if (this._ValueByKey == null)
					return null;

				if (this._ValueByKey.ContainsKey(name) == false)
					return null;

				return (string)this._ValueByKey[name];
			}
			set
			{
				if (name == null)
					throw new ArgumentNullException("name");

				// Null is stored as an empty string, so ToString never writes a null value.
				if (value == null)
					value = String.Empty;

				// A new name is appended at the end of the order; an existing name keeps its
				// position and only its value changes.
				if (this.ValueByKey.ContainsKey(name) == false)
				{
					this.KeyByIndex.Add(name);
					this.ValueByKey.Add(name, value);
				}
				else
					this.ValueByKey[name] = value;
			}
		}
	}

	/// <summary>
	/// Result for one member element; Summary or Returns is null when that child element is absent.
	/// </summary>
	public class XmlDocItem
	{
		public readonly string Name;
		public readonly Tag Summary;
		public readonly Tag Returns;
		public readonly TagCollection Parameters;

		public XmlDocItem(string name, Tag summary, Tag returns, TagCollection parameters)
		{
			this.Name = name;
			this.Summary = summary;
			this.Returns = returns;
			this.Parameters = parameters;
		}
	}

	public class XmlDocReader
	{
		private XmlDocument _XmlDocument;
		/// <summary>
		/// Cache keyed by member name; a null value records a name that was looked up and not
		/// found, so its query is not run again.
		/// </summary>
		private Hashtable _Items;

		public XmlDocReader(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			Log.SendMsg("loading {0}", fileName);

			this._XmlDocument = new XmlDocument();

			XmlTextReader reader = new XmlTextReader(fileName);
			try
			{
				// External resources are not resolved and the DTD is ignored, so loading does not
				// fetch referenced entities.
				reader.XmlResolver = null;
				reader.DtdProcessing = DtdProcessing.Ignore;
				this._XmlDocument.Load(reader);
			}
			finally
			{
				// Closed in finally so the file is released even when Load throws.
				reader.Close();
			}
		}

		private void AddMemberLink(TagCollection tags, string member)
		{
			// For "N.C.M" the second argument is "link=N.C;" and the text is the full "N.C.M".
			Tag tag = new Tag("text", "link=" + this.ExtractTypeName(member) + ";", member);
			tags.Add(tag);
		}
		/// <summary>
		/// Emits "(", a link tag for each parameter with "," text tags between them, then ")". An
		/// empty parameter string still yields one link with an empty name.
		/// </summary>
		private void AddParamsLink(TagCollection tags, string parameters)
		{
			Tag tag = new Tag("text");
			tag.Value = "(";
			tags.Add(tag);

			// Each link takes the text from the previous comma up to the current comma. For
			// "A,B,C" the links are "A" and "B", and the final link after the loop is "C".
			int start = 0;
			for (int i = parameters.IndexOf(","); i >= 0; i = parameters.IndexOf(",", i + 1))
			{
				string parameter = parameters.Substring(start, i - start);
				tag = new Tag("text");
				tag.Attributes["link"] = parameter;
				tags.Add(tag);

				tag = new Tag("text");
				tag.Value = ",";
				tags.Add(tag);
				start = i + 1;
			}

			tag = new Tag("text");
			tag.Attributes["link"] = parameters.Substring(start);
			tags.Add(tag);

			tag = new Tag("text");
			tag.Value = ")";
			tags.Add(tag);
		}

		private bool ContainsAttribute(XmlNode node, string name)
		{
			try
			{
				// An invalid XPath built from the name counts as a missing attribute.
				return node.SelectSingleNode("@" + name) != null;
			}
			catch (XmlException)
			{
				return false;
			}
		}

		private XmlDocItem ConvertMemberDoc(XmlNode node)
		{
			return new XmlDocItem(node.Attributes["name"].Value, this.GetSummaryTag(node), this.GetReturnsTag(node), this.GetParamTagCollection(node));
		}
		/// <summary>
		/// The ampersand is replaced first so that the entities added by the later replacements are
		/// not escaped a second time.
		/// </summary>
		private string DocTextToXML(string docText)
		{
			docText = docText.Replace("&", "&amp;");
			docText = docText.Replace(@"""", "&quot;");
			docText = docText.Replace("<", "&lt;");
			docText = docText.Replace(">", "&gt;");

			return docText;
		}
		/// <summary>
		/// "N.C.M" gives "N.C"; a name without a dot comes back unchanged.
		/// </summary>
		private string ExtractTypeName(string member)
		{
			int dotIndex = member.LastIndexOf(".");
			if (dotIndex >= 0)
				return member.Substring(0, dotIndex);
			else
				return member;
		}

		/// <summary>
		/// Returns null when no element or more than one element matches, or when the query is not
		/// valid XPath. The name is placed inside double quotes in the query.
		/// </summary>
		private XmlNode GetMemberDocTag(string memberName)
		{
			try
			{
				XmlNodeList nodes = this._XmlDocument.SelectNodes("doc/members/member[@name=\"" + memberName + "\"]");
				if (nodes.Count == 1)
					return nodes.Item(0);
				else
					return null;
			}
			catch (XmlException)
			{
				return null;
			}
		}
		private XmlNode GetNode(string name, XmlNode node)
		{
			try
			{
				return node.SelectSingleNode(name);
			}
			catch (XmlException)
			{
				return null;
			}
		}
		private XmlNodeList GetNodes(string name, XmlNode node)
		{
			try
			{
				return node.SelectNodes(name);
			}
			catch (XmlException)
			{
				return null;
			}
		}
		/// <summary>
		/// Each param element is passed as the parent node, so the tags of its children go straight
		/// into the shared collection and are not wrapped in a param tag.
		/// </summary>
		private TagCollection GetParamTagCollection(XmlNode node)
		{
			XmlNodeList nodes = this.GetNodes("param", node);
			if (nodes == null)
				return null;

			TagCollection tags = new TagCollection();

			for (int i = 0; i < nodes.Count; i++)
			{
				this.XmlDocToSubTags(tags, nodes.Item(i));
			}

			return tags;
		}
		private Tag GetReturnsTag(XmlNode node)
		{
			XmlNode summaryNode = this.GetNode("returns", node);
			if (summaryNode == null)
				return null;

			Tag tag = new Tag("returns");

			this.XmlDocToSubTags(tag.InnerTags, summaryNode);

			return tag;
		}
		private Tag GetSummaryTag(XmlNode node)
		{
			XmlNode summaryNode = this.GetNode("summary", node);
			if (summaryNode == null)
				return null;

			Tag tag = new Tag("summary");

			this.XmlDocToSubTags(tag.InnerTags, summaryNode);

			return tag;
		}
		private XmlDocItem GetXmlDocItem(string memberName)
		{
			// A cached null is returned as a hit, so a member that is known to be missing skips
			// the query.
			if (this.Items.ContainsKey(memberName))
			{
				return (XmlDocItem)this.Items[memberName];
			}

			XmlNode n = this.GetMemberDocTag(memberName);
			if (n == null)
			{
				this.Items.Add(memberName, null);
				return null;
			}

			XmlDocItem xmlDocItem = this.ConvertMemberDoc(n);
			this.Items.Add(memberName, xmlDocItem);
			return xmlDocItem;
		}

		private void PreLoadDocMembers()
		{
			XmlNodeList nodes = this.GetNodes("doc/members/member", this._XmlDocument);
			for (int i = 0; i < nodes.Count; i++)
			{
				XmlNode node = nodes.Item(i);
				XmlDocItem xmlDocItem = this.ConvertMemberDoc(this.GetMemberDocTag(node.Attributes["name"].Value));
				if (xmlDocItem != null)
				{
					this.Items.Add(node.Attributes["name"].Value, xmlDocItem);
				}
			}
		}
		/// <summary>
		/// Splits "N.C.M(A,B)" into a member link for "N.C.M" followed by the parameter links. A
		/// name without a matching "(" and ")" becomes a single link tag.
		/// </summary>
		private void ProcessMethodLink(TagCollection tags, string name)
		{
			int braceIndex = name.IndexOf("(");
			int braceEndIndex = braceIndex >= 0 ? name.IndexOf(")", braceIndex) : -1;

			// The closing index is searched from the opening one, so it is either greater than it
			// or -1, and -1 fails this test.
			if ((braceIndex >= 0) && (braceIndex <= braceEndIndex))
			{
				string method, parameters;
				method = name.Substring(0, braceIndex);
				parameters = name.Substring(braceIndex + 1, braceEndIndex - braceIndex - 1);

				this.AddMemberLink(tags, method);
				this.AddParamsLink(tags, parameters);
			}
			else
			{
				Tag tag = new Tag("text");
				tag.Attributes["link"] = name;
				tags.Add(tag);
			}
		}
		private void ProcessPara(TagCollection tags, XmlNode node)
		{
			if (node.Name != "para")
				return;

			this.XmlDocToSubTags(tags, node);
		}
		private void ProcessParam(TagCollection tags, XmlNode node)
		{
			if (node.Name != "param")
				return;

			Tag tag = new Tag("param");
			tag.Attributes["name"] = node.Attributes["name"].Value;
			this.XmlDocToSubTags(tag.InnerTags, node);
			tags.Add(tag);
		}
		private void ProcessParamRef(TagCollection tags, XmlNode node)
		{
			if (node.Name != "paramref")
				return;

			Tag tag = new Tag("text");
			tag.Attributes["paramref"] = this.DocTextToXML(node.Attributes["name"].Value);
			tags.Add(tag);
		}
		/// <summary>
		/// Handled the same way as method links, so an indexer with parameters gets parameter
		/// links.
		/// </summary>
		private void ProcessPropertyLink(TagCollection tags, string name)
		{
			int braceIndex = name.IndexOf("(");
			int braceEndIndex = braceIndex >= 0 ? name.IndexOf(")", braceIndex) : -1;

			if ((braceIndex >= 0) && (braceIndex <= braceEndIndex))
			{
				string method, parameters;
				method = name.Substring(0, braceIndex);
				parameters = name.Substring(braceIndex + 1, braceEndIndex - braceIndex - 1);

				this.AddMemberLink(tags, method);
				this.AddParamsLink(tags, parameters);
			}
			else
			{
				Tag tag = new Tag("text");
				tag.Attributes["link"] = name;
				tags.Add(tag);
			}
		}
		private void ProcessSee(TagCollection tags, XmlNode node)
		{
			if (node.Name != "see")
				return;

			// langword is checked before cref, so a see element that has both produces only the
			// langword tag.
			if (this.ContainsAttribute(node, "langword"))
			{
				Tag tag = new Tag("text");
				tag.Attributes["langword"] = this.DocTextToXML(node.Attributes["langword"].Value);
				tags.Add(tag);
				return;
			}

			if (this.ContainsAttribute(node, "cref"))
			{
				// The first two characters of cref are the kind prefix. Only "T:", "M:" and "P:"
				// produce tags; any other prefix adds nothing.
				string type = node.Attributes["cref"].Value.Substring(0, 2);
				string name = node.Attributes["cref"].Value.Substring(2);

				if (type == "T:")
				{
					this.ProcessTypeLink(tags, name);
					return;
				}
				else if (type == "M:")
				{
					this.ProcessMethodLink(tags, name);
					return;
				}
				else if (type == "P:")
				{
					this.ProcessPropertyLink(tags, name);
					return;
				}
			}
		}
		private void ProcessText(TagCollection tags, XmlNode node)
		{
			if (node.Name != "#text")
				return;

			Tag tag = new Tag("text");
			// Text is escaped so it can be embedded in markup later.
			tag.Value = this.DocTextToXML(node.Value);
			tags.Add(tag);
		}
		private void ProcessTypeLink(TagCollection tags, string name)
		{
			Tag tag = new Tag("text");
			tag.Attributes["link"] = name;
			tags.Add(tag);
		}
		private void XmlDocToSubTags(TagCollection tags, XmlNode node)
		{
			if (node == null)
				return;
			if (tags == null)
				tags = new TagCollection();

			// Every handler checks the node name, so at most one acts on each child. Other element
			// kinds, such as code or c, are dropped. Para content is recursed into the same
			// collection, which flattens paragraphs.
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode childNode = node.ChildNodes[i];

				this.ProcessPara(tags, childNode);
				this.ProcessParamRef(tags, childNode);
				this.ProcessSee(tags, childNode);
				this.ProcessParam(tags, childNode);
				this.ProcessText(tags, childNode);
			}
		}

		/// <summary>
		/// Created lazily on the first lookup.
		/// </summary>
		private Hashtable Items
		{
			get
			{
				if (this._Items == null)
					this._Items = new Hashtable();
				return this._Items;
			}
		}

		/// <summary>
		/// Takes a member id such as "M:N.C.M(A)"; it matches the member element's name attribute.
		/// </summary>
		public XmlDocItem this[string memberName]
		{
			get
			{
				return this.GetXmlDocItem(memberName);
			}
		}
	}

	/// <summary>
	/// Readers are keyed by the assembly's file name only, so assemblies with the same name in
	/// different folders share one reader.
	/// </summary>
	public class XmlDocReaderCollection : DictionaryBase
	{
		public XmlDocReader this[string assembly]
		{
			get
			{
				string assemblyName = Path.GetFileName(assembly);

				XmlDocReader reader = this.Dictionary[assemblyName] as XmlDocReader;

				if (reader == null)
				{
					// Replaces the extension, e.g. "C:\x\A.dll" becomes "C:\x\A.xml".
					string fileName = Path.ChangeExtension(assembly, ".xml");

					// Remove "file:///" from file name
					if (fileName.ToLower().StartsWith("file:///"))
						fileName = fileName.Remove(0, 8);

					if (File.Exists(fileName) == false)
					{
						// Falls back to the same file name in the install folder. When neither
						// file exists, nothing is cached, so the next call looks again.
						fileName = Path.Combine(CodeRush.Options.Paths.InstallPath, Path.GetFileName(fileName));

						if (File.Exists(fileName) == false)
							return null;
					}

					reader = new XmlDocReader(fileName);

					this.Dictionary.Add(assemblyName, reader);

					if (reader == null)
						return null;
				}

				return reader;
			}
		}
	}
}
