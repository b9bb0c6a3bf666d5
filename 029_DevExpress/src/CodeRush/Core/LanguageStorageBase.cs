/*
 * Caches one loaded item per language ID and writes them all back through DecoupledStorage. Ensure
 * loads an item on first request by opening a storage with that language set and calling the
 * subclass's LoadItem. GetValue goes through Ensure, while SetValue only replaces the cached
 * entry. Store walks every cached entry and hands it to StoreItem with the matching language. A
 * null or empty language ID is keyed as *Neutral* and turned back into an empty ID when storing.
 */
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core {
	public abstract class LanguageStorageBase {
		protected const string STR_Neutral = "*Neutral*";
		#region Private Members
		private System.Collections.Hashtable _StorageTable;
		private string _Category;
		private string _PageName;
		private DecoupledStorage _Storage;
		#endregion
		protected abstract object LoadItem(DecoupledStorage storage);
		protected abstract void StoreItem(DecoupledStorage storage, object item);
		public LanguageStorageBase(string category, string pageName) 
			: this(category, pageName, null) {
		}
		public LanguageStorageBase(string category, string pageName, DecoupledStorage storage) {
			_Storage = storage;
			_Category = category;
			if (_Category == null)
				_Category = string.Empty;
			_PageName = pageName;
			if (_PageName == null)
				_PageName = string.Empty;
		}
		#region Private Properties
		private System.Collections.Hashtable StorageTable {
			get {
				if (_StorageTable == null)
					_StorageTable = DictionaryFactory.CreateAdaptiveHash();
				return _StorageTable;
			}
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Uses the storage given to the constructor when there is one; otherwise it opens a new
		/// storage for the category and page on every call.
		/// </summary>
		private DecoupledStorage GetStorage() {
			if (_Storage != null)
				return _Storage;
			return new DecoupledStorage(_Category, _PageName);
		}
		private string GetValidHashKey(string languageID) {
			if (languageID == null || languageID == string.Empty)
				return STR_Neutral;
			return languageID;
		}
		private string GetValidLanguageID(string key) {
			if (key == null || key == STR_Neutral)
				return string.Empty;
			return key;
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Loads the item first if it is not cached, so the first call for a language may read from
		/// storage.
		/// </summary>
		protected object GetValue(string languageID) {
			Ensure(languageID);
			return StorageTable[GetValidHashKey(languageID)];
		}
		/// <summary>
		/// Replaces the cached entry without loading; the value reaches storage only on the next
		/// Store.
		/// </summary>
		protected void SetValue(string languageID, object value) {
			StorageTable[GetValidHashKey(languageID)] = value;
		}
		#endregion
		/// <summary>
		/// Dropping the cache makes the next GetValue or Ensure reload from storage, and unsaved
		/// values are lost.
		/// </summary>
		public void Clear() {
			StorageTable.Clear();
		}
		public bool Contains(string languageID) {
			return StorageTable.ContainsKey(GetValidHashKey(languageID));
		}
		public void Ensure(string languageID) {
			string key = GetValidHashKey(languageID);
			if (!StorageTable.ContainsKey(key)) {
				using (DecoupledStorage storage = GetStorage()) {
					storage.LanguageID = languageID;
					StorageTable[key] = LoadItem(storage);
				}
			}
		}
		public void Store() {
			using (DecoupledStorage storage = GetStorage()) {
				foreach (System.Collections.DictionaryEntry entry in StorageTable) {
					storage.LanguageID = GetValidLanguageID((string)entry.Key);
					StoreItem(storage, entry.Value);
				}
			}
		}
		#region Public Properties
		public string Category {
			get { return _Category; }
		}
		public string PageName {
			get { return _PageName; }
		}
		#endregion
	}
}
