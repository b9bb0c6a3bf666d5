/*
 * Keeps per-provider code-issue settings in a list: enabled flag, issue type, metric type and
 * weight, and disabled languages. The list can be persisted to an XML file through XmlSerializer,
 * or to a DecoupledStorage catalog whose keys end in the item's index. A lazily loaded static
 * instance serves the static lookup helpers, and Initialize, Load and SetNewOptions replace it.
 * Apply pushes stored values onto live providers and creates entries for unknown ones, while the
 * Get methods fall back to provider defaults when a stored value is None. SetNewOptions compares
 * the old and new settings and raises a suppression-changed event listing the differences.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{	
	[XmlRoot("CodeIssues")]
	public class CodeIssueProviderOptions
	{
		private const string STR_Count = "Count";
		private const string STR_General = "General";
		/// <summary>
		/// Shared instance behind the static helpers. It stays null until Instance is first read or
		/// one of the static loaders runs.
		/// </summary>
		private static CodeIssueProviderOptions _Instance;
		/// <summary>
		/// Name index, built from Items on first use and extended by Add. It is not rebuilt when
		/// Items is reassigned.
		/// </summary>
		private Dictionary<string, CodeIssueProviderOptionsItem> _ProvidersByName;
		private List<CodeIssueProviderOptionsItem> _Items;
		private string _FileName;

		/// <summary>
		/// Instances come only from the static factories and deserialization, and they start with
		/// an empty item list.
		/// </summary>
		private CodeIssueProviderOptions()
		{
			_Items = new List<CodeIssueProviderOptionsItem>();
		}

		public static CodeIssueProviderOptions Instance
		{
			get
			{
				// First access loads from the default storage catalog.
				if (_Instance == null)
					_Instance = Load(DefaultCodeIssuesStorage);
				return _Instance;
			}
		}

		/// <summary>
		/// Reads entries with suffixes "0" through count-1. An entry with no provider name comes
		/// back null and is skipped, so Items can end up shorter than count.
		/// </summary>
		private void Load(DecoupledStorage storage, int count)
		{
			if (storage == null || count == 0)
				return;
			for (int i = 0; i < count; i++)
			{
				CodeIssueProviderOptionsItem item = CodeIssueProviderOptionsItem.Load(storage, i.ToString());
				if (item != null)
					_Items.Add(item);
			}
		}
		private Dictionary<string, CodeIssueProviderOptionsItem> ProvidersByName
		{
			get
			{
				// Built by indexer assignment, so a duplicate provider name does not throw: the
				// later item wins. With two items named "X", the index maps X to the second item
				// while Items keeps both.
				if (_ProvidersByName == null)
				{
					_ProvidersByName = new Dictionary<string, CodeIssueProviderOptionsItem>();
					foreach (CodeIssueProviderOptionsItem item in Items)
						_ProvidersByName[item.ProviderName] = item;
				}
				return _ProvidersByName;
			}
		}
		internal static DecoupledStorage DefaultCodeIssuesStorage
		{
			// Creates a new storage object on every access.
			get { return new DecoupledStorage(@"Editor\Code Analysis", "Catalog"); }
		}

		/// <summary>
		/// Seeds a new entry from the provider's current Enabled flag and its defaults.
		/// Dictionary.Add throws if the name is already indexed. Apply and GetItemFor call this
		/// only after a failed lookup, but in BuildDefault two providers with the same name make it
		/// throw. The entry is indexed before it is appended to the list.
		/// </summary>
		private CodeIssueProviderOptionsItem Add(CodeIssueProvider provider)
		{
			CodeIssueProviderOptionsItem item = new CodeIssueProviderOptionsItem();
			item.ProviderName = provider.ProviderName;
			item.Enabled = provider.Enabled;
			item.IssueType = provider.DefaultIssueType;
			item.MetricType = provider.DefaultMetricType;
            item.MetricWeight = provider.DefaultMetricWeight;
			ProvidersByName.Add(provider.ProviderName, item);
			_Items.Add(item);
			return item;
		}

        private static bool NullOrEmpty(string[] arr)
        {
            return arr == null || arr.Length == 0; 
        }

        /// <summary>
        /// Returns the members of str1 that are absent from str2, compared case-insensitively. An
        /// empty or null str1 gives null, and an empty or null str2 gives str1 itself. Example:
        /// {"CSharp","Basic"} minus {"csharp"} gives {"Basic"}.
        /// </summary>
        private static string[] GetDifference(string[] str1, string[] str2)
        {
            if (str1 == null || str1.Length == 0)
                return null;
            if (str2 == null || str2.Length == 0)
                return str1;
            List<string> languageDif = new List<string>();
            foreach (string lang1 in str1)
            {
                bool exists = true;
                foreach (string lang2 in str2)
                {
                    if (String.Compare(lang1, lang2, true) == 0)
                        exists = false;
                }
                if (exists)
                    languageDif.Add(lang1);
            }
            return languageDif.ToArray();
        }

		private static void CompareCodeIssueProviders(CodeIssueProviderOptions oldList, CodeIssueProviderOptions newList)
		{
			// Only provider-level changes are reported. The scope-change list is always empty, and
			// the event is raised with a null sender.
			List<ProviderSuppressionChange> changes = GetSuppressionChanges(oldList, newList);
			CodeIssueSuppressionChanges suppressInfo = new CodeIssueSuppressionChanges();
			suppressInfo.SuppressionChanges = changes;
			suppressInfo.ScopeChanges = new List<ProviderSuppressionScopeChange>();
			EventNexus.OnCodeIssueSuppressionChanged(null, new CodeIssueSuppressionChangedEventArgs(suppressInfo));
		}

        private static List<ProviderSuppressionChange> GetSuppressionChanges(CodeIssueProviderOptions oldList, CodeIssueProviderOptions newList)
        {
            List<ProviderSuppressionChange> suppressionChanges = new List<ProviderSuppressionChange>();
            // Only old entries are walked, so a provider that exists only in the new options
            // produces no change. One entry can produce several changes: enable, type and
            // language, each checked separately.
            foreach (CodeIssueProviderOptionsItem oldItem in oldList.ActiveItems)
            {
                CodeIssueProviderOptionsItem newItem = FindByProviderName(newList, oldItem.ProviderName);
                if (newItem == null)
                {
                    // A provider missing from the new options is reported as disabled.
                    ProviderSuppressionEnableChange item = new ProviderSuppressionEnableChange(oldItem.ProviderName);
                    item.Enabled = false;
                    suppressionChanges.Add(item);
                    continue;
                }
                if (oldItem.Enabled != newItem.Enabled)
                {
                    ProviderSuppressionEnableChange item = new ProviderSuppressionEnableChange(oldItem.ProviderName);
                    item.Enabled = newItem.Enabled;
                    suppressionChanges.Add(item);
                }
                if (oldItem.IssueType != newItem.IssueType || oldItem.MetricType != newItem.MetricType)
                {
                    ProviderSuppressionIssueTypeChange item = new ProviderSuppressionIssueTypeChange(oldItem.ProviderName);
                    item.IssueType = newItem.IssueType;
                    item.MetricType = newItem.MetricType;
                    suppressionChanges.Add(item);
                }
                // Despite their names, the first local holds languages that were disabled before
                // but are not now (re-enabled), and the second holds languages newly disabled. The
                // assignments below cross them over. Example: old {A}, new {B} gives
                // disabledLanguages={A} and enabledLanguages={B}, so the change lists B as
                // disabled and A as enabled.
                string[] disabledLanguages = GetDifference(oldItem.DisabledLanguages, newItem.DisabledLanguages);
                string[] enabledLanguages = GetDifference(newItem.DisabledLanguages, oldItem.DisabledLanguages);
                if (!NullOrEmpty(enabledLanguages) || !NullOrEmpty(disabledLanguages))
                {
                    ProviderSuppressionLanguageSetChange item = new ProviderSuppressionLanguageSetChange(oldItem.ProviderName);
                    item.DisabledLanguages = enabledLanguages;
                    item.EnabledLanguages = disabledLanguages;
                    suppressionChanges.Add(item);
                }
            }
            return suppressionChanges;
        }
		private static CodeIssueProviderOptionsItem FindByProviderName(CodeIssueProviderOptions options, string providerName)
		{
			// Returns null for missing options or an empty name, which the caller treats as a
			// removed provider.
			if (options == null || String.IsNullOrEmpty(providerName))
				return null;
			return options.GetItemByName(providerName);
		}

		/// <summary>
		/// For each known provider, a stored value that is set is copied onto the provider. A
		/// stored value that is unset (None, or weight 0) is filled from the provider's default
		/// instead, so this also changes the options. A provider with no entry gets one built from
		/// its defaults, and nothing is copied onto it.
		/// </summary>
		public void Apply(IEnumerable<CodeIssueProvider> providers)
		{
			if (providers == null)
				return;
			CodeIssueProviderOptionsItem item;
			foreach (CodeIssueProvider prov in providers)
			{
				if (ProvidersByName.TryGetValue(prov.ProviderName, out item))
				{
					prov.Enabled = item.Enabled;
					if (item.IssueType != CodeIssueType.None)
						prov.IssueType = item.IssueType;
					else
						item.IssueType = prov.DefaultIssueType;
					if (item.MetricType != MetricType.None)
						prov.MetricType = item.MetricType;
					else
						item.MetricType = prov.DefaultMetricType;
                    // Providers with a complex metric weight neither take nor supply a stored
                    // weight.
                    if (!prov.HasComplexMetricWeight)
                    {
					    // Zero means unset, so a stored weight of exactly 0 is never applied and
					    // is replaced by the default.
					    if (item.MetricWeight != 0)
                            prov.MetricWeight = item.MetricWeight;
                        else
                            item.MetricWeight = prov.DefaultMetricWeight;
                    }
				}
				else
					Add(prov);
			}
		}
		/// <summary>
		/// Like Apply, but it only fills unset stored values. It never changes providers and never
		/// adds entries for unknown ones.
		/// </summary>
		public void SetDefaultsFrom(IEnumerable<CodeIssueProvider> providers)
		{
			if (providers == null)
				return;
			CodeIssueProviderOptionsItem item;
			foreach (CodeIssueProvider prov in providers)
			{
				if (ProvidersByName.TryGetValue(prov.ProviderName, out item))
				{
					if (item.IssueType == CodeIssueType.None)
						item.IssueType = prov.DefaultIssueType;
					if (item.MetricType == MetricType.None)
						item.MetricType = prov.DefaultMetricType;
                    if (item.MetricWeight == 0 && !prov.HasComplexMetricWeight)
                        item.MetricWeight = prov.DefaultMetricWeight;
				}
			}
		}

		/// <summary>
		/// Builds a fresh list with one default entry per provider. Unlike Apply, a null sequence
		/// is not checked.
		/// </summary>
		public static CodeIssueProviderOptions BuildDefault(IEnumerable<CodeIssueProvider> providers)
		{
			CodeIssueProviderOptions list = new CodeIssueProviderOptions();
			foreach (CodeIssueProvider prov in providers)
				list.Add(prov);

			return list;
		}
		/// <summary>
		/// A missing file gives empty options with a null FileName. Only this overload records
		/// FileName.
		/// </summary>
		public static CodeIssueProviderOptions Load(string path)
		{
			if (!File.Exists(path))
				return new CodeIssueProviderOptions();
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				XmlSerializer ser = new XmlSerializer(typeof(CodeIssueProviderOptions), new Type[] { typeof(CodeIssueProviderOptionsItem) });

				CodeIssueProviderOptions me = (CodeIssueProviderOptions)ser.Deserialize(fs);

				me._FileName = path;
				return me;
			}
		}
		public static void Save(CodeIssueProviderOptions options, string path)
		{
			// The file is deleted first because FileMode.OpenOrCreate does not truncate. Without
			// this, a shorter document would leave the old tail behind.
			if (File.Exists(path))
				File.Delete(path);
			using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
			{
				XmlSerializer ser = new XmlSerializer(typeof(CodeIssueProviderOptions), new Type[] { typeof(CodeIssueProviderOptionsItem) });
				ser.Serialize(fs, options);
			}
		}
		public static void Initialize(DecoupledStorage storage)
		{			
			// Replaces the shared instance without comparing or raising the change event, unlike
			// SetNewOptions.
			_Instance = Load(storage);
		}
		public static CodeIssueProviderOptions Load(DecoupledStorage storage)
		{
			if (storage == null)
				return new CodeIssueProviderOptions();
			// The entry count lives under "General"/"Count". A null storage or a count of zero
			// gives empty options.
			int count = storage.ReadInt32(STR_General, STR_Count, 0);
			if (count == 0)
				return new CodeIssueProviderOptions();
			CodeIssueProviderOptions me = new CodeIssueProviderOptions();
			me.Load(storage, count);
			return me;
		}
		public static void Load()
		{
			_Instance = Load(DefaultCodeIssuesStorage);
		}

		/// <summary>
		/// Writes the count first, then each entry with its index as suffix. Load reads only as
		/// many entries as Count says, so higher-index keys left by an earlier, longer save are
		/// ignored.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			int count = _Items != null ? _Items.Count : 0;
			storage.WriteInt32(STR_General, STR_Count, count);
			for (int i = 0; i < count; i++)
				_Items[i].Save(storage, i.ToString());
		}

		/// <summary>
		/// The stored type wins when set. An unknown provider or a None value falls back to the
		/// provider's default.
		/// </summary>
		public CodeIssueType GetIssueType(CodeIssueProvider provider)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(provider.ProviderName, out item))
			{
				if (item.IssueType != CodeIssueType.None)
					return item.IssueType;
			}
			return provider.DefaultIssueType;
		}
		public MetricType GetIssueMetricType(CodeIssueProvider provider)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(provider.ProviderName, out item))
			{
				if (item.MetricType != MetricType.None)
					return item.MetricType;
			}
			return provider.DefaultMetricType;
		}
        /// <summary>
        /// The check looks at MetricType, not at the weight. An entry with a metric type and weight
        /// 0 therefore returns 0, while an entry with MetricType.None returns the default weight.
        /// </summary>
        public double GetIssueMetricWeight(CodeIssueProvider provider)
        {
            CodeIssueProviderOptionsItem item;
            if (ProvidersByName.TryGetValue(provider.ProviderName, out item))
            {
                if (item.MetricType != MetricType.None)
                    return item.MetricWeight;
            }
            return provider.DefaultMetricWeight;
        }

		/// <summary>
		/// The static helpers return a neutral value for a null provider: None, true or 0.
		/// Otherwise they consult the shared instance, which is loaded on first use.
		/// </summary>
		public static CodeIssueType GetCodeIssueType(CodeIssueProvider provider)
		{
			if (provider == null)
				return CodeIssueType.None;
			return Instance.GetIssueType(provider);
		}
		/// <summary>
		/// A provider with no entry counts as enabled for every language.
		/// </summary>
		public bool IsEnabledLanguageID(CodeIssueProvider provider, string languageID)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(provider.ProviderName, out item))
				return item.IsEnabledLanguageID(languageID);
			return true;
		}
        public static bool IsEnabledLanguage(CodeIssueProvider provider, string languageID)
        {
            if (provider == null)
                return true;
            return Instance.IsEnabledLanguageID(provider, languageID);
        }
		public static MetricType GetMetricType(CodeIssueProvider provider)
		{
			if (provider == null)
				return MetricType.None;
			return Instance.GetIssueMetricType(provider);
		}
        public static double GetMetricWeight(CodeIssueProvider provider)
        {
            if (provider == null)
                return 0;
            return Instance.GetIssueMetricWeight(provider);
        }
		/// <summary>
		/// These mutators change existing entries only; an unknown provider name is ignored.
		/// </summary>
		public void DisableCodeIssue(string providerName)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(providerName, out item))
				item.Enabled = false;
		}

		/// <summary>
		/// Has the same effect as DisableLanguage.
		/// </summary>
		public void DisableCodeIssue(string providerName, string languageID)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(providerName, out item))
				item.DisableLanguage(languageID);
		}
				
		public void EnableCodeIssue(string providerName)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(providerName, out item))
				item.Enabled = true;
		}
				
		public void DisableLanguage(string providerName, string languageId)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(providerName, out item))
				item.DisableLanguage(languageId);				
		}

		/// <summary>
		/// An unknown provider counts as enabled.
		/// </summary>
		public bool IsEnabled(string providerName)
		{
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(providerName, out item))
				return item.Enabled;
			return true;
		}
		public CodeIssueProviderOptionsItem GetItemByName(string providerName)
		{
			if (String.IsNullOrEmpty(providerName))
				return null;
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(providerName, out item))
				return item;
			return null;
		}
		/// <summary>
		/// Unlike GetItemByName, this adds a default entry for an unknown provider, so a lookup can
		/// grow the options.
		/// </summary>
		public CodeIssueProviderOptionsItem GetItemFor(CodeIssueProvider provider)
		{
			if (provider == null)
				return null;		
			CodeIssueProviderOptionsItem item;
			if (ProvidersByName.TryGetValue(provider.ProviderName, out item))
				return item;
			return Add(provider);
		}

		public static void SetNewOptions(CodeIssueProviderOptions newOptions)
		{
			// The old options are captured first; reading Instance loads them if nothing was
			// loaded yet. The new options are installed before the comparison raises its event, so
			// handlers that use the static helpers see the new settings.
			CodeIssueProviderOptions options = Instance;
			_Instance = newOptions;
			CompareCodeIssueProviders(options, newOptions);
		}

		public IEnumerable<CodeIssueProviderOptionsItem> ActiveItems
		{
			// Returns the same list as Items, without filtering.
			get { return Items; }
		}

		public string FileName { get { return _FileName; } }

		/// <summary>
		/// Each entry is serialized as a CodeIssue element under the CodeIssues root.
		/// </summary>
		[XmlElement("CodeIssue")]
		public List<CodeIssueProviderOptionsItem> Items
		{
			get { return _Items; }
			set { _Items = value; }
		}
	}
	/// <summary>
	/// Settings for one provider. In DecoupledStorage they live in the CodeIssuesList section under
	/// keys made of a field name plus the entry's index; in XML the name is an attribute and the
	/// rest are elements.
	/// </summary>
	public class CodeIssueProviderOptionsItem : IComparable
	{
		private const string STR_ProviderName = "ProviderName";
		private const string STR_Enabled = "Enabled";
		private const string STR_IssueType = "IssueType";
		private const string STR_MetricType = "MetricType";
		private const string STR_MetricWeight = "Metric Weight";
		private const string STR_DisabledLanguages = "Disabled Languages";
		private const string STR_CodeIssuesList = "CodeIssuesList";
		private string _Name;
		private bool _Enabled;
		private CodeIssueType _IssueType;
        private MetricType _MetricType;
        private List<string> _DisabledLanguages;
        private double _MetricWeight;
		public void Save(DecoupledStorage storage, string suffix)
		{
			// With suffix "3", the keys are "ProviderName3", "Enabled3", and so on, down to
			// "Metric Weight3" and "Disabled Languages3".
			storage.WriteString(STR_CodeIssuesList, STR_ProviderName + suffix, ProviderName);
			storage.WriteBoolean(STR_CodeIssuesList, STR_Enabled + suffix, Enabled);
			storage.WriteEnum(STR_CodeIssuesList, STR_IssueType + suffix, IssueType);
			storage.WriteEnum(STR_CodeIssuesList, STR_MetricType + suffix, MetricType);
            storage.WriteDouble(STR_CodeIssuesList, STR_MetricWeight + suffix, MetricWeight);
			storage.WriteStrings(STR_CodeIssuesList, STR_DisabledLanguages + suffix, DisabledLanguages);
		}
		public static CodeIssueProviderOptionsItem Load(DecoupledStorage storage, string suffix)
		{
			// Every value is read before the name check. An entry with an empty name returns null,
			// and the caller skips it.
			string providerName = storage.ReadString(STR_CodeIssuesList, STR_ProviderName + suffix, "");
			// Defaults for missing keys: enabled, types None, weight 0, and no disabled languages.
			bool enabled = storage.ReadBoolean(STR_CodeIssuesList, STR_Enabled + suffix, true);
			CodeIssueType issueType = storage.ReadEnum(STR_CodeIssuesList, STR_IssueType + suffix, CodeIssueType.None);
			MetricType metricType = storage.ReadEnum(STR_CodeIssuesList, STR_MetricType + suffix, MetricType.None);
            double metricWeight = storage.ReadDouble(STR_CodeIssuesList, STR_MetricWeight + suffix, 0);
			string[] disabledLanguages = storage.ReadStrings(STR_CodeIssuesList, STR_DisabledLanguages + suffix, null);
			if (String.IsNullOrEmpty(providerName))
				return null;
			CodeIssueProviderOptionsItem item = new CodeIssueProviderOptionsItem();
			item.ProviderName = providerName;
			item.Enabled = enabled;
			item.IssueType = issueType;
			item.MetricType = metricType;
			item.MetricWeight = metricWeight;
			item.DisabledLanguages = disabledLanguages;
			return item;
		}
		/// <summary>
		/// Matching is case-sensitive here, unlike the case-insensitive comparison used when
		/// diffing options. A null or empty language ID always counts as enabled.
		/// </summary>
		public bool IsEnabledLanguageID(string languageID)
		{
			if (String.IsNullOrEmpty(languageID) || _DisabledLanguages == null)
				return true;
			return !_DisabledLanguages.Contains(languageID);
		}
		public void DisableLanguage(string languageID)
		{
			if (String.IsNullOrEmpty(languageID))
				return;
			// The list is created on first use and kept free of duplicates.
			if (_DisabledLanguages == null)
				_DisabledLanguages = new List<string>();
			if(!_DisabledLanguages.Contains(languageID))
				_DisabledLanguages.Add(languageID);			
		}
		public void EnableLanguage(string languageID)
		{
			if (String.IsNullOrEmpty(languageID))
				return;
			if (_DisabledLanguages == null || !_DisabledLanguages.Contains(languageID))
				return;
			// Removes one occurrence, which is enough because DisableLanguage never adds
			// duplicates.
			_DisabledLanguages.Remove(languageID);
		}

		public int CompareTo(object obj)
		{
			// A non-item compares equal to anything. Items order by a culture-sensitive comparison
			// of provider names.
			CodeIssueProviderOptionsItem other = obj as CodeIssueProviderOptionsItem;
			if (other == null)
				return 0;
			return String.Compare(ProviderName, other.ProviderName);
		}
		[XmlAttribute(STR_ProviderName)]
        public string ProviderName
		{
			get { return _Name; }
			set { _Name = value; }
		}

		[XmlElement(STR_Enabled)]
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		[XmlElement(STR_IssueType)]
		public CodeIssueType IssueType
		{
			get { return _IssueType; }
			set { _IssueType = value; }
		}
		[XmlElement(STR_MetricType)]
		public MetricType MetricType
		{
			get { return _MetricType; }
			set { _MetricType = value; }
		}
        [XmlElement(STR_MetricWeight)]
        public double MetricWeight
        {
            get { return _MetricWeight; }
            set { _MetricWeight = value; }
        }
        [XmlElement(STR_DisabledLanguages)]
        public string[] DisabledLanguages
        {
            // Both accessors copy, so changing the array a caller passed in or got back does not
            // change the item.
            get { return _DisabledLanguages == null ? null : _DisabledLanguages.ToArray(); }
            set { _DisabledLanguages = value == null ? null : new List<string>(value); }
        }
    }
}
