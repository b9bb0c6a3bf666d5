/*
 * Holds the settings tree of categories, pages, languages, sections and named settings, and reads
 * or writes one value by those five keys. A read that finds no stored value stores the given
 * default at that spot and returns it. Typed reads convert the stored object by the target type's
 * full name and, after logging any failure, return default(T). Write, RemoveLanguage, Clear and
 * Sort set the Modified flag, and Save clears it before handing the tree to SettingsManager for
 * serialization. Category and language keys are normalized first, so null or empty ones land under
 * *Root* and *Neutral*.
 */
using System;
using System.Xml;
using DevExpress.CodeRush.Common;
using System.Collections;
using DevExpress.CodeRush.Drawing;
using DevExpress.CodeRush.Diagnostics;
using Log = DevExpress.CodeRush.Diagnostics.Core.Log;
using System.Globalization;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Settings
{
	public class Settings : ISettingNode, IEnumerable
	{
		/// <summary>
		/// Created on first use by the Categories getter; Clear sets it back to null, so IsEmpty is
		/// true until something touches Categories again.
		/// </summary>
		private ISettingNodeList<Category> _Categories;
		/// <summary>
		/// Cleared by Save; a read that stores its default leaves it unchanged even though the tree
		/// changed.
		/// </summary>
		private bool _Modified;

		public string Read(string category, string page, string language, string section, string settingName, string defaultValue)
		{
			// Gives null when the stored value is not a string, for example after a typed read
			// stored a boxed int default at the same key.
			return ReadValue(category, page, language, section, settingName, defaultValue) as string;
		}

		public T Read<T>(string category, string page, string language, string section, string settingName, T defaultValue) where T: struct
		{
			try
			{
				object val = ReadValue(category, page, language, section, settingName, defaultValue);
				// ConvertType returns the value unchanged for types it has no case for, so the
				// cast throws when the types differ: a stored "5" read as Int64 stays a string,
				// the cast fails and 0 is returned.
				return (T) ConvertType<T>(val);
			}
			catch(Exception e)
			{
				string desc = String.Format("Couldn't read value of: {0}, {1}, {2}, {3}, {4}", 
                    category, page, language, section, settingName);
				Log.SendException(desc, e);
			}

            // Reached only after an exception has been logged.
            return default(T);
		}

		private object ReadValue(string category, string page, string language, string section, string settingName, object defaultValue)
		{
			EnsureParameters(ref category, ref language);

			object val = Categories[category].Pages[page].Languages[language].Sections[section].Settings[settingName].Value;
			// Only null counts as unset; an empty string, which WriteValue stores for null, is
			// returned as is.
			if(val == null)
			{
				Categories[category].Pages[page].Languages[language].Sections[section].Settings[settingName].Value = defaultValue;
				return defaultValue;
			}
			return val;
		}

		public void Write(string category, string page, string language, string section, string settingName, string value)
		{
			_Modified = true;
			WriteValue(category, page, language, section, settingName, value);
		}

		private void WriteValue(string category, string page, string language, string section, string settingName, string value)
		{
			// A written null thus reads back as "" rather than being replaced by a caller's
			// default.
			if(value == null)
				value = String.Empty;

			EnsureParameters(ref category, ref language);
			Categories[category].Pages[page].Languages[language].Sections[section].Settings[settingName].Value = value;
		}

        /// <summary>
        /// Null or empty category maps to *Root*; null or empty language maps to *Neutral*, and
        /// any other language to its stored name, as HasLanguage and RemoveLanguage look it up.
        /// </summary>
        private static void EnsureParameters(ref string category, ref string language)
        {
            if (String.IsNullOrEmpty(category))
                category = "*Root*";
            language = GetLanguageName(language);
        }

        private object ConvertType<T>(object value) where T : struct
		{
			string destTypeName = typeof(T).FullName;
			try
			{
				// Any struct type not listed here, and a Color whose stored value is not a string,
				// falls through and comes back unchanged.
				switch(destTypeName)
				{
					case "System.Int32":
						return Convert.ToInt32(value);
					case "System.Drawing.Color":
						string val = value as string;
						if(val != null)
							return GraphicUtilities.StringToColor(val);		
						break;
					case "System.Char":
						return Convert.ToChar(value);
					case "System.Boolean":
						return Convert.ToBoolean(value);
					case "System.DateTime":
						string dateTime = value as string;
						DateTime dateTimeConvrted;
						// The invariant culture is tried first, so stored text parses the same on
						// any machine; on failure, or when the value is not a string, Convert uses
						// the current culture.
						if (DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeConvrted))
							return dateTimeConvrted;
						else
							return Convert.ToDateTime(value);
					case "System.Single":
						string v = value as string;
						float vAsFloat;
						// With the invariant culture, "1.5" parses as 1.5 even where the current
						// culture writes a comma.
						if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out vAsFloat))
							return vAsFloat;
						else
							return Convert.ToSingle(value);

					case "System.Double":
						string dbl = value as string;
						double dblAsDouble;
						if (double.TryParse(dbl, NumberStyles.Float, CultureInfo.InvariantCulture, out dblAsDouble))
							return dblAsDouble;
						else
							return Convert.ToDouble(value);
				}
			}
			catch(Exception e)
			{
				string desc = String.Format("ConvertType failed for: {0} to {1}.", value.ToString(), destTypeName);
				Log.SendException(desc, e);
			}

			// Also reached after a failed conversion, so the caller's cast then throws and Read<T>
			// returns default(T).
			return value;
		}

		public bool ValueExist(string category, string page, string language, string section, string key)
		{
			// On a miss this also stores "" at that key, and a stored empty string counts as
			// absent.
			string name = Read(category, page, language, section, key, "");
			return !String.IsNullOrEmpty(name);
		}

		public bool HasSingleLanguage(string category, string page)
		{
			// A page with no languages also counts as single.
			return Categories[category].Pages[page].Languages.Count <= 1;
		}

		public bool HasLanguage(string languageID)
		{
			// Normalized like stored names, so null or "" finds *Neutral*; every page of every
			// category is scanned until the first match.
			string lang = GetLanguageName(languageID);

			foreach (Category cat in Categories)
			{
				foreach (Page pg in cat.Pages)
				{
					foreach (Language l in pg.Languages)
					{
						if (l.Name == lang)
							return true;
					}
				}
			}
			return false;
		}

		public bool HasLanguage(string category, string pageName, string languageID)
		{
			ISettingNodeList<Language> langs = Categories[category].Pages[pageName].Languages;
			string lang = GetLanguageName(languageID);

			foreach (Language l in langs)
			{
				if (l.Name == lang)
					return true;
			}
			return false;
		}

		public bool RemoveLanguage(string category, string page, string language)
		{
			ISettingNodeList<Language> langs = Categories[category].Pages[page].Languages;
			string lang = GetLanguageName(language);

			foreach(Language l in langs)
			{
				if(l.Name == lang)
				{
					// Returns right after Remove, so enumeration never continues over the changed
					// list; only the first match is removed.
					langs.Remove(l);
					_Modified = true;
					return true;
				}
			}

			return false;
		}

		public void Save()
		{
			Save(false);
		}

		public void Save(bool clear)
		{
			// The serialization error is dropped here; only the three-argument overload exposes
			// it.
			Exception error;
			Save(clear, out error);
		}

		public void Save(bool clear, out Exception error)
		{
			// Cleared before serializing, so it stays false even when Serialize reports an error
			// through the out parameter.
			_Modified = false;
			SettingsManager.Serialize(this, out error);

			// Clear runs after serializing and sets Modified back to true.
			if(clear)
				Clear();
		}

		public Settings Clone()
		{
			Settings clone = new Settings();
			try
			{
				// EndUpdate in finally keeps the calls paired even when copying throws.
				SettingsManager.BeginUpdate();

				foreach(SettingFullNode node in this)
				{
					// Rebuilds each path in the clone from the enumerated node's five names; the
					// clone's Modified flag stays false.
					clone.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
				}
			}
			finally
			{
				SettingsManager.EndUpdate();
			}
			return clone;
		}

		public void Clear()
		{
			// The next access to Categories creates a new empty list.
			Categories.Clear();
			_Categories = null;
			_Modified = true;
		}

		public void Sort()
		{
			_Modified = true;
			// Each level is sorted before its children, with a new comparer for every list.
			Categories.Sort(new ISettingNodeComparer<Category>());

			foreach (Category c in Categories)
			{
				c.Pages.Sort(new ISettingNodeComparer<Page>());
				foreach (Page p in c.Pages)
				{
					p.Languages.Sort(new ISettingNodeComparer<Language>());
					foreach (Language l in p.Languages)
					{
						l.Sections.Sort(new ISettingNodeComparer<Section>());
						foreach (Section s in l.Sections)
							s.Settings.Sort(new ISettingNodeComparer<Setting>());
					}
				}
			}
		}

		public static Settings Load()
		{
			string settingsPath = SettingsManager.SettingsPath;
			// Returns whatever SettingsManager.Deserialize builds from
			// SettingsManager.SettingsPath; the current instance is not touched.
			return SettingsManager.Deserialize(settingsPath);
		}

        /// <summary>
        /// Undoes the category mapping of EnsureParameters: null and *Root* both become an empty
        /// string.
        /// </summary>
        internal static string GetCategoryName(string name)
        {
            if (name == null)
                return String.Empty;
            if (name == "*Root*")
                return String.Empty;
            return name;
        }

        /// <summary>
        /// Turns *Neutral* and null back into an empty ID, but does not undo the file-extension
        /// mapping of GetLanguageName.
        /// </summary>
        internal static string GetLanguageID(string name)
        {
            if (name == null)
                return String.Empty;
            if (name == "*Neutral*")
                return String.Empty;
            return name;
        }

        /// <summary>
        /// Stores a language by the extension CodeRush.Language.ToFileExt gives, with a leading dot
        /// removed, so a returned ".ext" becomes "ext"; with no CodeRush.Language the name is kept
        /// as given.
        /// </summary>
        internal static string GetLanguageName(string name)
        {
            if (String.IsNullOrEmpty(name))
                return "*Neutral*";
            if (name == "*Neutral*")
                return "*Neutral*";
            if (CodeRush.Language != null)
            {
                name = CodeRush.Language.ToFileExt(name);
                if (name.StartsWith("."))
                    name = name.Substring(1);
            }
            return name;
        }

        public ISettingNodeList<Category> Categories
        {
            get
            {
                if (_Categories == null)
                    _Categories = new ISettingNodeList<Category>();
                return _Categories;
            }
        }

        public bool IsEmpty
        {
            // Reads the field rather than the property, so asking does not create the list.
            get { return _Categories == null || _Categories.Count == 0 ; }
        }

        public bool Modified
        {
            get { return _Modified; }
            set { _Modified = value; }
        }

        #region ISettingNode implementation

        public void Store(XmlTextWriter writer)
        {
            // write only child nodes
            foreach (Category cat in Categories)
                cat.Store(writer);
        }

        public ISettingNode Get(XmlReader reader, string name)
        {
            // root Settings node doesn't have any parent
            return new Settings();
        }

        public string Name
        {
            get { return "Settings"; }
            // Assignments are ignored; Name is always "Settings".
            set { /*nothing to do here*/ }
        }

        #endregion

        #region IEnumerable implementation

        /// <summary>
        /// Yields one SettingFullNode per setting, depth first in category, page, language, section
        /// order; Clone copies the tree through this.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (Category category in Categories)
                foreach (Page page in category.Pages)
                    foreach (Language lang in page.Languages)
                        foreach (Section section in lang.Sections)
                            foreach (Setting setting in section.Settings)
                                yield return new SettingFullNode(category.Name, page.Name, lang.Name, section.Name, setting);
        }

        #endregion
    }
}
