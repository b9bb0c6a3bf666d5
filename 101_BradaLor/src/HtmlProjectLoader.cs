/*
 * Builds a project element for a project that has no project file: it sets the element's path from
 * the project's FullPath property, then reads the OptionStrict, OptionExplicit and OptionInfer
 * compiler options from config files. A lookup walks configuration, system.codedom, compilers,
 * compiler and providerOption elements one level at a time. The first providerOption whose name
 * matches and that has a value attribute decides the option. Config paths from WebConfigHelper are
 * tried with false and then true, and a field default applies when neither path gives an answer.
 */
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using DevExpress.CodeRush.Core;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using Project = EnvDTE.Project;
using XmlNode = System.Xml.XmlNode;
using XmlAttribute = System.Xml.XmlAttribute;

namespace BradaLor {
	public class HtmlProjectLoader : ProjectLoaderBase {
		/// <summary>
		/// Only this default is set explicitly; the other two keep their enum's default value
		/// because nothing assigns them.
		/// </summary>
		OptionStrict _DefaultOptionStrict = OptionStrict.Off;
		OptionExplicit _DefaultOptionExplicit;
		OptionInfer _DefaultOptionInfer;

		public override void ReloadOptions(ProjectElement prj, Project project) {
			if(project == null || prj == null)
				return;
			// Each option is looked up on its own, so one file may supply Strict while another
			// supplies Infer.
			bool? optionStrict = GetOption(prj, "OptionStrict");
			bool? optionInfer = GetOption(prj, "OptionInfer");
			bool? optionExplicit = GetOption(prj, "OptionExplicit");
			if(optionStrict != null)
				prj.OptionStrict = optionStrict.Value ? OptionStrict.On : OptionStrict.Off;
			else
				prj.OptionStrict = _DefaultOptionStrict;
			if(optionExplicit != null)
				prj.OptionExplicit = optionExplicit.Value ? OptionExplicit.On : OptionExplicit.Off;
			else
				prj.OptionExplicit = _DefaultOptionExplicit;
			if(optionInfer != null)
				prj.OptionInfer = optionInfer.Value ? OptionInfer.On : OptionInfer.Off;
			else
				prj.OptionInfer = _DefaultOptionInfer;
		}

		protected override void LoadNamespaceImportsFromConfig(ProjectElement projectElement) {
			System.Collections.Specialized.StringCollection importedNamespacesFromConfigCollection = NamespaceReferenceHelper.GetAspImportedNamespaces(projectElement as ProjectElement);
			// When no namespaces are found, nothing is imported; otherwise each is added in
			// collection order.
			if(importedNamespacesFromConfigCollection == null) return;
			for(int i = 0; i < importedNamespacesFromConfigCollection.Count; i++) {
				projectElement.AddImportedConfigNamespace(importedNamespacesFromConfigCollection[i]);
			}
		}

		/// <summary>
		/// Descends exactly one level: it gathers the children named name of every node in the
		/// list, not deeper descendants.
		/// </summary>
		List<XmlNode> GetNodes(List<XmlNode> nodes, string name) {
			List<XmlNode> result = new List<XmlNode>();
			if (nodes == null)
				return result;
			foreach (XmlNode node in nodes) {
				if(node == null)
					continue;
				List<XmlNode> list = GetNodes(node.ChildNodes, name);
				if(list == null || list.Count == 0)
					continue;
				result.AddRange(list);
			}
			return result;
		}
		
		List<XmlNode> GetNodes(XmlNodeList nodes, string name) {
			List<XmlNode> result = new List<XmlNode>();
			if (nodes == null || string.IsNullOrEmpty(name))
				return result;
			foreach (XmlNode node in nodes) {
				// Name comparison is exact and case-sensitive.
				if (node != null && node.Name == name)
					result.Add(node);
			}
			return result;
		}

		XmlAttribute GetAttributeByName(XmlAttributeCollection attributes, string attributeName) {
			if (attributes == null || attributes.Count == 0)
				return null;
			foreach (XmlAttribute item in attributes) {
				if (item != null && item.Name == attributeName)
					return item;
			}
			return null;
		}

		/// <summary>
		/// The name and value attributes must sit on the same element; value must equal "true"
		/// exactly, so value="True" yields false and the option becomes Off.
		/// </summary>
		bool? GetOptionFtromAttributes(XmlAttributeCollection attributes, string optionName) {
			if (attributes == null || attributes.Count == 0 || string.IsNullOrEmpty(optionName))
				return null;
			XmlAttribute attrName = GetAttributeByName(attributes, "name");
			if (attrName == null || attrName.Value != optionName)
				return null;
			XmlAttribute attrValue = GetAttributeByName(attributes, "value");
			if (attrValue == null)
				return null;
			return attrValue.Value == "true";
		}

		bool? GetOptionFromXmlDocument(XmlDocument document, string option) {
			if (document == null)
				return null;
			// Each call narrows to the next level's children, and an empty level ends the lookup
			// with null.
			List<XmlNode> nodes = GetNodes(document.ChildNodes, "configuration");
			if (nodes == null || nodes.Count == 0)
				return null;
			nodes = GetNodes(nodes, "system.codedom");
			if (nodes == null || nodes.Count == 0)
				return null;
			nodes = GetNodes(nodes, "compilers");
			if (nodes == null || nodes.Count == 0)
				return null;
			nodes = GetNodes(nodes, "compiler");
			if (nodes == null || nodes.Count == 0)
				return null;
			nodes = GetNodes(nodes, "providerOption");
			if (nodes == null || nodes.Count == 0)
				return null;
			// Several compiler elements may be searched, and the first matching providerOption
			// wins.
			foreach (XmlNode node in nodes) {
				if(node == null)
					continue;
				bool? res = GetOptionFtromAttributes(node.Attributes, option);
				if(res != null)
					return res;
			}
			return null;
		}

		bool? GetOptionFromConfig(string configFilePath, string propertyName) {
			if (string.IsNullOrEmpty(configFilePath) || !File.Exists(configFilePath))
				return null;
			using (XmlTextReader reader = new XmlTextReader(configFilePath)) {
				// With both resolvers null, external DTDs and entities are not fetched; malformed
				// XML still throws from Load and is not caught here.
				reader.XmlResolver = null;
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(reader);
				return GetOptionFromXmlDocument(doc, propertyName);
			}
		}
		bool? GetOption(ProjectElement project, string propertyName) {
			string configPath = WebConfigHelper.GetConfigPath(project as ProjectElement, false);
			bool? res = GetOptionFromConfig(configPath, propertyName);
			// A result from the first path wins, so the second path is read only when the first
			// file is missing or lacks the option.
			if(res != null)
				return res;
			configPath = WebConfigHelper.GetConfigPath(project as ProjectElement, true);
			return GetOptionFromConfig(configPath, propertyName);
		}

		public override ProjectElement LoadProject(EnvDTE.Project project) {
			ProjectElement projectElement = base.LoadProject(project);
			try {
				string projectPath = (string)project.Properties.Item("FullPath").Value;//"EnvDTE.Project.FullName" returns not normalized valued that leads to bugs with files duplicates
				projectElement.SetFilePath(projectPath);
				// This is marked before options are reloaded, and any exception from these steps
				// is logged while the element is still returned.
				projectElement.HasProjectFile = false;
				ReloadOptions(projectElement, project);
			} catch(System.Exception ex) {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendException(ex);
			}
			return projectElement;
		}
	}
}
