/*
 * Keeps a lazily created two-level table, section name to item name to bool, recording each
 * demandable item's TriggersLoad flag. SetTriggersLoadValue reads the item's section, name and
 * flag, and creates the inner section table when that section is first seen.
 */
#pragma warning disable 1591

namespace DevExpress.ZenmeRix.Loader {
	using DevExpress.ZenmeRix.Collections;
	using System.Collections;

	sealed class UserDemandableItemData {
		static Hashtable _Table;
		UserDemandableItemData() { }
		static Hashtable Table {
			get {
				if (_Table == null)
					_Table = DictionaryFactory.CreateAdaptiveHash();
				return _Table;
			}
		}
		static void AddTriggersLoadValue(string sectionName, string keyName, bool value) {
			Hashtable section = (Hashtable)Table[sectionName];
			if (section == null) {
				section = DictionaryFactory.CreateAdaptiveHash();
				Table.Add(sectionName, section);
			}
			section[keyName] = value;
		}
		internal static void SetTriggersLoadValue(DemandableItem item) {
			string sectionName = item.SectionName;
			string keyName = item.Name;
			bool value = item.TriggersLoad;
			Hashtable section = (Hashtable)Table[sectionName];
			if (section == null) {
				AddTriggersLoadValue(sectionName, keyName, value);
				return;
			}
			// Indexer assignment overwrites an existing key, so setting the same item again keeps
			// only the latest flag.
			section[keyName] = value;
		}
	}
}
