/*
 * Holds the plug-in's settings and loads and saves them through a CodeRush DecoupledStorage.
 * Scalar settings sit in a General section. The don't-show list is stored as a string list of
 * Category.Name keys, and each key has its own section holding category, name and checked flag.
 * Load builds a fresh options object from storage and falls back to constructor defaults, while
 * Save writes everything back and rebuilds the don't-show sections from scratch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace FeatureAdvisor
{
	/// <summary>
	/// One don't-show entry, matched by category and name; DontShow fills Category from the
	/// advice's Type as text.
	/// </summary>
	public class DontShowItem
	{
		public string Category { get; set; }
		public string Name { get; set; }
		public bool Checked { get; set; }

		public DontShowItem(string category, string name, bool check)
		{
			Category = category;
			Name = name;
			Checked = check;
		}
	}
	public class FeatureAdvisorOptions
	{
		#region Editable

		const string STR_General = "General";
		const string STR_Enabled = "Enabled";
		const string STR_MaxHistorySize = "MaxHistorySize";
		const string STR_Notification = "Notification";
		const string STR_AlwaysShowNotificationBar = "AlwaysShowNotificationBar";
		const string STR_FilterBasedOnFeatureStatistics = "FilterBasedOnFeatureStatistics";
		const string STR_DontShow = "DontShow";
		const string STR_DontShowItems = "DontShowItems";
		const string STR_Category = "Category";
		const string STR_Name = "Name";
		const string STR_Checked = "Checked";

		/// <summary>
		/// SaveDontShow passes the Category.Name key, so an entry for category A and name B lives
		/// in section DontShow.A.B.
		/// </summary>
		string GetDontShowItemSection(string item)
		{
			return "DontShow." + item;
		}

		/// <summary>
		/// Replaces the in-memory list wholesale with what storage holds; an entry whose stored
		/// category or name is null or empty is dropped.
		/// </summary>
		private void LoadDontShow(DecoupledStorage storage)
		{
			IList<DontShowItem> dontShowItems = new List<DontShowItem>();
			foreach (string item in storage.ReadStrings(STR_DontShow, STR_DontShowItems))
			{
				string section = GetDontShowItemSection(item);
				string category = storage.ReadString(section, STR_Category, string.Empty);
				string name = storage.ReadString(section, STR_Name, string.Empty);
				bool check = storage.ReadBoolean(section, STR_Checked);

				if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(name))
				{
					dontShowItems.Add(new DontShowItem(category, name, check));
				}
			}
			_DontShow = dontShowItems;
		}

		/// <summary>
		/// Deletes every section named in the stored key list before the list itself, because the
		/// list is the only record of which sections exist; without this, removed entries would
		/// leave stale sections behind.
		/// </summary>
		private void ClearStoredDontShow(DecoupledStorage storage)
		{
			foreach (string item in storage.ReadStrings(STR_DontShow, STR_DontShowItems))
			{
				string section = GetDontShowItemSection(item);
				storage.DeleteKey(section, STR_Category);
				storage.DeleteKey(section, STR_Name);
				storage.DeleteKey(section, STR_Checked);
			}
			storage.DeleteKey(STR_DontShow, STR_DontShowItems);
		}

		private void SaveDontShow(DecoupledStorage storage)
		{
			// Clearing comes first so that items removed from the list since the last save
			// disappear from storage.
			ClearStoredDontShow(storage);
			// With an empty list nothing is written, so a later load reads no keys and yields an
			// empty list.
			if (_DontShow.Count == 0)
			{
				return;
			}

			List<string> names = new List<string>();
			foreach (DontShowItem item in _DontShow)
			{
				names.Add(string.Format("{0}.{1}", item.Category, item.Name));
			}
			storage.WriteStrings(STR_DontShow, STR_DontShowItems, names.ToArray());
			for (int i = 0; i < _DontShow.Count; i++)
			{
				DontShowItem item = _DontShow[i];
				// names was built in the same order as _DontShow, so index i gives this item's own
				// key.
				string section = GetDontShowItemSection(names[i]);

				storage.WriteString(section, STR_Category, item.Category);
				storage.WriteString(section, STR_Name, item.Name);
				storage.WriteBoolean(section, STR_Checked, item.Checked);
			}
		}

		#endregion

		public FeatureAdvisorOptions()
		{
			Enabled = false;
			MaxHistorySize = 20;
			Notification = FeatureAdvisorNotification.StatusBar;
			RangeHighlightingEnabled = true;
			FilterBasedOnFeatureStatistics = false;
			AlwaysShowNotificationBar = false;
		}

		public bool Enabled { get; set; }
		public int MaxHistorySize { get; set; }
		public FeatureAdvisorNotification Notification { get; set; }
		public bool RangeHighlightingEnabled { get; set; }
		public bool FilterBasedOnFeatureStatistics { get; set; }
		public bool AlwaysShowNotificationBar { get; set; }

		#region Don't show list

		/// <summary>
		/// Appends a checked entry without looking for an existing match, so repeating the same
		/// advice adds a second entry with the same key. It then saves all options and asks
		/// CodeRush to reload the OptFeatureAdvisor options.
		/// </summary>
		public void DontShow(FeatureAdvice advice)
		{
			if (advice == null)
			{
				return;
			}

			DontShowItem item = new DontShowItem(advice.Type.ToString(), advice.Name, true);
			_DontShow.Add(item);
			DecoupledStorage storage = CodeRush.Options.GetStorage(typeof(OptFeatureAdvisor));
			if (storage != null)
			{
				Save(storage, this);
			}
			CodeRush.Options.Reload(typeof(OptFeatureAdvisor));
		}

		/// <summary>
		/// Returns the Checked flag of the first entry whose category and name match, or false if
		/// none matches.
		/// </summary>
		public bool IsDontShowChecked(FeatureAdvice advice)
		{
			foreach (DontShowItem item in DontShowItems)
			{
				if (item.Category == advice.Type.ToString() && item.Name == advice.Name)
				{
					return item.Checked;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes every matching entry from the in-memory list only and does not save; the i--
		/// keeps the loop on the element that slid into the freed slot.
		/// </summary>
		public void RemoveDontShowItem(string category, string name)
		{
			if (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(name))
			{
				return;
			}

			for (int i = 0; i < DontShowItems.Count; i++)
			{
				DontShowItem item = DontShowItems[i];
				if (item.Category == category && item.Name == name)
				{
					DontShowItems.RemoveAt(i);
					i--;
				}
			}
		}


		private IList<DontShowItem> _DontShow = new List<DontShowItem>();
		public IList<DontShowItem> DontShowItems
		{
			get { return _DontShow; }
		}
		#endregion

		#region Options

		/// <summary>
		/// Returns a new instance on each access, so changing it never affects other callers.
		/// </summary>
		public static FeatureAdvisorOptions Default
		{
			get
			{
				return new FeatureAdvisorOptions();
			}
		}

		public static FeatureAdvisorOptions Load()
		{
			return Load(AdvisingHelper.GetOptionStorage());
		}

		/// <summary>
		/// A null storage yields defaults, and each missing key falls back to its default value.
		/// RangeHighlightingEnabled is neither read here nor written by Save, so it keeps its
		/// constructor value.
		/// </summary>
		public static FeatureAdvisorOptions Load(DecoupledStorage storage)
		{
			if (storage == null)
			{
				return FeatureAdvisorOptions.Default;
			}
			FeatureAdvisorOptions options = new FeatureAdvisorOptions
			{
				Enabled = storage.ReadBoolean(STR_General, STR_Enabled, FeatureAdvisorOptions.Default.Enabled),
				MaxHistorySize = storage.ReadInt32(STR_General, STR_MaxHistorySize, FeatureAdvisorOptions.Default.MaxHistorySize),
				AlwaysShowNotificationBar = storage.ReadBoolean(STR_General, STR_AlwaysShowNotificationBar, FeatureAdvisorOptions.Default.AlwaysShowNotificationBar),
				FilterBasedOnFeatureStatistics = storage.ReadBoolean(STR_General, STR_FilterBasedOnFeatureStatistics, FeatureAdvisorOptions.Default.FilterBasedOnFeatureStatistics),
				Notification = storage.ReadEnum<FeatureAdvisorNotification>(STR_General, STR_Notification, FeatureAdvisorOptions.Default.Notification)
			};

			options.LoadDontShow(storage);

			return options;
		}

		/// <summary>
		/// Writes the General values, then the don't-show list, and calls UpdateStorage only after
		/// all writes; null storage or options writes nothing.
		/// </summary>
		public static void Save(DecoupledStorage storage, FeatureAdvisorOptions options)
		{
			if (storage == null || options == null)
			{
				return;
			}

			storage.WriteBoolean(STR_General, STR_Enabled, options.Enabled);
			storage.WriteInt32(STR_General, STR_MaxHistorySize, options.MaxHistorySize);
			storage.WriteBoolean(STR_General, STR_AlwaysShowNotificationBar, options.AlwaysShowNotificationBar);
			storage.WriteBoolean(STR_General, STR_FilterBasedOnFeatureStatistics, options.FilterBasedOnFeatureStatistics);
			storage.WriteEnum(STR_General, STR_Notification, options.Notification);

			options.SaveDontShow(storage);

			storage.UpdateStorage();
		}
		#endregion
	}
}
