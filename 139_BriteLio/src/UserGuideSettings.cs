/*
 * Holds the user guide's options in memory and moves them to and from a DecoupledStorage. Prompt
 * and topic strings go to the "Links" section, on/off flags to "Config", and free-form text clips
 * to "TextClips", one entry per clip. The constructor fills every field through ResetToDefaults,
 * and LoadFrom passes the same default constants to each read, so a storage that lacks an entry
 * yields the same value a reset would. Property setters change only memory; nothing reaches
 * storage until SaveTo is called.
 */
using System;
using System.Collections.Specialized;

using DevExpress.CodeRush.Core;

namespace BriteLio {
  public class UserGuideSettings {
    #region Consts
    // secntion name from decoupled storage
    const string STR_Config = "Config";
    /// <summary>
    /// These section names, like the entry names below, are the keys under which settings were
    /// saved. Changing a value here means LoadFrom no longer finds the saved entry, so the setting
    /// falls back to its default.
    /// </summary>
    const string STR_Links  = "Links";
    const string STR_TextClips = "TextClips";
    // entry name config section
    const string STR_ShowEditMenus    = "ShowEditMenus";
    const string STR_AdjustSplitter   = "AdjustSplitter";
    const string STR_NextTopic        = "NextTopic";
    const string STR_PrevTopic        = "PrevTopic";
    const string STR_CustomKeyBinding = "CustomKeyBinding";
    const string STR_AutomaticLayout  = "AutomaticLayout";
    const string STR_PortraitLayout   = "PortraitLayout";
    const string STR_LandscapeLayout  = "LandscapeLayout";
    const string STR_RightLayout      = "RightLayout";
    const string STR_LeftLayout       = "LeftLayout";
    const string STR_ShowSectionLinks = "ShowSectionLinks";
    const string STR_ShowMemberLinks  = "ShowMemberLinks";
    const string STR_ShowInheritedMembers = "ShowInheritedMembers";
    const string STR_ShowHiddenMembers = "ShowHiddenMembers";
    const string STR_LogMessages      = "LogMessages";
    // default values.
    const string STR_NextTopicDeafult = "Next - %title%";
    /// <summary>
    /// The %title% token is stored and returned unchanged; nothing in this class substitutes it.
    /// </summary>
    const string STR_PrevTopicDefault = "Previous - %title%";
    const bool BOOL_ShowEditMenusDefault  = false;
    const bool BOOL_AdjustSplitterDefault = false;
    const bool BOOL_AutomaticLayoutDefault  = false;
    /// <summary>
    /// The four layout flags are independent: nothing here stops portrait and landscape, or right
    /// and left, from both being true or both false. The defaults turn on portrait and right.
    /// </summary>
    const bool BOOL_PortraitLayoutDefault   = true;
    const bool BOOL_LandscapeLayoutDefault  = false;
    const bool BOOL_RightLayoutDefault      = true;
    const bool BOOL_LeftLayoutDefault       = false;
    const bool BOOL_ShowSectionLinksDefault = false;
    const bool BOOL_ShowMemberLinksDefault  = false;
    const bool BOOL_ShowInheritedMembersDefault = false;
    const bool BOOL_ShowHiddenMembersDefault = false;
    const bool BOOL_LogMessagesDefault = false;
    /// <summary>
    /// Default for the custom key binding topic. It is saved under Links alongside the two prompts,
    /// not under Config.
    /// </summary>
    const string STR_CustomKeyBindingsHTML = "custom_key_bindings.htm";
    #endregion Consts

    #region Members
    string _NextTopicPrompt;
    string _PrevTopicPrompt;
    string _CustomKeyBindingTopic;
    // flags
    bool _ShowEditMenus;
    bool _AdjustSplitter;
    bool _AutomaticLayout;
    // user layout
    bool _PortraitLayout;
    bool _LandscapeLayout;
    bool _RightLayout;
    bool _LeftLayout;
    // show links
    bool _ShowSectionLinks;
    bool _ShowMemberLinks;
    // show members
    bool _ShowInheritedMembers;
    bool _ShowHiddenMembers;
    // soubstitude patterns
    NameValueCollection _TextClips;
    bool _LogMessages;
    #endregion Members

    #region Construction
    /// <summary>
    /// Filling the fields here makes a new instance usable, with a non-null empty clip collection,
    /// before any LoadFrom.
    /// </summary>
    public UserGuideSettings() {
      ResetToDefaults();
    }
    #endregion Construction

    #region Methods
    /// <summary>
    /// A null storage leaves every current value in place. Otherwise every field is overwritten,
    /// and each read falls back to its default when the entry is absent. The clip collection is
    /// replaced by a new one, so a collection obtained earlier through TextClips no longer belongs
    /// to these settings after a load.
    /// </summary>
    public void LoadFrom(DecoupledStorage storage) {
      if (storage == null)
        return;
      _NextTopicPrompt = storage.ReadString(STR_Links, STR_NextTopic, STR_NextTopicDeafult);
      _PrevTopicPrompt = storage.ReadString(STR_Links, STR_PrevTopic, STR_PrevTopicDefault);
      _CustomKeyBindingTopic = storage.ReadString(STR_Links, STR_CustomKeyBinding, STR_CustomKeyBindingsHTML);

      // Each flag is read from Config with the default constant of the same name, matching what
      // ResetToDefaults assigns.
      _ShowEditMenus = storage.ReadBoolean(STR_Config, STR_ShowEditMenus, BOOL_ShowEditMenusDefault);
      _AdjustSplitter = storage.ReadBoolean(STR_Config, STR_AdjustSplitter, BOOL_AdjustSplitterDefault);
      _AutomaticLayout = storage.ReadBoolean(STR_Config, STR_AutomaticLayout, BOOL_AutomaticLayoutDefault);
      _PortraitLayout  = storage.ReadBoolean(STR_Config, STR_PortraitLayout, BOOL_PortraitLayoutDefault);
      _LandscapeLayout = storage.ReadBoolean(STR_Config, STR_LandscapeLayout, BOOL_LandscapeLayoutDefault);
      _RightLayout = storage.ReadBoolean(STR_Config, STR_RightLayout, BOOL_RightLayoutDefault);
      _LeftLayout  = storage.ReadBoolean(STR_Config, STR_LeftLayout, BOOL_LeftLayoutDefault);
      _ShowSectionLinks = storage.ReadBoolean(STR_Config, STR_ShowSectionLinks, BOOL_ShowSectionLinksDefault);
      _ShowMemberLinks = storage.ReadBoolean(STR_Config, STR_ShowMemberLinks, BOOL_ShowMemberLinksDefault);
      _ShowInheritedMembers = storage.ReadBoolean(STR_Config, STR_ShowInheritedMembers, BOOL_ShowInheritedMembersDefault);
      _ShowHiddenMembers = storage.ReadBoolean(STR_Config, STR_ShowHiddenMembers, BOOL_ShowHiddenMembersDefault);
      _LogMessages = storage.ReadBoolean(STR_Config, STR_LogMessages, BOOL_LogMessagesDefault);
      // text clips
      _TextClips = new NameValueCollection();
      // GetKeys lists the clip names in the section; a null result leaves the clip collection
      // empty. Each listed name is read back with an empty-string fallback.
      string[] keys = storage.GetKeys(STR_TextClips);
      if (keys != null)
        for (int i = 0, count = keys.Length; i < count; i++)
          _TextClips.Add(keys[i], storage.ReadString(STR_TextClips, keys[i], String.Empty));
    }

    /// <summary>
    /// A null storage writes nothing. Strings and flags are written unconditionally, so saving
    /// right after construction stores every default explicitly.
    /// </summary>
    public void SaveTo(DecoupledStorage storage) {
      if (storage == null)
        return;
      // links
      storage.WriteString(STR_Links, STR_NextTopic, _NextTopicPrompt);
      storage.WriteString(STR_Links, STR_PrevTopic, _PrevTopicPrompt);
      storage.WriteString(STR_Links, STR_CustomKeyBinding, _CustomKeyBindingTopic);
      // flags
      storage.WriteBoolean(STR_Config, STR_ShowEditMenus, _ShowEditMenus);
      storage.WriteBoolean(STR_Config, STR_AdjustSplitter, _AdjustSplitter);
      storage.WriteBoolean(STR_Config, STR_AutomaticLayout, _AutomaticLayout);
      // custom layout
      storage.WriteBoolean(STR_Config, STR_PortraitLayout, _PortraitLayout);
      storage.WriteBoolean(STR_Config, STR_LandscapeLayout, _LandscapeLayout);
      storage.WriteBoolean(STR_Config, STR_RightLayout, _RightLayout);
      storage.WriteBoolean(STR_Config, STR_LeftLayout, _LeftLayout);
      // show links
      storage.WriteBoolean(STR_Config, STR_ShowSectionLinks, _ShowSectionLinks);
      storage.WriteBoolean(STR_Config, STR_ShowMemberLinks, _ShowMemberLinks);
      // show members
      storage.WriteBoolean(STR_Config, STR_ShowInheritedMembers, _ShowInheritedMembers);
      storage.WriteBoolean(STR_Config, STR_ShowHiddenMembers, _ShowHiddenMembers);
      // log message
      storage.WriteBoolean(STR_Config, STR_LogMessages, _LogMessages);
      // text clips
      storage.EraseSection(STR_TextClips);
      // The section was erased first so that clips removed from the collection since the last save
      // do not survive in storage. If TextClips was set to null, the section is simply left empty.
      if (_TextClips != null) {
        System.Collections.ICollection keys = _TextClips.Keys;
        System.Collections.IEnumerator iterator = keys.GetEnumerator();
        // Each key is written once. When one key holds several values, the indexer returns them
        // joined by commas, so a later LoadFrom reads them back as one comma-separated value.
        while (iterator.MoveNext()) {
          string key = (string)iterator.Current;
          string value = _TextClips[key];
          storage.WriteString(STR_TextClips, key, value);
        }
      }
    }

    /// <summary>
    /// Restores the same defaults that LoadFrom uses for missing entries and drops all clips by
    /// creating a new empty collection. Storage is not touched.
    /// </summary>
    public void ResetToDefaults() {
      _NextTopicPrompt = STR_NextTopicDeafult;
      _PrevTopicPrompt = STR_PrevTopicDefault;
      _CustomKeyBindingTopic = STR_CustomKeyBindingsHTML;
      _ShowEditMenus = BOOL_ShowEditMenusDefault;
      _AdjustSplitter = BOOL_AdjustSplitterDefault;
      _AutomaticLayout = BOOL_AutomaticLayoutDefault;
      _PortraitLayout  = BOOL_PortraitLayoutDefault;
      _LandscapeLayout = BOOL_LandscapeLayoutDefault;
      _RightLayout = BOOL_RightLayoutDefault;
      _LeftLayout  = BOOL_LeftLayoutDefault;
      _ShowSectionLinks = BOOL_ShowSectionLinksDefault;
      _ShowMemberLinks = BOOL_ShowMemberLinksDefault;
      _ShowInheritedMembers = BOOL_ShowInheritedMembersDefault;
      _ShowHiddenMembers = BOOL_ShowHiddenMembersDefault;
      _TextClips = new NameValueCollection();
      _LogMessages = BOOL_LogMessagesDefault;
    }
    #endregion Methods

    #region Properties
    /// <summary>
    /// Each setter skips the assignment when the value is unchanged and otherwise stores it. No
    /// event is raised and nothing is saved.
    /// </summary>
    public string NextTopicPrompt {
      get { return _NextTopicPrompt; }
      set {
        if (_NextTopicPrompt == value)
          return;
        _NextTopicPrompt = value;
      }
    }

    public string PrevTopicPrompt {
      get { return _PrevTopicPrompt; }
      set {
        if (_PrevTopicPrompt == value)
          return;
        _PrevTopicPrompt = value;
      }
    }

    public string CustomKeyBindingTopic {
      get { return _CustomKeyBindingTopic; }
      set {
        if (_CustomKeyBindingTopic == value) 
          return;
        _CustomKeyBindingTopic = value;
      }
    }

    public bool ShowEditMenus {
      get { return _ShowEditMenus; }
      set {
        if (_ShowEditMenus == value) 
          return;
        _ShowEditMenus = value;
      }
    }

    public bool AdjustSplitter {
      get { return _AdjustSplitter; }
      set {
        if (_AdjustSplitter == value) 
          return;
        _AdjustSplitter = value;
      }
    }

    public bool AutomaticLayout {
      get { return _AutomaticLayout; }
      set{
        if (_AutomaticLayout == value)
          return;
        _AutomaticLayout = value;
      }
    }

    public bool PortraitLayout {
      get { return _PortraitLayout; }
      set {
        if (_PortraitLayout == value) 
          return;
        _PortraitLayout = value;
      }
    }

    public bool LandscapeLayout {
      get { return _LandscapeLayout; }
      set {
        if (_LandscapeLayout == value) 
          return;
        _LandscapeLayout = value;
      }
    }

    public bool RightLayout {
      get { return _RightLayout; }
      set  {
        if (_RightLayout == value) 
          return;
        _RightLayout = value;
      }
    }

    public bool LeftLayout {
      get { return _LeftLayout; }
      set {
        if (_LeftLayout == value) 
          return;
        _LeftLayout = value;
      }
    }

    public bool ShowSectionLinks {
      get { return _ShowSectionLinks; }
      set {
        if (_ShowSectionLinks == value) 
          return;
        _ShowSectionLinks = value;
      }
    }

    public bool ShowMemberLinks {
      get { return _ShowMemberLinks; }
      set {
        if (_ShowMemberLinks == value) 
          return;
        _ShowMemberLinks = value;
      }
    }

    public bool ShowInheritedMembers {
      get { return _ShowInheritedMembers; }
      set {
        if (_ShowInheritedMembers == value)
          return;
        _ShowInheritedMembers = value;
      }
    }

    public bool ShowHiddenMembers {
      get { return _ShowHiddenMembers; }
      set {
        if (_ShowHiddenMembers == value)
          return;
        _ShowHiddenMembers = value;
      }
    }

    /// <summary>
    /// The equality check compares references, so assigning a different collection with identical
    /// contents still replaces it. Null is accepted, after which SaveTo writes no clips.
    /// </summary>
    public NameValueCollection TextClips {
      get { return _TextClips; }
      set {
        if (_TextClips == value)
          return;
        _TextClips = value;
      }
    }

    public bool LogMessages {
      get { return _LogMessages; }
      set {
        if (_LogMessages == value) 
          return;
        _LogMessages = value;
      }
    }
    #endregion Properties
  }
}
