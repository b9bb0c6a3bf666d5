/*
 * Keeps a static map from each refactoring provider's DisplayName to an enabled flag, stored in
 * DecoupledStorage under "Editor\\Refactoring"/"Catalog". Load rebuilds the map from the current
 * providers, all enabled, then overrides the flags with stored entries matched by name. Save
 * writes a Count under "General" plus numbered Name/Enabled pairs. IsEnabled loads the map on
 * first use.
 */
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor;

namespace DevExpress.Refactor.Core {
	public sealed class RefactoringListOptions {
		const string STR_RefactoringsList = "RefactoringsList";
		const string STR_Count = "Count";
		const string STR_Name = "Name";
		const string STR_Enabled = "Enabled";
		private static Hashtable _RefactoringsList;
		private RefactoringListOptions() { }
		private static Hashtable EnumerateRefactorings() {
			// The shared field is reassigned here, so any earlier list or SetList contents are
			// discarded.
			_RefactoringsList = new Hashtable();
			RefactoringProviderBase[] refactorings = DevExpress.CodeRush.Core.CodeRush.Refactoring.Providers;
			if(refactorings == null) {
				return _RefactoringsList;
			}
			foreach(RefactoringProviderBase plugIn in refactorings) {
				_RefactoringsList.Add(plugIn.DisplayName, true);
			}
			return _RefactoringsList;
		}
		public static void Load(DecoupledStorage storage) {
			_RefactoringsList = EnumerateRefactorings();
			if(storage == null) {
				return;
			}
			// A missing Count reads as 0, leaving every provider enabled.
			int count = storage.ReadInt32("General", STR_Count, 0);
			for(int i = 0; i < count; i++) {
				string refactoringName = storage.ReadString(STR_RefactoringsList, STR_Name + i.ToString(), string.Empty);
				bool enabled = storage.ReadBoolean(STR_RefactoringsList, STR_Enabled + i.ToString(), true);
				// Stored names that match no current provider are dropped and will be missing from
				// the next Save.
				if(_RefactoringsList.ContainsKey(refactoringName)) {
					_RefactoringsList[refactoringName] = enabled;
				}
			}
		}
		public static void Load() {
			Load(new DecoupledStorage("Editor\\Refactoring", "Catalog"));
		}
		public static void Save(DecoupledStorage storage) {
			if(storage == null) {
				return;
			}
			int count = _RefactoringsList.Count;
			storage.WriteInt32("General", STR_Count, count);
			int i = 0;
			// The numbering follows Hashtable enumeration order, which can change between saves;
			// Load matches entries by name, not by position.
			foreach(string key in _RefactoringsList.Keys) {
				storage.WriteString(STR_RefactoringsList, STR_Name + i.ToString(), key);
				storage.WriteBoolean(STR_RefactoringsList, STR_Enabled + i.ToString(), (bool)_RefactoringsList[key]);
				i++;
			}
		}
		public static bool IsEnabled(string refactoringName) {
			if(_RefactoringsList == null) {
				Load();
			}
			// Names absent from the map count as enabled, so IsEnabled("X") is true unless "X" is
			// mapped to false.
			return !_RefactoringsList.ContainsKey(refactoringName) || (bool)_RefactoringsList[refactoringName];
		}
		public static void SetList(Hashtable list) {
			if(list == null) {
				list = new Hashtable();
			}
			_RefactoringsList = list;
		}
		/// <summary>
		/// Reloads from storage first, so changes made through SetList but not yet saved are
		/// replaced.
		/// </summary>
		public static Hashtable GetList(DecoupledStorage storage) {
			Load(storage);
			return _RefactoringsList;
		}
	}
}
