/*
 * Keeps enabled flags for refactoring, navigation, code-modification and Intellisense completion
 * providers in static lists, and forwards code-issue settings to CodeIssueProviderOptions. Loading
 * a kind rebuilds its list from the providers currently registered, each marked enabled, then
 * applies Enabled flags read from storage by matching provider names, and saving writes the cached
 * list back by index. The Is...Enabled queries load a list lazily on first use and treat names not
 * in it as enabled. Saving a kind needs its list loaded or set first, since the save reads the
 * list's Count.
 */
namespace DevExpress.CodeRush.Core
{
	#region Related Snippets

	// ProvidersListOptions.cs
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The class holds only static members, and the private constructor prevents instances.
	/// </summary>
	public sealed class ProvidersListOptions
	{
		#region Constants
		//
		// ReSharper disable InconsistentNaming
		//
		private const string listName = "RefactoringsList";
		private const string STR_NavigationsList = "NavigationsList";
		private const string STR_CodeModsList = "CodeModsList";
		private const string STR_IntellisenseProvidersList = "IntellisenseProvidersList";
		/// <summary>
		/// The item count goes to the General section for every kind, not to the kind's own
		/// section; LoadProviders reads it from the same key, so one storage keeps only the count
		/// last written to it.
		/// </summary>
		private const string STR_Count = "Count";
		/// <summary>
		/// Item keys append the item's index to these prefixes, so the third item is stored as
		/// ProviderName2 and Enabled2 in the kind's section.
		/// </summary>
		private const string STR_ProviderName = "ProviderName";
		private const string STR_DisplayName = "DisplayName";
		private const string STR_Enabled = "Enabled";
		private const string STR_General = "General";
		//
		// ReSharper restore InconsistentNaming
		//
		#endregion
		#region Static Fields
		//
		private static List<ProvidersListItem> _RefactoringsList;
		/// <summary>
		/// Each list stays null until its Load, Set or Get method or an Is...Enabled query runs;
		/// those queries use null as the cue to load, while the Save methods read Count and so need
		/// a non-null list.
		/// </summary>
		private static List<ProvidersListItem> _NavigationsList;
		private static List<ProvidersListItem> _CodeModsList;
		private static List<ProvidersListItem> _IntellisenseProvidersList;
		//
		#endregion
		#region Constructor
		private ProvidersListOptions()
		{
		}
		#endregion
		#region DefaultStorage
		//
		private static DecoupledStorage DefaultRefactoringsStorage
		{
			// Each read builds a new DecoupledStorage object, and nothing is cached.
			get
			{
				return new DecoupledStorage(@"Editor\Refactoring", "Catalog");
			}
		}
		private static DecoupledStorage DefaultNavigationsStorage
		{
			get
			{
				return new DecoupledStorage(@"Editor\Navigation", "Catalog");
			}
		}
		private static DecoupledStorage DefaultCodeModsStorage
		{
			get
			{
				return new DecoupledStorage(@"Editor\Code Modification", "Catalog");
			}
		}
		private static DecoupledStorage DefaultIntellisenseProvidersStorage
		{
			get
			{
				return new DecoupledStorage(@"Compatibility", "Catalog");
			}
		}
		//
		#endregion
		#region Enumeration
		//
		private static List<ProvidersListItem> EnumerateRefactorings()
		{
			// The static field is replaced before it is filled, so a reload discards any unsaved
			// in-memory Enabled changes; items start enabled, so LoadProviders only has to apply
			// stored overrides.
			_RefactoringsList = new List<ProvidersListItem>();

			RefactoringProviderBase[] providers = CodeRush.Refactoring.Providers;
			// A null provider array leaves an empty list rather than null, so every later lookup
			// on this kind reports enabled.
			if (providers == null)
				return _RefactoringsList;

			foreach (RefactoringProviderBase refProvider in providers)
				_RefactoringsList.Add(new ProvidersListItem(refProvider.ProviderName, refProvider.DisplayName, true));

			return _RefactoringsList;
		}
		private static List<ProvidersListItem> EnumerateNavigations()
		{
			_NavigationsList = new List<ProvidersListItem>();

			NavigationProviderBase[] providers = CodeRush.Navigation.Providers;
			if (providers == null)
				return _NavigationsList;

			foreach (NavigationProviderBase navProvider in providers)
				_NavigationsList.Add(new ProvidersListItem(navProvider.ProviderName, navProvider.DisplayName, true));

			return _NavigationsList;
		}
		private static List<ProvidersListItem> EnumerateCodeMods()
		{
			_CodeModsList = new List<ProvidersListItem>();

			// Code-mod providers come as an enumerable, and a null one is handled the same way as
			// the array cases.
			IEnumerable<ContentProvider> providers = CodeRush.CodeMod.Providers;
			if (providers == null)
				return _CodeModsList;

			foreach (ContentProvider codeModProvider in providers)
				_CodeModsList.Add(new ProvidersListItem(codeModProvider.ProviderName, codeModProvider.DisplayName, true));

			return _CodeModsList;
		}
		private static List<ProvidersListItem> EnumerateIntellisenseProviders()
		{
			_IntellisenseProvidersList = new List<ProvidersListItem>();

			IEnumerable<IntellisenseCompletionProvider> providers = CodeRush.Intellisense.GetCompletionProviders();
			if (providers == null)
				return _IntellisenseProvidersList;

			foreach (IntellisenseCompletionProvider providerNavigator in providers)
				_IntellisenseProvidersList.Add(new ProvidersListItem(providerNavigator.ProviderName,
					providerNavigator.DisplayName, true));

			return _IntellisenseProvidersList;
		}
		//
		#endregion
		#region SaveProviders
		//
		private static void SaveProviders(DecoupledStorage storage, string listName, int count, List<ProvidersListItem> providersHash)
		{
			// Items are written in list order under their index, and DisplayName is not stored;
			// every caller here passes the list's own Count, so count matches the items written.
			storage.WriteInt32(STR_General, STR_Count, count);
			int i = 0;
			foreach (ProvidersListItem providerItem in providersHash)
			{
				storage.WriteString(listName, STR_ProviderName + i, providerItem.ProviderName);
				storage.WriteBoolean(listName, STR_Enabled + i, providerItem.Enabled);
				i++;
			}
		}
		//
		#endregion
		#region FindProviderListItemInHash
		//
		private static ProvidersListItem FindProviderListItemInHash(List<ProvidersListItem> providersHash, string providerName)
		{
			// Returns the first item whose ProviderName equals providerName by ordinal,
			// case-sensitive string comparison; a null list, null entries, no match or any
			// exception during the loop all yield null.
			try
			{
				if (providersHash == null)
					return null;
				foreach (ProvidersListItem itemInHash in providersHash)
				{
					if (itemInHash == null)
						continue;
					if (itemInHash.ProviderName != providerName)
						continue;
					return itemInHash;
				}
				return null;
			}
			catch
			{
				return null;
			}
		}

		private static ProvidersListItem FindProviderListItemInHash(List<ProvidersListItem> providersHash, ProvidersListItem item)
		{
			// Matches with List.IndexOf, so equality follows ProvidersListItem.Equals; a null list
			// throws here instead of returning null as the name overload does.
			int index = providersHash.IndexOf(item);
			return index >= 0 ? providersHash[index] : null;
		}
		//
		#endregion
		#region LoadProviders
		//
		private static void LoadProviders(DecoupledStorage storage, string listName, List<ProvidersListItem> providersHash)
		{
			// Stored entries are matched to the fresh list by name: entries for providers no
			// longer registered are skipped, providers with no entry keep Enabled = true, and a
			// missing flag reads as true. Example: with Count 2, ProviderName0 = A and Enabled0
			// false, and ProviderName1 naming an unregistered provider, only A is disabled; with
			// no stored Count the loop runs zero times.
			int providerCount = storage.ReadInt32(STR_General, STR_Count, 0);

			for (int i = 0; i < providerCount; i++)
			{
				string providerName = storage.ReadString(listName, STR_ProviderName + i, string.Empty);
				bool enabled = storage.ReadBoolean(listName, STR_Enabled + i, true);

				ProvidersListItem item = FindProviderListItemInHash(providersHash, providerName);
				if (item != null)
					item.Enabled = enabled;
			}
		}
		//
		#endregion
		#region Load, LoadRefactorings, LoadNavigations, LoadCodeMods, LoadCodeIssues
		/// <summary>
		/// The load.
		/// </summary>
		public static void Load()
		{
			// Loads refactorings, navigations, code mods and code issues in that order;
			// Intellisense providers are not included and load on their own or lazily on first
			// query.
			LoadRefactorings();
			LoadNavigations();
			LoadCodeMods();
			LoadCodeIssues();
		}
		/// <summary>
		/// The load refactorings.
		/// </summary>
		public static void LoadRefactorings()
		{
			LoadRefactorings(DefaultRefactoringsStorage);
		}
		/// <summary>
		/// The load refactorings.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void LoadRefactorings(DecoupledStorage storage)
		{
			// A null storage returns before enumeration, leaving the cached list as it was.
			if (storage == null)
				return;

			_RefactoringsList = EnumerateRefactorings();
			// The listName constant is passed here; inside LoadProviders and SaveProviders a
			// parameter of the same name hides it, so each kind's section name is whatever its
			// caller passes.
			LoadProviders(storage, listName, _RefactoringsList);
		}
		/// <summary>
		/// The load navigations.
		/// </summary>
		public static void LoadNavigations()
		{
			LoadNavigations(DefaultNavigationsStorage);
		}
		/// <summary>
		/// The load navigations.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void LoadNavigations(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			_NavigationsList = EnumerateNavigations();
			LoadProviders(storage, STR_NavigationsList, _NavigationsList);
		}
		/// <summary>
		/// The load code mods.
		/// </summary>
		public static void LoadCodeMods()
		{
			LoadCodeMods(DefaultCodeModsStorage);
		}
		/// <summary>
		/// The load code mods.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void LoadCodeMods(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			_CodeModsList = EnumerateCodeMods();
			LoadProviders(storage, STR_CodeModsList, _CodeModsList);
		}
		/// <summary>
		/// The load intellisense providers.
		/// </summary>
		public static void LoadIntellisenseProviders()
		{
			LoadIntellisenseProviders(DefaultIntellisenseProvidersStorage);
		}
		/// <summary>
		/// The load intellisense providers.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void LoadIntellisenseProviders(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			_IntellisenseProvidersList = EnumerateIntellisenseProviders();
			LoadProviders(storage, STR_IntellisenseProvidersList, _IntellisenseProvidersList);
		}
		/// <summary>
		/// The load code issues.
		/// </summary>
		public static void LoadCodeIssues()
		{
			LoadCodeIssues(CodeIssueProviderOptions.DefaultCodeIssuesStorage);
		}
		//
		public static void LoadCodeIssues(IEnumerable<CodeIssueProvider> codeissues)
		{
			LoadCodeIssues(CodeIssueProviderOptions.DefaultCodeIssuesStorage, codeissues);
		}

		/// <summary>
		/// The load code issues.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void LoadCodeIssues(DecoupledStorage storage)
		{
			// When no provider list is given, the code issues in CodeIssueProviderList.Providers
			// are used.
			LoadCodeIssues(storage, CodeIssueProviderList.Providers);
		}
		//
		private static void LoadCodeIssues(DecoupledStorage storage, IEnumerable<CodeIssueProvider> providers)
		{
			if (storage == null)
				return;
			// Code issues have no cached list in this class; the options object is initialized
			// from this storage, and its Instance then applies the settings to the given
			// providers.
			CodeIssueProviderOptions.Initialize(storage);
			CodeIssueProviderOptions.Instance.Apply(providers);
		}
		//
		#endregion
		#region Save
		/// <summary>
		/// The save.
		/// </summary>
		public static void Save()
		{
			// Saves the same four kinds as Load, in the same order; Intellisense settings need
			// SaveIntellisenseProviders.
			SaveRefactorings();
			SaveNavigations();
			SaveCodeMods();
			SaveCodeIssues();
		}
		/// <summary>
		/// The save refactorings.
		/// </summary>
		public static void SaveRefactorings()
		{
			SaveRefactorings(DefaultRefactoringsStorage);
		}
		/// <summary>
		/// The save refactorings.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void SaveRefactorings(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			// This needs _RefactoringsList to be non-null, which a prior load from non-null
			// storage, a Set or Get, or an IsRefactoringEnabled call ensures.
			int count = _RefactoringsList.Count;
			SaveProviders(storage, listName, count, _RefactoringsList);
		}
		/// <summary>
		/// The save navigations.
		/// </summary>
		public static void SaveNavigations()
		{
			SaveNavigations(DefaultNavigationsStorage);
		}
		/// <summary>
		/// The save navigations.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void SaveNavigations(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			int count = _NavigationsList.Count;
			SaveProviders(storage, STR_NavigationsList, count, _NavigationsList);
		}
		/// <summary>
		/// The save code mods.
		/// </summary>
		public static void SaveCodeMods()
		{
			SaveCodeMods(DefaultCodeModsStorage);
		}
		/// <summary>
		/// The save code mods.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void SaveCodeMods(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			int count = _CodeModsList.Count;
			SaveProviders(storage, STR_CodeModsList, count, _CodeModsList);
		}
		/// <summary>
		/// The save intellisense providers.
		/// </summary>
		public static void SaveIntellisenseProviders()
		{
			SaveIntellisenseProviders(DefaultIntellisenseProvidersStorage);
		}
		/// <summary>
		/// The save intellisense providers.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void SaveIntellisenseProviders(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			int count = _IntellisenseProvidersList.Count;
			SaveProviders(storage, STR_IntellisenseProvidersList, count, _IntellisenseProvidersList);
		}
		/// <summary>
		/// The save code issues.
		/// </summary>
		public static void SaveCodeIssues()
		{
			SaveCodeIssues(CodeIssueProviderOptions.DefaultCodeIssuesStorage);
		}
		/// <summary>
		/// The save code issues.
		/// </summary>
		/// <param name="storage">
		/// The storage.
		/// </param>
		public static void SaveCodeIssues(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			// Saving goes through the code-issue options singleton, after which the active
			// document's issues are refreshed.
			CodeIssueProviderOptions.Instance.Save(storage);
			RefreshCodeIssuesUI();
		}
		//
		#endregion

		#region Public Members
		#region IsEnabled
		//
		public static bool IsNavigationEnabled(string navigationName)
		{
			// The first query loads from the default storage; later queries use the cached list
			// until another Load, Set or Get replaces it.
			if (_NavigationsList == null)
				LoadNavigations();
#pragma warning disable 612,618
			ProvidersListItem item = FindProviderListItemInHash(_NavigationsList, navigationName);
#pragma warning restore 612,618
			// Only a matching item with Enabled false yields false, and a name not in the list
			// counts as enabled.
			return item == null || item.Enabled;
		}
		//
		public static bool IsRefactoringEnabled(string refactoringName)
		{
			if (_RefactoringsList == null)
				LoadRefactorings();
#pragma warning disable 612,618
			ProvidersListItem item = FindProviderListItemInHash(_RefactoringsList, refactoringName);
#pragma warning restore 612,618
			return item == null || item.Enabled;
		}
		//
		public static bool IsCodeModEnabled(string codModName)
		{
			if (_CodeModsList == null)
				LoadCodeMods();
#pragma warning disable 612,618
			ProvidersListItem item = FindProviderListItemInHash(_CodeModsList, codModName);
#pragma warning restore 612,618
			return item == null || item.Enabled;
		}
		//
		public static bool IsIntellisenseProviderEnabled(string providerName)
		{
			if (_IntellisenseProvidersList == null)
				LoadIntellisenseProviders();
#pragma warning disable 612,618
			ProvidersListItem item = FindProviderListItemInHash(_IntellisenseProvidersList, providerName);
#pragma warning restore 612,618
			return item == null || item.Enabled;
		}
		//
		public static bool IsCodeIssueEnabled(string codeIssueName)
		{
			// Code issues are answered by the CodeIssueProviderOptions singleton rather than by a
			// list in this class.
			return CodeIssueProviderOptions.Instance.IsEnabled(codeIssueName);
		}
		//
		public static bool IsEnabled(string providerName)
		{
			// Each list check treats an unknown name as enabled. This is false if the name is
			// present and disabled in any of the refactoring, code-mod and navigation lists or
			// IsCodeIssueEnabled is false. Intellisense providers are not consulted.
			return IsRefactoringEnabled(providerName) && IsCodeModEnabled(providerName) &&
					IsNavigationEnabled(providerName) && IsCodeIssueEnabled(providerName);
		}
		//
		#endregion
		#region Set
		//
		public static void SetRefactoringsList(List<ProvidersListItem> list)
		{
			// A null argument becomes an empty list, so queries then report every name enabled and
			// a save writes Count 0; the caller's list object is kept, so later edits to it change
			// what is queried and saved.
			if (list == null)
				list = new List<ProvidersListItem>();
			_RefactoringsList = list;
		}

		public static void SetNavigationsList(List<ProvidersListItem> list)
		{
			if (list == null)
				list = new List<ProvidersListItem>();
			_NavigationsList = list;
		}

		public static void SetCodeModsList(List<ProvidersListItem> list)
		{
			if (list == null)
				list = new List<ProvidersListItem>();
			_CodeModsList = list;
		}

		public static void SetIntellisenseProvidersList(List<ProvidersListItem> list)
		{
			if (list == null)
				list = new List<ProvidersListItem>();
			_IntellisenseProvidersList = list;
		}
		//
		#endregion
		#region Get
		//
		public static List<ProvidersListItem> GetRefactoringsList(DecoupledStorage storage)
		{
			// Always reloads, from the default storage when storage is null, then returns the
			// cached list itself, so changes to its items are what a later SaveRefactorings
			// writes.
			if (storage == null)
				LoadRefactorings();
			else
				LoadRefactorings(storage);
			return _RefactoringsList;
		}

		public static List<ProvidersListItem> GetNavigationsList(DecoupledStorage storage)
		{
			if (storage == null)
				LoadNavigations();
			else
				LoadNavigations(storage);
			return _NavigationsList;
		}

		public static List<ProvidersListItem> GetCodeModsList(DecoupledStorage storage)
		{
			if (storage == null)
				LoadCodeMods();
			else
				LoadCodeMods(storage);
			return _CodeModsList;
		}

		public static List<ProvidersListItem> GetIntellisenseProvidersList(DecoupledStorage storage)
		{
			if (storage == null)
				LoadIntellisenseProviders();
			else
				LoadIntellisenseProviders(storage);
			return _IntellisenseProvidersList;
		}
		//
		#endregion
		#region Utility Methods
		//
		public static void DisableCodeIssue(string providerName)
		{
			// The change is saved at once to the default code-issue storage, and that save also
			// refreshes the active document's issues.
			CodeIssueProviderOptions.Instance.DisableCodeIssue(providerName);
			SaveCodeIssues();
		}

		public static void DisableCodeIssue(string providerName, string languageID)
		{
			CodeIssueProviderOptions.Instance.DisableCodeIssue(providerName, languageID);
			SaveCodeIssues();
		}
		//
		#endregion
		#endregion


		#region Helpers
		//
		private static void RefreshCodeIssuesUI()
		{
			CodeRush.Issues.RefreshActiveDocumentIssues();
		}
		//
		#endregion
	}
	//
	#endregion
}
