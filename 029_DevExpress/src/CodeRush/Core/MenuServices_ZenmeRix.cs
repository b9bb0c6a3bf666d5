/*
 * Builds and manages a top-level IDE menu popup for the loaded product. Initialization finds or
 * inserts that popup after the Tools menu, records the items it already holds and hides them, then
 * adds sub-menus and buttons either straight into it or into a nested popup. The final visibility,
 * caption, order, and Unload/Reload buttons are settled only when the ZenmeRixLoaded event fires,
 * after settings are read from the product manager, two registry hives and user storage, with
 * later sources overriding earlier ones. Finalization removes items added since loading, brings
 * back the Load button and clears the static menu references.
 */
namespace DevExpress.CodeRush.Core {
	using System;
	using EnvDTE;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Menus;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.VSCore;
	using System.Collections.Generic;
	using System.Collections;
	using Microsoft.Win32;
	using System.Threading;
	using Log = DevExpress.CodeRush.Diagnostics.Menus.Log;

	public sealed class MenuServices : Service {
		const string URL_CommunityPlugins = "http://code.google.com/p/dxcorecommunityplugins";
		public const string TOOLBAR_Visualize = "ZenmeRix Visualize",
												TOOLBAR_Debug = "CodeRush Debug";
		internal const string
			// Bar names
			BARNAME_ZenmeRix = "DevExpress",
			BARNAME_ToolWindows = "ToolWindows",
			BARNAME_Support = "Support",
			// Captions
			CAPTION_About = "&About...",
			CAPTION_CheckForUpdate = "&Check for Update...",
			CAPTION_ZenmeRix = "DevE&xpress",
			CAPTION_NewPlugIn = "&New Plug-in...",
			CAPTION_CommunityPlugIns = "Community Plug-ins...",
			CAPTION_ReloadZenmeRix = "&Reload",
			CAPTION_ToolWindows = "Tool &Windows",
			CAPTION_Support = "&Support",
			CAPTION_Load = "&Load CodeRush",
			CAPTION_UnLoad = "&Unload",
			// Registry keys
			REG_HideMenuKey = "HideMenu",
			REG_MenuCaption = "MenuCaption";

    internal const string CAPTION_UserGuide = "User &Guide...";    
    internal const string CAPTION_CodeRush = "CodeRush";

		/// <summary>
		/// Holds the application object between the two callbacks that the Reload click posts: it
		/// is set before LoadCallback runs and cleared by it afterwards.
		/// </summary>
		private static DTE _DTE;

    /// <summary>
    /// _CRMenuVisibility starts false and is decided in ehZenmeRixLoaded; _UseSubMenu selects
    /// whether the product's items live under _CodeRushMenu or directly in _ZenmeRixMenu.
    /// </summary>
    private bool _CRMenuVisibility,
                _UseSubMenu;
    private string _MenuCaption;
    private MenuBar _Main;
    /// <summary>
    /// These are static, so they outlive a service instance; InitializeService builds the menu only
    /// while _ZenmeRixMenu is null, and CleanUpMenuItems nulls them so the next initialization
    /// builds it again.
    /// </summary>
    private static IMenuPopup _ZenmeRixMenu,
                            _ToolWindowsSubMenu,
                            _SupportSubMenu,
                            _CodeRushMenu;
    private static IMenuButton _NewPlugInButton,
                              _CommunityPlugInsButton,
                              _ReloadZenmeRixButton,
                              _UnLoadButton,
                              _LoadButton;
    private VisualizeBar _VisualizeToolBar;
    private DebugBar _DebugToolBar;
    private LanguageElement _PopupMember;
    private string _ZenmeRixMenuName,
                  _ToolWindowsMenuName,
                  _SupportMenuName;
    /// <summary>
    /// Popups handed out by CreateMenuContainer; each one is deleted in FinalizeService.
    /// </summary>
    private List<IMenuControl> _HandledControls;
    private InitializeCause _InitializeCause;
		/// <summary>
		/// Maps each visible item found in the top popup before the product added its own (Load and
		/// Unload excluded) to its position and group flag, so those items can be told apart from
		/// the product's items and put back later.
		/// </summary>
		private Dictionary<IMenuControl, MenuControlState> _InitialDXMenuItems = new Dictionary<IMenuControl, MenuControlState>();

    internal MenuServices() {
    }
    protected internal override void InitializeService(InitializeCause cause) {
      // Subscribed before any early return; the handler unsubscribes itself on its first call and
      // does nothing when no menu was built.
      EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
      _InitializeCause = cause;
      try {
        _CRMenuVisibility = false;
        _MenuCaption = CAPTION_ZenmeRix;
        _Main = Manager.Menus.MainMenuBar;
        if(_Main == null) {
          Log.SendError("Could not locate Visual Studio .NET main menu.");
          return;
        }
        bool keepInitialMenuItems;
        // Builds the menu only on first initialization or after a finalization cleared the static
        // references.
        if (_ZenmeRixMenu == null)
        {
          // When the Tools menu cannot be located, _ZenmeRixMenu stays null; the property sets
          // that follow then throw, and the catch below logs the exception.
          VerifyZenmeRixMenu();
          // Recording happens before any of the product's items are added, so the dictionary holds
          // only items that were already present; passing true hides them until the loaded handler
          // restores them.
          SaveDXMenuInitialItems(true);
          // Kept hidden until the ZenmeRixLoaded handler has read the visibility settings.
          _ZenmeRixMenu.Visible = false;
          _ZenmeRixMenu.Caption = _MenuCaption;
          bool menuItemsRelateToCRProductsOnly = RegistryContainsCRProductsOnly();
          // This flag is true when SaveDXMenuInitialItems recorded at least one item. A nested
          // popup is used when such items exist or when the vendor registry key has subkeys of
          // other products; only an unpopulated popup with nothing but product or menu keys
          // receives the items directly.
          bool menuWasEmptyBeforeZenmeRixLoading = !MenuWasEmptyBeforeZenmeRixLoading();
          _UseSubMenu = menuWasEmptyBeforeZenmeRixLoading || !menuItemsRelateToCRProductsOnly;
          // CreateCodeRushMenu must come first, because the later Create calls choose
          // _CodeRushMenu as their parent once it exists; CreateCommunityPlugInsMenu must follow
          // CreateSupportSubMenu, since it adds into _SupportSubMenu.
          CreateCodeRushMenu();
          CreateToolWindowsSubMenu();
          CreateSupportSubMenu();
          CreateNewPlugInMenu();
          CreateCommunityPlugInsMenu();
        }
        _ZenmeRixMenu.Enabled = true;
        // Bar names are cached for the public name properties.
        _ZenmeRixMenuName = _ZenmeRixMenu.Bar.Name;
        _ToolWindowsMenuName = _ToolWindowsSubMenu.Bar.Name;
        _SupportMenuName = _SupportSubMenu.Bar.Name;
        // The visibility worked out here is overridden by the next line; the real choice is made
        // in ehZenmeRixLoaded.
        SetZenmeRixMenuProperties(out keepInitialMenuItems);
        _ZenmeRixMenu.Visible = false;
      } catch(Exception e) {
        Log.SendException(e);
      } finally {
        // Placed in finally so the debugger handlers are attached even after an early return or an
        // exception; FinalizeService detaches them first.
        EventNexus.DebuggerEnterRunMode += ehDebuggerEnterRunMode;
        EventNexus.DebuggerEnterDesignMode += ehDebuggerEnterDesignMode;
        EventNexus.DebuggerEnterBreakMode += ehDebuggerEnterBreakMode;
      }
    }
    protected internal override void FinalizeService(FinalizeCause cause) {
      EventNexus.DebuggerEnterRunMode -= ehDebuggerEnterRunMode;
      EventNexus.DebuggerEnterDesignMode -= ehDebuggerEnterDesignMode;
      EventNexus.DebuggerEnterBreakMode -= ehDebuggerEnterBreakMode;
      try {
        // Deletes the popups that were created through CreateMenuContainer.
        CleanUpHandledControls();
        if (_UnLoadButton != null)
          _UnLoadButton.Click -= UnLoadButton_Click;
        // On unloading, the product's items are removed and the Load button is shown at the end,
        // so the user can load again. The nested popup is detached from the top popup. Any other
        // cause also shows the Load button, but then drops both button references.
        if (cause == FinalizeCause.Unloading && _ZenmeRixMenu != null)
        {
            HideInActiveControls();
            if (_LoadButton != null)
            {
              _LoadButton.BeginGroup = false;
              _LoadButton.Visible = true;
              _LoadButton.Enabled = true;
              _LoadButton.MoveToEnd();
            }
            if (_UseSubMenu && (_CodeRushMenu != null))
              try
              {
                if (_UseSubMenu && (_ZenmeRixMenu != null))
                  _ZenmeRixMenu.Remove(_CodeRushMenu);
              }
              catch
              {
              }
            else if (!_UseSubMenu)
            {
              // The block above has just made any existing Load button visible and enabled, so
              // this disables the flat menu when no usable Load button remains to be clicked.
              if ((_LoadButton == null) || !_LoadButton.Visible || !_LoadButton.Enabled)
                _ZenmeRixMenu.Enabled = false;
            }
        }
        else
        {
            if (_LoadButton != null)
            {
              _LoadButton.BeginGroup = false;
              _LoadButton.Visible = true;
              _LoadButton.Enabled = true;
              _LoadButton.MoveToEnd();
            } 
            _LoadButton = null;
            _UnLoadButton = null;
        }
      } finally {
        // Runs regardless of failures, so the next InitializeService starts from null static
        // references and an empty menu manager.
        CleanUpMenuItems();
        _InitialDXMenuItems = null;
        _Main = null;
        Manager.Menus.ClearAll();
      }
    }
    /// <summary>
    /// Reuses an existing popup when one is found; otherwise it inserts an empty popup directly
    /// after Tools. Tools is located by its localized caption, so the lookup also works under other
    /// UI languages. The caller sets the caption.
    /// </summary>
    private void VerifyZenmeRixMenu()
    {
      _ZenmeRixMenu = FindZenmeRixMenu();
      if (_ZenmeRixMenu == null)
      {
        MenuBar toolsMenuBar = Manager.Menus.Bars[VsCommonBar.ToolsMenu];
        if (toolsMenuBar == null)
        {
          Log.SendError("Could not locate Visual Studio .NET \"Tools\" menu.");
          return;
        }
        IMenuPopup toolsPopup = _Main.FindByCaption(ControlType.Popup, toolsMenuBar.LocalizedName) as IMenuPopup;
        if (toolsPopup == null)
        {
          Log.SendError("Could not locate Visual Studio .NET \"Tools\" menu.");
          return;
        }
        _ZenmeRixMenu = (IMenuPopup)(_Main.Insert(toolsPopup.Index + 1, ControlType.Popup));
      }
    }
    /// <summary>
    /// Prefers a popup that has items and matches the caption. Otherwise it scans the top-level
    /// popups whose bar name matches BARNAME_ZenmeRix and returns the first non-empty one. Failing
    /// that, it returns the last empty match, or the caption match (which may be empty or null).
    /// </summary>
    private IMenuPopup FindZenmeRixMenu()
    {
      IMenuPopup result = _Main.FindByCaption(ControlType.Popup, CAPTION_ZenmeRix) as IMenuPopup;
      if ((result != null) && (result.Count != 0))
        return result;
      IEnumerator en = _Main.GetEnumerator();
      if (en == null)
        return result;
      while (en.MoveNext())
      {
        IMenuPopup popup = en.Current as IMenuPopup;
        if ((popup != null) && (popup.Bar.Name == BARNAME_ZenmeRix))
        {
          result = popup;
          if (popup.Count > 0)
            return popup;
        }
      }
      return result;
    }
    /// <summary>
    /// With _UseSubMenu false, _CodeRushMenu stays null, and every parent selection in this class
    /// falls back to _ZenmeRixMenu.
    /// </summary>
    private void CreateCodeRushMenu()
    {
      if (!_UseSubMenu)
        return;
      _CodeRushMenu = _ZenmeRixMenu.AddPopup();
      _CodeRushMenu.Caption = CAPTION_CodeRush;
    }
    private void CreateToolWindowsSubMenu()
    {
      IMenuPopup parentPopup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      _ToolWindowsSubMenu = parentPopup.AddPopup();
      _ToolWindowsSubMenu.Caption = CAPTION_ToolWindows;
    }
    private void CreateSupportSubMenu()
    {
      IMenuPopup parentPopup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      _SupportSubMenu = parentPopup.AddPopup();
      _SupportSubMenu.Caption = CAPTION_Support;
    }
    private void CreateNewPlugInMenu()
    {
      IMenuPopup parentPopup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      _NewPlugInButton = parentPopup.AddButton();
      _NewPlugInButton.Caption = CAPTION_NewPlugIn;
      _NewPlugInButton.Click += new MenuButtonClickEventHandler(ehNewPlugInButton_Click);
    }
    private void DestroyNewPlugInMenu()
    {
      if (_NewPlugInButton == null)
        return;
      _NewPlugInButton.Delete();
      _NewPlugInButton = null;
    }
    private void CreateReloadButton()
    {
      IMenuPopup parentPopup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      _ReloadZenmeRixButton = parentPopup.AddButton();
      _ReloadZenmeRixButton.Caption = CAPTION_ReloadZenmeRix;
      _ReloadZenmeRixButton.Click += new MenuButtonClickEventHandler(ehReloadZenmeRixButton_Click);
    }
    private void CreateCommunityPlugInsMenu()
    {
      _CommunityPlugInsButton = _SupportSubMenu.AddButton();
      _CommunityPlugInsButton.Caption = CAPTION_CommunityPlugIns;
      _CommunityPlugInsButton.Click += new MenuButtonClickEventHandler(ehCommunityPlugInsButton_Click);
    }
		/// <summary>
		/// Also true after finalization, when the dictionary has been set to null.
		/// </summary>
		private bool MenuWasEmptyBeforeZenmeRixLoading() {
			return (_InitialDXMenuItems == null) || ( _InitialDXMenuItems.Count == 0 );
		}
    private void SetZenmeRixMenuProperties(out bool keepInitialMenuItems)
    {
      // True for an auto-load that happens outside the auto-load context.
      bool startingOrConfiguring = _InitializeCause == InitializeCause.AutoLoad && !global::DevExpress.CodeRush.Core.CodeRush.LoadedAsAutoLoadContext;
      bool menuItemsRelateToCRProductsOnly = RegistryContainsCRProductsOnly();
      bool menuWasEmptyBeforeZenmeRixLoading = !MenuWasEmptyBeforeZenmeRixLoading();
      // Example: with no recorded items, or with only product keys in the registry,
      // keepInitialMenuItems is false unless startingOrConfiguring, and the menu shows only when
      // _CRMenuVisibility is true.
      keepInitialMenuItems = startingOrConfiguring || (menuWasEmptyBeforeZenmeRixLoading && !menuItemsRelateToCRProductsOnly);
      _ZenmeRixMenu.Visible = _CRMenuVisibility | keepInitialMenuItems;
      _ZenmeRixMenu.Caption = _MenuCaption;
    }
    private void CleanUpMenuItems()
    {
      _NewPlugInButton = null;
      _CommunityPlugInsButton = null;
      _ReloadZenmeRixButton = null;
      _ToolWindowsSubMenu = null;
      _SupportSubMenu = null;
      _NewPlugInButton = null;
      _CodeRushMenu = null;
      _ZenmeRixMenu = null;
    }
    private void CleanUpHandledControls()
    {
      if (_HandledControls == null)
        return;
      foreach (IMenuControl control in _HandledControls)
        control.Delete();
      _HandledControls = null;
    }
    /// <summary>
    /// Matches by caption, so any button carrying the Load caption counts as the Load button.
    /// </summary>
    private bool IsLoadButton(IMenuControl control)
    {
      if (_LoadButton == null)
        return false;
      return control is IMenuButton && ((IMenuButton)control).Caption==_LoadButton.Caption;
    }
    /// <summary>
    /// Matches by caption against the nested popup.
    /// </summary>
    private bool IsCodeRushPopup(IMenuControl control)
    {
      if (_CodeRushMenu == null)
        return false;
      return control is IMenuPopup && ((IMenuPopup)control).Caption == _CodeRushMenu.Caption;
    }
    /// <summary>
    /// Hides, disables and removes every control in the active popup except the Load button, the
    /// items that were present before loading and the nested popup.
    /// </summary>
    private void HideInActiveControls() {
      if (_ZenmeRixMenu == null)
        return;
      IMenuPopup popup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      IEnumerator en = popup.GetEnumerator();
      if (en == null)
        return;
      IMenuControl control = null;
      // Controls are collected first and removed after the loop, so the enumeration does not run
      // over a popup that is changing; each removal failure is swallowed so the remaining removals
      // still happen.
      List<IMenuControl> menuItemsToRemove = new List<IMenuControl>();
      while (en.MoveNext()) {
        control = en.Current as IMenuControl;
        if ((control != null) && !IsLoadButton(control) && !WasInMenuBeforeZenmeRixLoading(control) && !IsCodeRushPopup(control)) {
          menuItemsToRemove.Add(control);
          control.Visible = false;
          control.Enabled = false;
        }
      }
      foreach (IMenuControl item in menuItemsToRemove) {
        try {
          popup.Remove(item);
        } catch {
        }
      }
    }
		/// <summary>
		/// The result rests only on the lowercased key name containing one of three substrings; the
		/// array is tested only for null.
		/// </summary>
		private bool IsCRProduct(ProductModule[] crProducts, string registryProductKey) {
			if (crProducts == null || string.IsNullOrEmpty(registryProductKey))
				return false;
			registryProductKey = registryProductKey.ToLower();
			return registryProductKey.Contains("idetools") || registryProductKey.Contains("coderush") || registryProductKey.Contains("refactor");
		}
    /// <summary>
    /// Any key name containing "menu", in any letter case, counts as menu-related.
    /// </summary>
    private bool IsMenuRelatedProduct(string registryProductKey)
    {
      if (string.IsNullOrEmpty(registryProductKey))
        return false;
      registryProductKey = registryProductKey.ToLower();
      return registryProductKey.Contains("menu");
    }
    /// <summary>
    /// Collects leaf key names depth-first: a subkey that has children contributes its descendants'
    /// leaf names, not its own name.
    /// </summary>
    private string[] GetAllKeyNames(RegistryKey key)
    {
      List<string> result = new List<string>();
      if (key == null)
        return result.ToArray();
      string[] subKeys = key.GetSubKeyNames();
      if (subKeys == null)
        return result.ToArray();
      for (int i = 0; i < subKeys.Length; i++)
      {
        string subKeyName = subKeys[i];
        RegistryKey subKey = key.OpenSubKey(subKeyName);
        if ((subKey != null) && (subKey.SubKeyCount > 0))
        {
          string[] subOfSubKeyNames = GetAllKeyNames(subKey);
          if (subOfSubKeyNames != null)
            result.AddRange(subOfSubKeyNames);
        }
        else
          result.Add(subKeyName);
      }
      return result.ToArray();
    }
    /// <summary>
    /// Looks only at direct subkey names. A missing key, or one without subkeys, counts as
    /// containing only the product's keys. Example: {"CodeRush", "Menus"} gives true; adding "Grid"
    /// gives false.
    /// </summary>
    private bool RegistryContainsCRProductsOnly(RegistryKey key)
    {
      if (key == null)
        return true;
      string[] subKeys = key.GetSubKeyNames();
      if (subKeys == null)
        return true;
			ProductModule[] crProducts = ProductManager.ProductModules;
			for (int i = 0; i < subKeys.Length; i++) {
      string subKeyName = subKeys[i];
      if (!IsMenuRelatedProduct(subKeyName) && !IsCRProduct(crProducts, subKeyName))
        return false;
        }
      return true;
    }
    private bool RegistryContainsCRProductsOnly()
    {
      // The key is opened read-only and disposed after the check.
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\DevExpress"))
        return RegistryContainsCRProductsOnly(key);
    }
    /// <summary>
    /// The first and lowest-priority source of the visibility setting.
    /// </summary>
    private void ReadProductManagerValues() {
      _CRMenuVisibility = !ProductManager.HidesMenu;
    }
    private void ReadCurrentUserValues(string registryRoot) {
      using(RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot))
        ReadRegistryValues(key);
    }
    private void ReadLocalMachineValues(string registryRoot) {
      using(RegistryKey key = Registry.LocalMachine.OpenSubKey(registryRoot))
        ReadRegistryValues(key);
    }
    /// <summary>
    /// HideMenu must be stored as an int: 1 hides the menu and any other int shows it. A
    /// MenuCaption string replaces the caption. Missing or mistyped values leave the earlier
    /// setting in place, so each hive overrides only what it defines.
    /// </summary>
    private void ReadRegistryValues(RegistryKey key) {
      if(key == null)
        return;
      object regHideMenu = key.GetValue(REG_HideMenuKey);
      if(regHideMenu != null && regHideMenu.GetType() == typeof(int))
        if((int)regHideMenu == 1)
          _CRMenuVisibility = false;
        else
          _CRMenuVisibility = true;
      object regMenuCaption = key.GetValue(REG_MenuCaption);
      if(regMenuCaption != null && regMenuCaption.GetType() == typeof(string))
        _MenuCaption = (string)regMenuCaption;
    }
    /// <summary>
    /// Read last, so it has the final say. HideMenu applies only when it exists, and the caption
    /// defaults to the current one, so an absent value changes nothing.
    /// </summary>
    private void ReadUserOverrides() {
      bool regHideMenu = false;
      using(DecoupledStorage storage = new DecoupledStorage("Core", "Menu")) {
      if(storage.ValueExists("Values", REG_HideMenuKey)) {
        regHideMenu = storage.ReadBoolean("Values", REG_HideMenuKey, false);
        _CRMenuVisibility = !regHideMenu;
      }
      _MenuCaption = storage.ReadString("Values", REG_MenuCaption, _MenuCaption);
    }
    }
		/// <summary>
		/// Compares by dictionary key, which means by control reference and not by caption.
		/// </summary>
		private bool WasInMenuBeforeZenmeRixLoading(IMenuControl control) {
			return (control != null) && _InitialDXMenuItems.ContainsKey(control);
    }
    /// <summary>
    /// Hides and disables, without removing, every control in the active popup except the
    /// pre-existing items and a button whose caption equals notHideCaption.
    /// </summary>
    private void HideControls(string notHideCaption) {
      IMenuPopup popup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      IEnumerator en = popup.GetEnumerator();
      if(en == null)
        return;
      IMenuControl control = null;
      while(en.MoveNext()) {
        control = en.Current as IMenuControl;
        if(control != null)
          if (!(control is IMenuButton && ((IMenuButton)control).Caption == notHideCaption))
            if (!WasInMenuBeforeZenmeRixLoading(control))
            {
              control.Visible = false;
              control.Enabled = false;
            }
      }
    }
    /// <summary>
    /// The MoveToEnd calls run in sequence, so New Plug-in and then About (each starting a group)
    /// end up trailing the popup. Tool Windows is moved to index 0 and Support to index 1, with a
    /// separator placed after Support.
    /// </summary>
    private void SetPositionsOfMenus()
    {
      if (_NewPlugInButton != null)
      {
        _NewPlugInButton.Visible = true;
        _NewPlugInButton.Enabled = true;
        _NewPlugInButton.MoveToEnd();
        _NewPlugInButton.BeginGroup = true;
      }
      if (_CommunityPlugInsButton != null)
      {
        _CommunityPlugInsButton.Visible = true;
        _CommunityPlugInsButton.Enabled = true;
        _CommunityPlugInsButton.MoveToEnd();
      }
      IMenuPopup popup = (_UseSubMenu && (_CodeRushMenu != null)) ? _CodeRushMenu : _ZenmeRixMenu;
      IMenuButton aboutButton = popup.FindByCaption(CAPTION_About) as IMenuButton;
      if (aboutButton != null)
      {
        aboutButton.Visible = true;
        aboutButton.Enabled = true;
        aboutButton.MoveToEnd();
        aboutButton.BeginGroup = true;
      }
      IMenuButton userGuideButton = popup.FindByCaption(CAPTION_UserGuide) as IMenuButton;
      if (userGuideButton != null)
        userGuideButton.BeginGroup = true;
      if (_ToolWindowsSubMenu != null)
      {
        _ToolWindowsSubMenu.MoveTo(popup.Bar, 0);
        // An empty Tool Windows popup stays hidden and disabled.
        _ToolWindowsSubMenu.Visible = !_ToolWindowsSubMenu.IsEmpty;
        _ToolWindowsSubMenu.Enabled = _ToolWindowsSubMenu.Visible;
      }
      if (_SupportSubMenu != null)
      {
        _SupportSubMenu.MoveTo(popup.Bar, 1);
        _SupportSubMenu.Visible = true;
        _SupportSubMenu.Enabled = true;
        // The item that follows Support starts a new group, which separates the two sub-menus from
        // the rest of the popup.
        IMenuControl nextItemAfterSupportSubMenu = _SupportSubMenu.Parent[_SupportSubMenu.Index + 1];
        if (nextItemAfterSupportSubMenu != null)
          nextItemAfterSupportSubMenu.BeginGroup = true;
      }
      // Done last, so that the pre-existing items return to their recorded positions after the
      // product's items have been rearranged.
      RestoreZenmeRixMenuInitialItems();
    }
		/// <summary>
		/// Skips null, captionless and hidden controls, and those captioned Load or Unload
		/// (compared ignoring case). The recorded index is the control's position at save time, and
		/// a control seen twice is recorded once.
		/// </summary>
		private void SaveDXMenuInitialItems( bool hideItems ) {
			if( _InitialDXMenuItems != null ) {
				_InitialDXMenuItems.Clear();
			} else {
				_InitialDXMenuItems = new Dictionary<IMenuControl, MenuControlState>();
			}
			if( _ZenmeRixMenu == null )
				return;
			int count = _ZenmeRixMenu.Count;
			for( int i = 0; i < count; i++ ) {
				IMenuControl control = _ZenmeRixMenu[ i ];
				if( control == null || control.Caption == null || !control.Visible || string.Compare( control.Caption, CAPTION_Load, true ) == 0 || string.Compare( control.Caption, CAPTION_UnLoad, true ) == 0 )
					continue;
				if( _InitialDXMenuItems.ContainsKey( control ) == false ) {
					_InitialDXMenuItems.Add( control, new MenuControlState(i, control.BeginGroup) );
					if( hideItems ) {
						control.Visible = false;
						control.Enabled = false;
					}
				}
			}
		}
		/// <summary>
		/// Shows and enables each recorded control, moving it back to its saved index when it has
		/// shifted; the moves happen in dictionary enumeration order.
		/// </summary>
		private void RestoreZenmeRixMenuInitialItems() {
			if (_ZenmeRixMenu == null)
				return;
			foreach (IMenuControl control in _InitialDXMenuItems.Keys) {
				MenuControlState state;
				if (control == null || !_InitialDXMenuItems.TryGetValue(control, out state))
					continue;
				control.Visible = true;
				control.Enabled = true;
				if (control.Index != state.Index)
					control.MoveTo(state.Index);
			}
		}

		/// <summary>
		/// Unloads the product as a user-initiated disconnect, but only while a loader engine
		/// exists.
		/// </summary>
		private void UnloadCallback(object state) {
			if (global::DevExpress.CodeRush.Core.CodeRush.LoaderEngine != null)
				global::DevExpress.CodeRush.Core.CodeRush.LoaderEngine.UnloadCore(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
		}
		/// <summary>
		/// Runs the load command through the application object saved by the Reload click and then
		/// clears it; it does nothing if none was saved.
		/// </summary>
		private void LoadCallback(object state) {
			if (_DTE == null)
				return;
			((EnvDTE._DTE)_DTE).ExecuteCommand("Tools.LoadCodeRush", "");
			_DTE = null;
		}
    private void SetNewPlugInButtonEnabled(bool value) {
      if (_NewPlugInButton != null)
        _NewPlugInButton.Enabled = value;
    }
    /// <summary>
    /// Returns null for a null parent; every popup created here is tracked so FinalizeService can
    /// delete it.
    /// </summary>
    internal IMenuContainer CreateMenuContainer(MenuBar parentBar, string caption)
    {
      if (parentBar == null)
        return null;
      IMenuPopup popup = parentBar.AddPopup();
      popup.Caption = caption;
      if (_HandledControls == null)
        _HandledControls = new List<IMenuControl>();
      _HandledControls.Add(popup);
      return popup;
    }
  public MenuBar GetMenuBar(string name) {
    return Bars.GetMenuBar(name);
  }
  #region InitializationHelpers
  /// <summary>
  /// If constructing VisualizeBar throws, DebugBar is not created and the exception is only logged.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public void InitializeToolBars() {
    try {
      _VisualizeToolBar = new VisualizeBar();
        _DebugToolBar = new DebugBar();
    } catch(Exception e) {
      Log.SendException(e);
    }
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public void SetPopupMember(LanguageElement PopupMember) {
      _PopupMember = PopupMember;
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public MenuItemCollection GetMemberPopupMenuItems(LanguageElement element) {
    MenuItemCollection coll = new MenuItemCollection();
    PopupMemberMenuEventArgs ea = new PopupMemberMenuEventArgs();
    ea.SetValues(element);
    EventNexus.OnPopupMemberMenu(ea);
    if (ea.MemberItems.Count > 0)
    {
      foreach (System.Windows.Forms.MenuItem mi in ea.MemberItems)
        coll.Add(mi);
    }
    ea.ClearValues();

    return coll;
  }

  #endregion InitializationHelpers
  #region EventHandlers
  /// <summary>
  /// Runs once. The settings are read in rising priority before the layout is chosen. When neither
  /// flag is set, the menu stays hidden. With keepInitialMenuItems alone, the product's items
  /// except Unload are hidden and the pre-existing items are restored; otherwise
  /// SetPositionsOfMenus arranges everything.
  /// </summary>
  private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
      EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;      
      if (_ZenmeRixMenu == null)
        return;
			ReadProductManagerValues();
      string registryRoot = ZenmeRixPaths.GetInstance().RegistryRoot;
			ReadLocalMachineValues(registryRoot);
			ReadCurrentUserValues(registryRoot);
			ReadUserOverrides();
			bool keepInitialMenuItems;
			SetZenmeRixMenuProperties(out keepInitialMenuItems);
			if (_CRMenuVisibility || keepInitialMenuItems)
			{
				if (!_CRMenuVisibility && keepInitialMenuItems)
				{
					HideControls(CAPTION_UnLoad);
					RestoreZenmeRixMenuInitialItems();
				}
				else
					SetPositionsOfMenus();
				// The Load button is hidden while the product is loaded, and the nested popup
				// takes its place.
				_LoadButton = _ZenmeRixMenu.FindByCaption(CAPTION_Load) as IMenuButton;
				if (_LoadButton != null)
				{
					_LoadButton.Visible = false;
					_LoadButton.BeginGroup = false;
          try
          {
            if (_UseSubMenu && (_CodeRushMenu != null))
              _CodeRushMenu.MoveTo(_LoadButton.Index);
          }
          catch {
          }
				}
				IMenuPopup parentPopup = _UseSubMenu ? _CodeRushMenu : _ZenmeRixMenu;
				// Unload and Reload are reused when present and created otherwise. Reload is moved
				// to the end first and Unload after it, so Unload ends up last.
				_UnLoadButton = parentPopup.FindByCaption(CAPTION_UnLoad) as IMenuButton;
				if (_UnLoadButton == null)
				{
					_UnLoadButton = parentPopup.AddButton();
					_UnLoadButton.Caption = CAPTION_UnLoad;
				}
				_ReloadZenmeRixButton = parentPopup.FindByCaption(CAPTION_ReloadZenmeRix) as IMenuButton;
				if (_ReloadZenmeRixButton == null)
				{
					_ReloadZenmeRixButton = parentPopup.AddButton();
					_ReloadZenmeRixButton.Caption = CAPTION_ReloadZenmeRix;
				}
				if (_ReloadZenmeRixButton != null)
				{
					_ReloadZenmeRixButton.Visible = true;
					_ReloadZenmeRixButton.Enabled = true;
					_ReloadZenmeRixButton.MoveToEnd();
					_ReloadZenmeRixButton.BeginGroup = true;
					_ReloadZenmeRixButton.Click += ehReloadZenmeRixButton_Click;
				}
				try
				{
					_UnLoadButton.MoveToEnd();
					_UnLoadButton.Visible = true;
					_UnLoadButton.Enabled = true;
					_UnLoadButton.Click += UnLoadButton_Click;
				}
				catch
				{
				}
			}
    }
  private void ehNewPlugInButton_Click(object sender, MenuButtonClickEventArgs e) {
    global::DevExpress.CodeRush.Core.CodeRush.Wizards.LaunchCodeRushPlugInWizard();
  }
  private void ehCommunityPlugInsButton_Click(object sender, MenuButtonClickEventArgs e) {
    global::DevExpress.CodeRush.Core.CodeRush.ShowURL(URL_CommunityPlugins);
  }
  private void ehReloadZenmeRixButton_Click(object sender, MenuButtonClickEventArgs e) {
      // Posts the unload and then the load to the current context, so both run after this click
      // handler returns. Without a context nothing happens.
      SynchronizationContext context = SynchronizationContext.Current;
			if (context != null) {
				context.Post(UnloadCallback, null);
            _DTE = global::DevExpress.CodeRush.Core.CodeRush.ApplicationObject;
				context.Post(LoadCallback, null);
			}
  }
  /// <summary>
  /// New Plug-in is disabled while the debugger is running or in break mode, and enabled again in
  /// design mode.
  /// </summary>
  private void ehDebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
      SetNewPlugInButtonEnabled(false);
  }
  private void ehDebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
      SetNewPlugInButtonEnabled(true);
  }
  private void ehDebuggerEnterBreakMode(DebuggerEnterBreakModeEventArgs ea)
  {
    SetNewPlugInButtonEnabled(false);
  }
	private void UnLoadButton_Click( object sender, MenuButtonClickEventArgs e ) {
		// Falls back to a direct call when there is no synchronization context.
		SynchronizationContext context = SynchronizationContext.Current;
		if (context != null) {
			context.Post(UnloadCallback, null);
		} else {
      UnloadCallback(null);
    }
	}
    #endregion EventHandlers
    protected internal override string Name {
        get {
            return "Menu";
        }
    }

  #region public Properties

  public MenuBars Bars {
    get {
        return Manager.Menus.Bars;
    }
  }
  /// <summary>
  /// Returns null while the menu is hidden after an auto-load outside the auto-load context with
  /// the product loaded; otherwise it returns the nested popup when it is in use, and the top popup
  /// if not.
  /// </summary>
  public IMenuPopup ZenmeRix {
    get {
        if (!_CRMenuVisibility && global::DevExpress.CodeRush.Core.CodeRush.IsLoaded && _InitializeCause == InitializeCause.AutoLoad && !global::DevExpress.CodeRush.Core.CodeRush.LoadedAsAutoLoadContext)
          return null;
        if (_UseSubMenu && (_CodeRushMenu != null))
        return _CodeRushMenu;
        return _ZenmeRixMenu;
    }
  }
    public MenuBar Main {
    get {
      return _Main;
    }
  }
  public LanguageElement PopupMember {
      get {
        return _PopupMember;
      }
  }
  public IMenuPopup ToolWindows {
    get {
      return _ToolWindowsSubMenu;
    }
  }
  public IMenuPopup Support {
    get {
      return _SupportSubMenu;
    }
  }
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public VisualizeBar VisualizeToolBar
  {
    get
    {
      return _VisualizeToolBar;
    }
  }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public DebugBar DebugToolBar
    {
      get
      {
        return _DebugToolBar;
      }
    }
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string ZenmeRixMenuName {
    get {
      return _ZenmeRixMenuName;
    }
  }
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string ToolWindowsMenuName {
    get {
      return _ToolWindowsMenuName;
    }
  }
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string SupportMenuName {
    get {
      return _SupportMenuName;
    }
  }

    #endregion public Properties

		#region Obsoletes

		[Obsolete("Use CodeRush.Menus.ZenmeRix")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public IMenuPopup CodeRush
    {
        get { return ZenmeRix; }
    }

    [Obsolete("Use CodeRush.Menus.ZenmeRix")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public OfficePopup CodeRushMenu
    {
      get
      {
        // Searches the wrapped main bar by the menu caption; the MenuBar getter throws when no bar
        // named "MenuBar" exists.
        return MenuBar.Find(CAPTION_ZenmeRix, OfficeControlType.Popup) as OfficePopup;
      }
    }
    [Obsolete("Use CodeRush.Menus.ZenmeRix")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public IMenuPopup DevExpress {
      get {
				return ZenmeRix;
			}
		}
    [Obsolete("Use CodeRush.Menus.Main")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public OfficeBar MenuBar
    {
      get
      {
          MenuBar officeBar = Manager.Menus.Bars["MenuBar"];
        if (officeBar == null)
        {
          throw new CodeRushInternalException("Could not find VS .NET menu bar.");
        }
        return new OfficeBar(officeBar);
      }
    }
    [Obsolete("Use CodeRush.Menus.ToolWindows")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public OfficePopup ToolWindowMenu
    {
      get
      {
        return CodeRushMenu.Find(CAPTION_ToolWindows, OfficeControlType.Popup) as OfficePopup;
      }
    }
		#endregion
	/// <summary>
	/// Immutable pair of the position and the group flag recorded by SaveDXMenuInitialItems.
	/// </summary>
	private class MenuControlState {
		private int index;
		private bool beginsGroup;

		public MenuControlState(int index, bool beginsGroup) {
			this.index = index;
			this.beginsGroup = beginsGroup;
		}
		public int Index {
			get {
				return index;
			}
		}
		public bool BeginsGroup {
			get {
				return beginsGroup;
			}
		}
	}
}
}
