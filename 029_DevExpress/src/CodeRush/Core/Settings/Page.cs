/*
 * Loads and saves one settings page. Get either parses the given XmlReader or, when there is none,
 * opens the page file for the category named by SettingsManager.LastNodeName and then adds
 * languages that only the install base file has. GetPageData walks the XML, remembering the latest
 * Language and Section names so that each Option lands at
 * Languages[language].Sections[section].Settings[name]. It keeps UserXmlData elements as raw XML.
 * Store writes the same Page/Language/Section/Option shape, followed by the UserXmlData blocks.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.Core;
namespace DevExpress.CodeRush.Core.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Page : ISettingNode {
		private string _Name;

		private ISettingNodeList<Language> _Languages;
		private List<UserXmlNode> _UserXmlData;

		public Page() {}
		public Page(string name) {
			_Name = name;
		}

		private string GetNameAttribute(XmlReader xmlReader) {
			return xmlReader.GetAttribute("Name");
		}
		
		private Page GetPageData(XmlReader xmlReader, string name) {
			Page page = new Page(name);
			bool foundSettingsFileFlag = false;

			string pageName = null;
			string language = null;
			string section = null;

			// A self-closing page element has no children to read, so the page stays empty.
			if (xmlReader.IsEmptyElement)
				return page;

			while (xmlReader.Read())
			{
				// The first node read must be the marker comment that Category.Store writes before
				// each page; anything else stops the loop and leaves the page empty. Once the
				// marker is found, this check is skipped.
				if (!foundSettingsFileFlag)
				{
					foundSettingsFileFlag = xmlReader.NodeType == XmlNodeType.Comment &&
										  xmlReader.Value == "This is a ZenmeRix settings file";
					if (!foundSettingsFileFlag)
						break;
				}
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					string currentName = xmlReader.Name;
					// The name read here replaces the requested name at the end, but only when it
					// is non-empty.
					if(currentName == "Page")
						pageName = GetNameAttribute(xmlReader);
					// Language and Section only update the current position. An Option read before
					// either is set looks up a null name, which gives a node that is never added,
					// so the value is dropped.
					if (currentName == "Language")
						language = GetNameAttribute(xmlReader);
					else if (currentName == "Section")
						section = GetNameAttribute(xmlReader);
					else if (currentName == "Option")
					{
						string optionName = GetNameAttribute(xmlReader);
						string optionValue = xmlReader.GetAttribute("Value");
						// The value is kept as the raw attribute string; the indexers create the
						// language, section and setting the first time each is seen.
						page.Languages[language].Sections[section].Settings[optionName].Value = optionValue;
					}
					else if(currentName == "UserXmlData")
						ReadUserXmlData(page, xmlReader);
				}
			}
			if(!string.IsNullOrEmpty(pageName))
				page.Name = pageName;
			return page;
		}
		private void ReadUserXmlData(Page page, XmlReader xmlReader) {
			if(xmlReader == null)
				return;
			try {
				string name = GetNameAttribute(xmlReader);
				XmlDocument doc = new XmlDocument();
				// The root element takes the block's Name attribute. If creating it or reading the
				// subtree throws, the exception is logged and the block is skipped without
				// stopping the page load.
				XmlNode root = doc.CreateNode(XmlNodeType.Element, name, null);
				XmlReader subTreeReader = xmlReader.ReadSubtree();
				if(subTreeReader != null) {
					// ReadSubtree starts before the UserXmlData element, so MoveToContent steps
					// onto it and ReadInnerXml then captures only its children.
					subTreeReader.MoveToContent();
					root.InnerXml = subTreeReader.ReadInnerXml();
				}
				
				UserXmlNode data = new UserXmlNode(name, root);
				page.UserXmlData.Add(data);
			}
			catch(Exception ex) {
				Log.SendException("Exception has been thrown while reading user xml data.", ex);
			}
		}
		private void StoreUserXmlData(XmlTextWriter writer) {
			if(writer == null)
				return;
			foreach(UserXmlNode data in UserXmlData) {
				writer.WriteStartElement("UserXmlData");
				writer.WriteAttributeString("Name", data.Name);
				// WriteContentTo writes the root's children without the root itself, which matches
				// what ReadUserXmlData captured.
				data.Data.WriteContentTo(writer);
				writer.WriteEndElement();
			}
		}

		private void LoadMissingLanguagesFromBase(string category, string pageName, Page page) {
			if(category == null || pageName == null || page == null)
				return;
			// Any missing piece (path, file or reader) returns early and leaves the page as it was
			// loaded.
			string baseSettingsFile = SettingsManager.GetSettingsInstallBaseReadPath(category, pageName);
			if(string.IsNullOrEmpty(baseSettingsFile))
				return;
			if(!File.Exists(baseSettingsFile))
				return;
			XmlReader readerBase = SettingsManager.GetXmlReader(baseSettingsFile);
			if(readerBase == null)
				return;
			int contextLanguagesCount = page.Languages.Count;
			Page pageFromBase;
			using(readerBase)
				pageFromBase = GetPageData(readerBase, pageName);
			// Merging happens only when the base page has more languages. Example: if the user
			// file has A and B and the base has A, B and C, then C is added; if the user file has
			// A and B and the base has A and C, nothing is added.
			if(pageFromBase.Languages.Count <= contextLanguagesCount)
				return;
			foreach(Language item in pageFromBase.Languages) {
				if(!HasLanguage(page, item.Name))
					page.Languages.Add(item);
			}
		}
		private bool HasLanguage(Page page, string name) {
			foreach(Language item in page.Languages) {
				if(item.Name == name)
					return true;
			}
			return false;
		}
		public ISettingNodeList<Language> Languages {
			get {
				if(_Languages == null) {
					_Languages = new ISettingNodeList<Language>();
				}
				return _Languages;
			}
		}
		internal List<UserXmlNode> UserXmlData {
			get {
				if(_UserXmlData == null)
					_UserXmlData = new List<UserXmlNode>();
				return _UserXmlData;
			}
		}
		public void Store(XmlTextWriter writer) {
			writer.WriteStartElement("Page");
			writer.WriteAttributeString("Name", _Name);
			foreach(Language language in Languages)
				language.Store(writer);
			StoreUserXmlData(writer);
			writer.WriteEndElement();
		}
		public ISettingNode Get(XmlReader reader, string name) {
			Page result = new Page(name);
			try {
				if(reader == null) {
					// While SettingsManager.IsUpdating is set, nothing is read from disk and an
					// empty page with the requested name is returned.
					if(SettingsManager.IsUpdating)
						return result;
					if(!SettingsManager.SettingsFileExistForReading(SettingsManager.LastNodeName, name))
						return result;
					// The latest indexer lookup is taken to be the category, so the enclosing
					// category must have been looked up just before this page.
					string category = SettingsManager.LastNodeName;
					using(XmlReader xmlReader = SettingsManager.GetXmlReader(category, name)) {
						result = GetPageData(xmlReader, name);
					}
					LoadMissingLanguagesFromBase(category, name, result);
				} 
				else {
					result = GetPageData(reader, name);
				}
			}
			catch {}
			return result;
		}
		public string Name {
			get { return _Name; } 
			set { _Name = value; } 
		}
	}
}
