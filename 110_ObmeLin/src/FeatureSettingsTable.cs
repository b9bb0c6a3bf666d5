/*
 * Maps feature names to their settings and stores the table's index in storage. The General
 * section holds Count, and the Features section holds F0, F1 and so on, each naming one feature.
 * Each feature's own values sit under its name, written by FeatureSettings.Save and read by
 * FeatureSettings.Load. Save and Load wrap the storage in using and so dispose it, which means a
 * caller cannot reuse it afterwards.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Collections.Generic;

namespace ObmeLin
{
	public class FeatureSettingsTable : Dictionary<string, FeatureSettings>
	{
		private const string STR_General = "General";
		private const string STR_Features = "Features";
		private const string STR_F = "F";
		private const string STR_Count = "Count";

		/// <summary>
		/// When the name is absent or maps to null, a new Enabled entry is created and added before
		/// the state is set.
		/// </summary>
		public void ChangeState(string name, FeatureState state)
		{
            
			FeatureSettings settings = null;
			if (ContainsKey(name))
				settings = this[name];
			if (settings == null)
			{
				settings = new FeatureSettings(name);
				Add(name, settings);
			}
			settings.State = state;
		}
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// The keys are copied into an array so that index i picks a fixed F{i} slot; for
			// example, three entries write Count 3 and the slots F0, F1 and F2.
			string[] keys = new string[Count];
			Keys.CopyTo(keys, 0);
			using (storage)
			{
				storage.WriteInt32(STR_General, STR_Count, Count);
				for (int i = 0; i < keys.Length; i++)
				{
					string name = keys[i];
					string path = String.Format("{0}{1}", STR_F, i);
					storage.WriteString(STR_Features, path, name);
					this[name].Save(storage);
				}
			}
		}
        /// <summary>
        /// Writes only the count and the name slots, not each feature's values, and it neither
        /// checks storage for null nor disposes it.
        /// </summary>
        public void SaveCount(DecoupledStorage storage)
        {
            storage.WriteInt32(STR_General, STR_Count, Count);
            string[] keys = new string[Count];
            Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                string name = keys[i];
                string path = String.Format("{0}{1}", STR_F, i);
                storage.WriteString(STR_Features, path, name);
            }

        } 
        public void Load(DecoupledStorage storage)
		{
			// The table is cleared first, so a null storage leaves it empty.
			Clear();
			if (storage == null)
				return;

			using (storage)
			{
				int count = storage.ReadInt32(STR_General, STR_Count, 0);
				for (int i = 0; i < count; i++)
				{
					string path = String.Format("{0}{1}", STR_F, i);
					string name = storage.ReadString(STR_Features, path, string.Empty);
					// Empty or absent F{i} slots are skipped, so the table can end up with fewer
					// than count entries; a repeated name keeps the last settings read.
					if (!string.IsNullOrEmpty(name))
					{
						FeatureSettings settings = new FeatureSettings(name);
						settings.Load(storage);
						this[name] = settings;
					}
				}
			}
		}
		/// <summary>
		/// Unknown names and null entries both report Missing.
		/// </summary>
		public FeatureState GetFeatureState(string name)
		{
			if (!ContainsKey(name))
				return FeatureState.Missing;
			FeatureSettings result = this[name];
			if (result != null)
				return result.State;
			return FeatureState.Missing;
		}
	}
}
