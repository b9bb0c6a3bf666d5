/*
 * Supplies dynamic lists to CodeRush through two DynamicListProvider components wired up in
 * InitializeComponent. Named-list requests are answered from a per-language cache,
 * _DynamicListsHash, which maps a language ID to a Hashtable keyed by template variable, each
 * value being a DynamicListCollection. LoadDynamicLists fills one language's entry the first time
 * that language is requested. Whole-language requests instead rebuild a LanguageDynamicLists from
 * storage on every call. The cache is dropped when the OptDynamicLists options page changes or the
 * plug-in finalizes, so the next request reads storage again.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using System.ComponentModel;
namespace ObreRio
{
	public class CoreListProviders : StandardPlugIn
	{
    // ZenmeRix-generated code...
    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {
      _DynamicListsHash = null;
      base.FinalizePlugIn();
    }
    #endregion
    #region InitializeComponent
    #region Component Designer generated code
    private DynamicListProvider coreListProvider;
    private System.ComponentModel.IContainer components = null;
    private DynamicListProvider numListProvider;

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      this.coreListProvider = new DynamicListProvider(this.components);
      this.numListProvider = new DynamicListProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.coreListProvider)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numListProvider)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // coreListProvider
      // 
      this.coreListProvider.Description = "Manages all user-configurable dynamic lists.";
      this.coreListProvider.ProviderName = "Core Lists";
      this.coreListProvider.Register = true;
      this.coreListProvider.GetNamedLists += new GetNamedListsEventHandler(coreListProvider_GetNamedLists);
      this.coreListProvider.GetLanguageLists += new GetLanguageDynamicListsEventHandler(coreListProvider_GetLanguageLists);
      // 
      // numListProvider
      // 
      this.numListProvider.Description = "A dynamic list of numeric values.";
      this.numListProvider.ProviderName = "Numbers";
      this.numListProvider.Register = true;
      this.numListProvider.GetNamedLists += new GetNamedListsEventHandler(numListProvider_GetNamedLists);
      //
      // CoreListProviders
      //
      OptionsChanged += new OptionsChangedEventHandler(CoreListProviders_OptionsChanged);
      ((System.ComponentModel.ISupportInitialize)(this.coreListProvider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numListProvider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion
    #endregion
    
    private Hashtable _DynamicListsHash;
		
		public CoreListProviders()
		{
			InitializeComponent();
		}
		
    /// <summary>
    /// Loads every stored list for the language and groups them by TemplateVariable, skipping lists
    /// that are null or have no variable. Hashtable.Add throws if languageID is already cached, so
    /// callers load only when no entry exists.
    /// </summary>
    void LoadDynamicLists(string languageID)
		{
			if(_DynamicListsHash == null)
				_DynamicListsHash = new Hashtable();
			DynamicListCollection dynamicLists = new DynamicListCollection();
			using(DecoupledStorage storage = OptDynamicLists.Storage)
			{
				storage.LanguageID = languageID;
				dynamicLists.Load(storage);
				Hashtable hash = new Hashtable();
				_DynamicListsHash.Add(languageID, hash);
				foreach(DynamicList list in dynamicLists)
				{
					if(list == null || list.TemplateVariable == null)
						continue;
					DynamicListCollection variableLists = null;
					if(!hash.ContainsKey(list.TemplateVariable))
					{
						variableLists = new DynamicListCollection();
						hash.Add(list.TemplateVariable, variableLists);
					}
					else
						variableLists = hash[list.TemplateVariable] as DynamicListCollection;
					if(variableLists != null)
						variableLists.Add(list);
				}
			}
		}

		/// <summary>
		/// Makes sure the language is cached, then copies every list filed under the requested name
		/// into ea.Lists. For example, with cached lists for variables "a" and "b", a request for
		/// "b" adds only b's lists, and an unknown name adds nothing.
		/// </summary>
		private void coreListProvider_GetNamedLists(GetNamedDynamicListsEventArgs ea)
		{
			// Manage language-specific hash tables.
			Hashtable languageHashTable = null;
			if(_DynamicListsHash == null)
				LoadDynamicLists(ea.LanguageID);
			else
			{
				languageHashTable = _DynamicListsHash[ea.LanguageID] as Hashtable;
				if(languageHashTable == null)
					LoadDynamicLists(ea.LanguageID);
			}
			// Looked up again because LoadDynamicLists may have just created both the outer table
			// and this entry, so the earlier local can still be null.
			languageHashTable = _DynamicListsHash[ea.LanguageID] as Hashtable;
			if(languageHashTable == null)
				return;
			
			// Find lists for this template variable.
			DynamicListCollection lists = languageHashTable[ea.Name] as DynamicListCollection;
			if(lists == null)
				return;
			
			// Add each list to the results.
			foreach(DynamicList list in lists)
					ea.Lists.Add(list);
		}
    #region NumListProvider Implementation

    void numListProvider_GetNamedLists(GetNamedDynamicListsEventArgs ea)
    {
    }
    #endregion
		
		/// <summary>
		/// Clearing instead of reloading defers the storage read until the next named-list request.
		/// </summary>
		private void CoreListProviders_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Reset the dynamic lists hash.
			if(ea.OptionsPages.Contains(typeof(OptDynamicLists)))
				_DynamicListsHash = null;
		}
		
		/// <summary>
		/// Not cached: each call reads storage anew and groups lists by variable into
		/// DynamicListVariable entries, with the same skipping rules as LoadDynamicLists.
		/// </summary>
		private LanguageDynamicLists GetLanguageList(string languageID)
		{
			LanguageDynamicLists result = new LanguageDynamicLists(languageID);
			DynamicListCollection lists = new DynamicListCollection();
			using(DecoupledStorage storage = OptDynamicLists.Storage)
			{
				storage.LanguageID = languageID;
				lists.Load(storage);
				foreach(DynamicList list in lists)
				{
					if(list == null || list.TemplateVariable == null)
						continue;
					DynamicListCollection variableLists = result.GetByVariableName(list.TemplateVariable);
					if(variableLists == null)
					{
						variableLists = new DynamicListCollection();
						result.Add(new DynamicListVariable(list.TemplateVariable, variableLists));
					}
					variableLists.Add(list);
				}
			}
			return result;
		}

		private void coreListProvider_GetLanguageLists(GetLanguageDynamicListsEventArgs ea)
		{
			ea.LanguageDynamicLists = GetLanguageList(ea.LanguageID);
		}
	}
}
