/*
 * Saves which code-issue providers are enabled to an XML file with a CodeIssues root and one
 * CodeIssue element per provider, matched by display name. BuildDefault captures the current state
 * of a provider list, and Save writes it. Load reads the file back, and Apply copies the stored
 * Enabled flags onto live providers.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone
{
    [XmlRoot("CodeIssues")]
    public class ProviderOptions
    {
        string _FileName;
        Dictionary<string, ProviderOption> _ProvidersByName;
        /// <summary>
        /// Private, so outside code obtains instances through BuildDefault or Load.
        /// </summary>
        ProviderOptions()
        {
            Options = new List<ProviderOption>();
        }

        /// <summary>
        /// Providers with no stored entry keep their current Enabled value.
        /// </summary>
        public void Apply(IEnumerable<CodeIssueProvider> providers)
        {
            if (providers == null)
                return;
            ProviderOption o;
            foreach (var item in providers)
                if (ProvidersByName.TryGetValue(item.DisplayName, out o))
                    item.Enabled = o.Enabled;
        }

        /// <summary>
        /// Built lazily on first use and never rebuilt, so entries added to Options afterwards are
        /// not seen by Apply. When names repeat, the last entry wins.
        /// </summary>
        Dictionary<string, ProviderOption> ProvidersByName
        {
            get
            {
                if (_ProvidersByName == null)
                {
                    _ProvidersByName = new Dictionary<string, ProviderOption>();
                    foreach (var item in Options)
                        _ProvidersByName[item.Name] = item;
                }
                return _ProvidersByName;
            }
        }

        public static ProviderOptions BuildDefault(IEnumerable<CodeIssueProvider> items)
        {
            ProviderOptions defaults = new ProviderOptions();
            foreach (var item in items)
            {
                var option = new ProviderOption { Name = item.DisplayName, Enabled = item.Enabled };
                defaults.Options.Add(option);
            }
            return defaults;
        }

        /// <summary>
        /// A missing file yields empty options whose FileName stays null. Only a loaded file
        /// records its path.
        /// </summary>
        public static ProviderOptions Load(string path)
        {
            if (!File.Exists(path))
                return new ProviderOptions { };
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var serializer = new XmlSerializer(typeof(ProviderOptions), new Type[] { typeof(ProviderOption) });
                var options = ((ProviderOptions)serializer.Deserialize(stream));
                options._FileName = path;
                return options;
            }
        }

        public static void Save(ProviderOptions options, string path)
        {
            // The old file is deleted first because OpenOrCreate does not truncate. Otherwise,
            // shorter output would leave trailing bytes of the previous content.
            if (File.Exists(path))
                File.Delete(path);
            using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
            {
                var serializer = new XmlSerializer(typeof(ProviderOptions), new Type[] { typeof(ProviderOption) });
                serializer.Serialize(stream, options);
            }
        }

        [XmlElement("CodeIssue")]
        public List<ProviderOption> Options { get; set; }
        public string FileName { get { return _FileName; } }
    }

    public class ProviderOption
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlElement("Enabled")]
        public bool Enabled { get; set; }
    }
}
