using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>
	/// The options storage: two layers of saved values, the user's (Options.xml in the user's
	/// settings folder) and the open solution's (&lt;solution&gt;.CodeRushSettings.xml beside it).
	/// A read takes the solution's value, else the user's, else the default; a save goes to the
	/// solution while one is open, else to the user, and tells OptionsChanged. Values are kept
	/// per container (its category and page), language and option name: as invariant text where
	/// the option's type converts to text, else as XML.
	/// </summary>
	[Export(typeof(IOptionsStorageService))]
	[Export(typeof(ISolutionPersistEngine))]
	public partial class OptionsStorageService : IOptionsStorageService, ISolutionPersistEngine {
		const string SolutionSettingsSuffix = ".CodeRushSettings.xml";
		readonly string userFile;
		XDocument user;
		XDocument solution;

		public OptionsStorageService()
			: this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CodeRush", "Settings")) {
		}

		public OptionsStorageService(string userSettingsFolder) {
			userFile = Path.Combine(userSettingsFolder, "Options.xml");
			user = Load(userFile);
		}

		public event EventHandler<OptionsChangedEventArgs> OptionsChanged;

		static XDocument Load(string fileName) {
			try {
				if (File.Exists(fileName))
					return XDocument.Load(fileName);
			}
			catch (Exception ex) {
				Log.SendException(String.Format("Options file {0} can't be read; its values are ignored.", fileName), ex);
			}
			return new XDocument(new XElement("Options"));
		}

		static void Save(XDocument document, string fileName) {
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
			document.Save(fileName);
		}

		static XElement FindContainer(XDocument document, string key, string language) {
			if (document == null)
				return null;
			return document.Root.Elements("Container").FirstOrDefault(e => (string)e.Attribute("Key") == key && (string)e.Attribute("Language") == language);
		}

		public T GetOptions<T>() where T : OptionsContainer, new() {
			return GetOptions<T>(CRCOptionLanguages.Neutral);
		}
		public T GetOptions<T>(string language) where T : OptionsContainer, new() {
			return (T)GetOptions(typeof(T), language);
		}
		public T LoadOptions<T>(string language) where T : OptionsContainer, new() {
			return GetOptions<T>(language);
		}

		public OptionsContainer GetOptions(Type containerType, string language) {
			if (String.IsNullOrEmpty(language))
				language = CRCOptionLanguages.Neutral;
			OptionsContainer container = (OptionsContainer)Activator.CreateInstance(containerType);
			container.ApplyDefaults(language);
			string key = OptionsContainer.GetStorageKey(containerType);
			XElement userValues = FindContainer(user, key, language);
			XElement solutionValues = FindContainer(solution, key, language);
			foreach (PropertyInfo property in OptionsContainer.GetOptionProperties(containerType)) {
				XElement value = FindOption(solutionValues, property.Name) ?? FindOption(userValues, property.Name);
				if (value == null)
					continue;
				try {
					property.SetValue(container, ReadValue(value, property.PropertyType));
				}
				catch (Exception ex) {
					Log.SendException(String.Format("Option {0} of {1} can't be read; its default stays.", property.Name, key), ex);
				}
			}
			container.IsModified = false;
			return container;
		}

		static XElement FindOption(XElement container, string name) {
			return container == null ? null : container.Elements("Option").FirstOrDefault(e => (string)e.Attribute("Name") == name);
		}

		public void SaveOptions(OptionsContainer options) {
			SaveOptions(options, CRCOptionLanguages.Neutral);
		}

		public void SaveOptions(OptionsContainer options, string language) {
			if (options == null)
				throw new ArgumentNullException("options");
			if (String.IsNullOrEmpty(language))
				language = CRCOptionLanguages.Neutral;
			XDocument document = solution ?? user;
			OptionsContainer previous = GetOptions(options.GetType(), language);
			string key = OptionsContainer.GetStorageKey(options.GetType());
			XElement container = FindContainer(document, key, language);
			if (container != null)
				container.Remove();
			container = new XElement("Container", new XAttribute("Key", key), new XAttribute("Language", language));
			foreach (PropertyInfo property in OptionsContainer.GetOptionProperties(options.GetType()))
				container.Add(WriteValue(property.Name, property.PropertyType, property.GetValue(options)));
			document.Root.Add(container);
			if (solution != null)
				Save(solution, solutionFile);
			else
				Save(user, userFile);
			options.IsModified = false;
			OptionsContainer saved = GetOptions(options.GetType(), language);
			saved.changedProperties = OptionsContainer.GetOptionProperties(options.GetType())
				.Where(p => !XNode.DeepEquals(WriteValue(p.Name, p.PropertyType, p.GetValue(previous)), WriteValue(p.Name, p.PropertyType, p.GetValue(saved))))
				.Select(p => p.Name).ToArray();
			RaiseOptionsChanged(new[] { saved });
		}

		static bool IsText(Type type) {
			TypeConverter converter = TypeDescriptor.GetConverter(type);
			return type == typeof(string) || converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)) && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
		}

		static XElement WriteValue(string name, Type declaredType, object value) {
			XElement element = new XElement("Option", new XAttribute("Name", name));
			if (value == null) {
				element.Add(new XAttribute("Null", true));
				return element;
			}
			Type type = value.GetType();
			if (IsText(type)) {
				element.Value = TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);
				return element;
			}
			XmlSerializer serializer = new XmlSerializer(type);
			XDocument xml = new XDocument();
			using (var writer = xml.CreateWriter())
				serializer.Serialize(writer, value);
			element.Add(new XAttribute("Type", type.AssemblyQualifiedName), xml.Root);
			return element;
		}

		static object ReadValue(XElement element, Type declaredType) {
			if ((bool?)element.Attribute("Null") == true)
				return null;
			string typeName = (string)element.Attribute("Type");
			if (typeName == null)
				return TypeDescriptor.GetConverter(Nullable.GetUnderlyingType(declaredType) ?? declaredType).ConvertFromInvariantString(element.Value);
			Type type = Type.GetType(typeName, true);
			using (var reader = element.Elements().First().CreateReader())
				return new XmlSerializer(type).Deserialize(reader);
		}

		void RaiseOptionsChanged(IEnumerable<OptionsContainer> containers) {
			EventHandler<OptionsChangedEventArgs> handler = OptionsChanged;
			if (handler != null)
				handler(this, new OptionsChangedEventArgs(containers));
		}

		string solutionFile;

		static string GetSolutionSettingsFile(string solutionFilePath) {
			return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(solutionFilePath)), Path.GetFileNameWithoutExtension(solutionFilePath) + SolutionSettingsSuffix);
		}

		/// <summary>
		/// Loads the solution's options; the containers it holds read differently now, so they
		/// are told through OptionsChanged.
		/// </summary>
		public void LoadSolution(string solutionFilePath) {
			solutionFile = GetSolutionSettingsFile(solutionFilePath);
			solution = Load(solutionFile);
			RaiseOptionsChanged(ReadContainers(solution));
		}

		public void SaveSolution(string solutionFilePath) {
			if (solution == null)
				return;
			Save(solution, GetSolutionSettingsFile(solutionFilePath));
		}

		public void CloseSolution() {
			XDocument closed = solution;
			solution = null;
			solutionFile = null;
			if (closed != null)
				RaiseOptionsChanged(ReadContainers(closed));
		}

		/// <summary>The containers a layer holds, as they read now, for the types that can be found.</summary>
		IEnumerable<OptionsContainer> ReadContainers(XDocument document) {
			List<OptionsContainer> result = new List<OptionsContainer>();
			foreach (XElement container in document.Root.Elements("Container")) {
				string key = (string)container.Attribute("Key");
				Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(GetTypes)
					.FirstOrDefault(t => typeof(OptionsContainer).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && OptionsContainer.GetStorageKey(t) == key);
				if (type != null)
					result.Add(GetOptions(type, (string)container.Attribute("Language")));
			}
			return result;
		}

		static IEnumerable<Type> GetTypes(Assembly assembly) {
			try {
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex) {
				return ex.Types.Where(t => t != null);
			}
		}
	}
}
