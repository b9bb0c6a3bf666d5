// Stand-in for the IDE's project properties and configurations (EnvDTE.Properties, Property,
// ConfigurationManager, Configuration; the IDE can't run here): the MSBuild properties a project
// file sets, for the project and for its active configuration (its first one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EnvDTE;

namespace IdeHost
{
	/// <summary>Named values (Project.Properties, Configuration.Properties).</summary>
	public class DteProperties
	{
		readonly List<DteProperty> _Properties = new List<DteProperty>();

		public void Set(string name, object value)
		{
			foreach (DteProperty property in _Properties)
				if (property.Name == name)
				{
					property.Value = value;
					return;
				}
			_Properties.Add(new DteProperty(name, value));
		}

		public int get_Count() { return _Properties.Count; }
		/// <summary>A property by its 1-based index or its name; an unknown name throws, as in the IDE.</summary>
		public Property Item(object index) { return DteSolution.ItemOf(_Properties, index).ComProperty; }
		public IEnumerator GetEnumerator() { return DteSolution.Objects(_Properties).GetEnumerator(); }
	}

	public class DteProperty : INamed
	{
		readonly string _Name;
		Property _Object;
		public object Value;

		public DteProperty(string name, object value)
		{
			_Name = name;
			Value = value;
		}

		public string Name { get { return _Name; } }
		public object ComObject { get { return ComProperty; } }
		public Property ComProperty { get { return _Object ?? (_Object = ComStandIn.Create<Property>(this)); } }
		public object get_Value() { return Value; }
		public void set_Value(object value) { Value = value; }
		public object get_Object() { return Value; }
	}

	/// <summary>A project's configurations (Project.ConfigurationManager); the first is the active one.</summary>
	public class DteConfigurationManager
	{
		readonly DteConfiguration _Active;

		public DteConfigurationManager(DteConfiguration active) { _Active = active; }

		public Configuration get_ActiveConfiguration() { return ComStandIn.Create<Configuration>(_Active); }
	}

	/// <summary>A configuration ("Debug" on "AnyCPU", ...) and the properties it sets.</summary>
	public class DteConfiguration
	{
		public readonly string Name;
		public readonly string Platform;
		public readonly DteProperties Properties = new DteProperties();

		/// <summary>
		/// The project file's first configuration (its first ProjectConfiguration item, or the
		/// first group conditioned on one), or Debug; its properties are those of the groups with
		/// no condition and of the groups conditioned on it.
		/// </summary>
		public DteConfiguration(XmlElement projectRoot, DteProperties projectProperties)
		{
			string name = null, platform = null;
			foreach (XmlElement item in DteProject.Elements(projectRoot, "ProjectConfiguration"))
			{
				name = ChildText(item, "Configuration");
				platform = ChildText(item, "Platform");
				break;
			}
			Name = name ?? "Debug";
			Platform = platform ?? "AnyCPU";
			string key = "'" + Name + "|" + Platform + "'";
			foreach (XmlElement group in DteProject.Elements(projectRoot, "PropertyGroup", "ItemDefinitionGroup"))
			{
				string condition = group.GetAttribute("Condition");
				if (condition.Length > 0 && condition.Replace(" ", string.Empty).IndexOf(key, StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				foreach (XmlNode node in group.ChildNodes)
					if (node is XmlElement && (!node.HasChildNodes || node.ChildNodes.Count == 1 && node.FirstChild is XmlText))
					{
						object value = node.InnerText.Trim();
						// Visual Basic's options (OptionExplicit On, Off, ...) as the IDE gives them: 1, 0.
						if (node.LocalName.StartsWith("Option", StringComparison.Ordinal) && ("On".Equals(value) || "Off".Equals(value)))
							value = "On".Equals(value) ? 1 : 0;
						if (condition.Length == 0 && group.LocalName == "PropertyGroup")
							projectProperties.Set(node.LocalName, value);
						Properties.Set(node.LocalName, value);
					}
			}
		}

		internal static string ChildText(XmlElement element, string name)
		{
			foreach (XmlNode node in element.ChildNodes)
				if (node.LocalName == name)
					return node.InnerText.Trim();
			return null;
		}

		public string get_ConfigurationName() { return Name; }
		public string get_PlatformName() { return Platform; }
		public Properties get_Properties() { return ComStandIn.Create<Properties>(Properties); }
	}

	public partial class DteProject
	{
		DteProperties _Properties;
		DteConfiguration _Configuration;

		/// <summary>The active configuration, read from the project file when first asked for.</summary>
		public DteConfiguration Configuration
		{
			get
			{
				if (_Configuration == null && !IsMisc)
				{
					_Properties = new DteProperties();
					_Properties.Set("FullPath", Path.GetDirectoryName(get_FullName()) + Path.DirectorySeparatorChar);
					_Configuration = new DteConfiguration(ProjectFile.DocumentElement, _Properties);
					AddOutputDefaults(_Properties, _Configuration);
					SetTargetFramework(_Properties);
				}
				return _Configuration;
			}
		}

		public Properties get_Properties() { return Configuration == null ? null : ComStandIn.Create<Properties>(_Properties); }
		public ConfigurationManager get_ConfigurationManager() { return ComStandIn.Create<ConfigurationManager>(new DteConfigurationManager(Configuration)); }
	}
}
