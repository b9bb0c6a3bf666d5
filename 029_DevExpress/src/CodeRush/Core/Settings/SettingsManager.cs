/*
 * Converts, loads, compares and stores settings organised as category, page, language, section and
 * named setting. Legacy INI-style files are read from a folder tree into a Settings object: the
 * subfolder gives the category, the file name gives the page, and any extension other than .ini
 * gives the language. XML pages are located by category folder and written under a named mutex.
 * Compare drives both GetDifference and Merge, handling plain values, context settings and IDE
 * shortcut pages by separate rules, then applying a fixed list of settings rules. Static state
 * shared by all calls includes an update counter, the settings root path, a read-path override and
 * a flag that redirects write paths during conversion.
 */
using System;
using System.IO;
using DevExpress.ZenmeRix.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;
using System.Security.Permissions;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core.Settings {
  public sealed class SettingsManager {
    /// <summary>
    /// Marker comment text; HasConvertedSettings and CopyNonXmlSettingFiles treat an XML file as
    /// converted settings only when the first node read is a comment with exactly this text.
    /// </summary>
    internal const string STR_SettingsFile = "This is a ZenmeRix settings file";
    internal const string STR_SettingsRoot = "Settings";
    internal const string STR_NeutralLanguage = "*Neutral*";
    /// <summary>
    /// Category name that GetCategory returns for files lying directly in the settings root or
    /// outside it.
    /// </summary>
    internal const string STR_RootCategory = "*Root*";
    internal const string STR_NodeCategory = "Category";
    internal const string STR_NodePage = "Page";
    internal const string STR_NodeLanguage = "Language";
    internal const string STR_NodeSection = "Section";
    internal const string STR_NodeOption = "Option";
    internal const string STR_NodeName = "Name";
    internal const string STR_NodeValue = "Value";
    internal const string STR_NodeUserXmlData = "UserXmlData";
    /// <summary>
    /// Together with STR_Shortcuts, this marks shortcut pages: category "IDE" with a page name
    /// beginning "Shortcuts_". Compare, ExtractShortcuts and ExtractContexts all test for this
    /// pair.
    /// </summary>
    internal const string STR_IDE = "IDE";
    internal const string STR_Shortcuts = "Shortcuts_";
    /// <summary>
    /// Prefix of the section names that hold one shortcut each; MergeShortcuts renumbers them as
    /// Command plus an index.
    /// </summary>
    internal const string STR_Command = "Command";

    /// <summary>
    /// Nesting counter for BeginUpdate/EndUpdate; IsUpdating reports true while it is above zero.
    /// Each caller in this class pairs the two calls in try/finally, so nested calls such as
    /// ApplySettingsRules inside Compare raise it to 2 and then bring it back down.
    /// </summary>
    static int _IsUpdating = 0;
    static Settings _Settings;
    /// <summary>
    /// Holds the category of the file Deserialize is currently processing, so after a failure it
    /// names the category that was being read.
    /// </summary>
    public static string LastNodeName;
    /// <summary>
    /// While true, GetSettingsTargetFileWritePath builds paths under SettingsPath rather than the
    /// per-user write location; ConvertOldSettings sets it only for the duration of its own work.
    /// </summary>
    static bool _ShouldReadSettingsFromBaseLocation;
    static string _OverrideReadPath;
    static string _SettingsPath;

    /// <summary>
    /// Runs every rule from GetSettingsRules against the settings, in list order, inside an update
    /// bracket. The first rule that throws ends the loop; the exception is logged and not rethrown,
    /// so the rules after it are not applied.
    /// </summary>
    static void ApplySettingsRules(Settings settings) {
      if (settings == null)
        return;

      BeginUpdate();
      try {
        List<BaseSettingsRule> rules = GetSettingsRules();
        foreach (BaseSettingsRule rule in rules)
          rule.Apply(settings);
      } catch (Exception ex) {
        Log.SendException("Exception was thrown while applying settings rule", ex);
      } finally {
        EndUpdate();
      }
    }

    /// <summary>
    /// Shared engine for GetDifference (merge false, result starts empty) and Merge (merge true,
    /// result starts as a clone of mainSet). For example, with main A=1, B=2 and second A=1, C=3,
    /// the difference is B=2, C=3 and the merge is A=1, B=2, C=3. Values are compared through
    /// ToString. When either side is null or empty, that early return hands back the other set
    /// object itself and skips the rules.
    /// </summary>
    static Settings Compare(Settings mainSet, Settings secondSet, bool merge) {
      Settings result = new Settings();

      if (mainSet == null && secondSet == null)
        return result;

      if (mainSet == null || mainSet.IsEmpty)
        return secondSet;

      if (secondSet == null || secondSet.IsEmpty)
        return mainSet;

      if (merge)
        result = mainSet.Clone();

      try {
        BeginUpdate();

        Settings mainContexts = ExtractContexts(mainSet);
        Settings secondContexts = ExtractContexts(secondSet);
        Settings mainShortcuts = ExtractShortcuts(mainSet);
        Settings secondShortcuts = ExtractShortcuts(secondSet);

        // add simple settings
        foreach (SettingFullNode node in mainSet) {
          if (node.Category == STR_IDE && node.Page.StartsWith(STR_Shortcuts))
            continue;
          object mainValue = node.Setting.Value;
          object secondValue = secondSet.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value;
          if (mainValue == null || (secondValue != null && mainValue.ToString() == secondValue.ToString()))
            continue;
          string nodeName = node.Setting.Name;
          if (ContextNode.IsContext(nodeName))
            continue;
          result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = mainValue;
        }

        // Adds second-only values, meaning those where main's value at the same path is null. A
        // value present on both sides but different stays as main's, taken from the first pass.
        foreach (SettingFullNode node in secondSet) {
          if (node.Category == STR_IDE && node.Page.StartsWith(STR_Shortcuts))
            continue;
          object mainValue = mainSet.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value;
          object secondValue = node.Setting.Value;
          if (ContextNode.IsContext(node.Setting.Name))
            continue;
          if (secondValue != null && mainValue == null)
            result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = secondValue;
        }

        // add contexts
        Settings contexts = MergeContexts(mainContexts, secondContexts, merge);
        foreach (SettingFullNode node in contexts)
          result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;

        // add shortcuts
        Settings shortcuts = MergeShortcuts(mainShortcuts, secondShortcuts);
        foreach (SettingFullNode node in shortcuts)
          result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;

        // Rules run on the result after all three passes, so they see the fully merged or
        // differenced data.
        ApplySettingsRules(result);
      } finally {
        EndUpdate();
      }

      return result;
    }

    static Page GetPage(ISettingNodeList<Page> pages, string pageName) {
      foreach (Page page in pages) {
        if (page.Name == pageName)
          return page;
      }
      return null;
    }

    /// <summary>
    /// True when every setting in first has a setting of the same name in second with an equal
    /// value; two nulls count as equal, and values are otherwise compared by ToString. Settings
    /// that exist only in second are not checked, so the test is one-directional.
    /// </summary>
    static bool IsIdentical(Section first, Section second) {
      foreach (Setting firstSetting in first.Settings) {
        bool same = false;
        foreach (Setting secondSetting in second.Settings) {
          if (firstSetting.Name != secondSetting.Name) continue;

          object firstVal = firstSetting.Value;
          object secondVal = secondSetting.Value;
          if (firstVal == null && secondVal == null) {
            same = true;
            break;
          }
          if (firstVal != null && secondVal != null && firstVal.ToString() == secondVal.ToString()) {
            same = true;
            break;
          }
        }
        if (!same)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Finds the section in language whose Command, Key1.KeyCode and Key2.KeyCode values all equal
    /// those of shortcut, compared as strings. A missing value on either side for any of the three
    /// rules out that section, so a shortcut lacking Key2 never matches anything.
    /// </summary>
    static Section GetShortcut(Language language, Section shortcut) {
      foreach (Section section in language.Sections) {
        object valCommand = GetSettingValue(section, STR_Command);
        if (valCommand == null) continue;
        object shortcutCommand = GetSettingValue(shortcut, STR_Command);
        if (shortcutCommand == null) continue;
        if (valCommand.ToString() != shortcutCommand.ToString()) continue;

        object val1 = GetSettingValue(section, "Key1.KeyCode");
        if (val1 == null) continue;
        object shortcut1 = GetSettingValue(shortcut, "Key1.KeyCode");
        if (shortcut1 == null) continue;
        if (val1.ToString() != shortcut1.ToString()) continue;

        object val2 = GetSettingValue(section, "Key2.KeyCode");
        if (val2 == null) continue;
        object shortcut2 = GetSettingValue(shortcut, "Key2.KeyCode");
        if (shortcut2 == null) continue;
        if (val2.ToString() != shortcut2.ToString()) continue;

        return section;
      }
      return null;
    }

    static object GetSettingValue(Section section, string name) {
      foreach (Setting setting in section.Settings) {
        if (setting.Name == name)
          return setting.Value;
      }
      return null;
    }

    /// <summary>
    /// Merges IDE shortcut pages. It returns an empty set if either input is null; otherwise the
    /// result is a clone of the left set. For a page found on both sides, right commands that
    /// duplicate a left command are dropped, and the remaining right commands are appended to the
    /// left language with new numbers. Right pages with no left counterpart are appended whole at
    /// the end. This modifies rightShortcuts as a side effect.
    /// </summary>
    static Settings MergeShortcuts(Settings leftShortcuts, Settings rightShortcuts) {
      Settings result = new Settings();
      if (leftShortcuts == null || rightShortcuts == null)
        return result;

      result = leftShortcuts.Clone();

      ISettingNodeList<Page> leftPages = result.Categories[STR_IDE].Pages;
      ISettingNodeList<Page> rightPages = rightShortcuts.Categories[STR_IDE].Pages;

      foreach (Page leftPage in leftPages) {
        Page rightPage = GetPage(rightPages, leftPage.Name);
        if (rightPage != null) {
          foreach (Language leftLanguage in leftPage.Languages) {
            Language rightLanguage = rightPage.Languages[leftLanguage.Name];
            foreach (Section command in leftLanguage.Sections) {
              if (!command.Name.StartsWith(STR_Command)) continue;
              Section rightShortcut = GetShortcut(rightLanguage, command);
              if (rightShortcut != null)
                rightLanguage.Sections.Remove(rightShortcut);
            }
            // we found another shortcuts, so we should renumber them and add to the left list
            int next = leftLanguage.Sections.Count - 2;
            foreach (Section shortcut in rightLanguage.Sections) {// rest of shortcuts
              if (!shortcut.Name.StartsWith(STR_Command)) continue;
              shortcut.Name = STR_Command + next++;
              leftLanguage.Sections.Add(shortcut);
            }
            leftLanguage.Sections["Header"].Settings["Count"].Value = (leftLanguage.Sections.Count - 2);
          }
          // Removing the matched page means the AddRange below only appends right pages that have
          // no left counterpart.
          rightPages.Remove(rightPage);
        }
      }
      leftPages.AddRange(rightPages);
      return result;
    }

    static Settings ExtractShortcuts(Settings settings) {
      Settings result = new Settings();

      if (settings == null) return result;

      foreach (SettingFullNode node in settings) {
        if (node.Category != STR_IDE || !node.Page.StartsWith(STR_Shortcuts)) continue;
        result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
      }
      return result;
    }

    static void CopyFile(FileInfo file, string settingsPath, string targetPath) {
      CopyFile(file, settingsPath, targetPath, true);
    }
    static void CopyFile(FileInfo file, string settingsPath, string targetPath, bool overwrite) {
      try {
      if (string.IsNullOrEmpty(targetPath))
        return;

      string categoryName = (Settings.GetCategoryName(GetCategory(settingsPath, file.FullName)));
      string fileDirPath = Path.Combine(targetPath, categoryName);
      fileDirPath = Path.Combine(fileDirPath, file.Name);
      DirectoryInfo fileDir = new DirectoryInfo(Path.GetDirectoryName(fileDirPath));
      if (!fileDir.Exists)
        fileDir.Create();
      file.CopyTo(fileDirPath, overwrite);
      } catch (Exception ex) {
        Log.SendException("CopyFile: ", ex);
      }
    }

    /// <summary>
    /// Returns the file's folder relative to settingsPath, after a trailing separator has been
    /// added to settingsPath. For example, settingsPath C:\S and file C:\S\Editor\Foo.ini give
    /// "Editor", and nested folders give "Editor\Painting". A file directly in C:\S has the
    /// directory C:\S, which does not start with C:\S\, so it falls to the root category, as do
    /// files outside the tree.
    /// </summary>
    static string GetCategory(string settingsPath, string fileName) {
      string dirname = Path.GetDirectoryName(fileName);
      if (!settingsPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        settingsPath = settingsPath + Path.DirectorySeparatorChar;
      if (dirname.StartsWith(settingsPath)) {
        String result = dirname.Substring(settingsPath.Length);
        if (!String.IsNullOrEmpty(result))
          return result;
        else
          return STR_RootCategory;
      }
      return STR_RootCategory;
    }

    /// <summary>
    /// The language is the extension without its dot, so Painting.CSharp gives "CSharp" and
    /// Painting.ini gives empty. In this class it is only reached for files that SkipSettingFile
    /// accepted, so the extension is never empty.
    /// </summary>
    static string GetLanguage(IniFile iniFile) {
      if (null == iniFile)
        return string.Empty;
      string ext = Path.GetExtension(iniFile.FileName);
      if (null == ext || ext == ".ini")
        return string.Empty;
      else
        return ext.Substring(1);
    }

    static string GetPage(IniFile iniFile) {
      if (null == iniFile)
        return string.Empty;
      return Path.GetFileNameWithoutExtension(iniFile.FileName);
    }

    /// <summary>
    /// A new list is built on each call, and ApplySettingsRules runs the rules in exactly this
    /// order.
    /// </summary>
    static List<BaseSettingsRule> GetSettingsRules()
    {
        List<BaseSettingsRule> result = new List<BaseSettingsRule>();
        result.Add(new CoreAliasesSystemRule());
        result.Add(new CoreAliasesUserRule());
        result.Add(new CoreDynamicListsCppTypesRule());
        result.Add(new CoreDynamicListsCSTypesRule());
        result.Add(new CoreDynamicListsCustomTypesRule());
        result.Add(new CoreDynamicListsDependencyPropertiesRule());
        result.Add(new CoreDynamicListsGenericTypesOneParamRule());
        result.Add(new CoreDynamicListsGenericTypesTwoParamRule());
        result.Add(new CoreDynamicListsIteratorVariablesRule());
        result.Add(new CoreDynamicListsJSTypesRule());
        result.Add(new CoreDynamicListsNativeTypesRule());
        result.Add(new CoreDynamicListsScopeRule());
        result.Add(new CoreDynamicListsSharePointTypesRule());
        result.Add(new CoreDynamicListsSystemDrawingTypesRule());
        result.Add(new CoreDynamicListsSystemTypesRule());
        result.Add(new CoreDynamicListsWCFBindingsRule());
        result.Add(new CoreDynamicListsWCFTypesRule());
        result.Add(new CoreDynamicListsWPFTypesRule());
        result.Add(new CoreDynamicListsXPOGenericTypesOneParamRule());
        result.Add(new CoreDynamicListsXPORule());
        result.Add(new CoreEnumTypeOverridesRule());
        result.Add(new CoreFeaturesRule());
        result.Add(new CoreKnownLanguagesRule());
        result.Add(new CoreUnavailableContextsRule());
        result.Add(new EditorAutoCompleteDuplicateLineRule());
        result.Add(new EditorClipboardIntelligentPasteRule());
        result.Add(new EditorCodeAnalysisCatalogRule());
        result.Add(new EditorCodeModificationCatalogRule());
        result.Add(new EditorNavigationCatalogRule());
        result.Add(new EditorOrganizationMemberMoveRule());
        result.Add(new EditorPaintingStructuralHighlightingRule());
        result.Add(new EditorRefactoringCatalogRule());
        result.Add(new EditorRefactoringDuplicateLineRule());
        result.Add(new EditorSelectionsEmbeddingRule());
        result.Add(new EditorSelectionsInversionRule());
        result.Add(new EditorXPOSettingsRule());
        result.Add(new IDEShortcutsCodeClipboardRule());
        result.Add(new IDEShortcutsCodeExpansionRule());
        result.Add(new IDEShortcutsCodeIntellassistCSStyleRule());
        result.Add(new IDEShortcutsCodeIntellassistRule());
        result.Add(new IDEShortcutsCodeIntellassistVBStyleRule());
        result.Add(new IDEShortcutsCodeRule());
        result.Add(new IDEShortcutsDebuggingRule());
        result.Add(new IDEShortcutsDesignerRule());
        result.Add(new IDEShortcutsZenmeRixRule());
        result.Add(new IDEShortcutsZenmeRixSmartTagsRule());
        result.Add(new IDEShortcutsZenmeRixSupportRule());
        result.Add(new IDEShortcutsFieldsRule());
        result.Add(new IDEShortcutsLinkedIdentifiersNavFieldsRule());
        result.Add(new IDEShortcutsLinkedIdentifiersNavLinksRule());
        result.Add(new IDEShortcutsLinkedIdentifiersRule());
        result.Add(new IDEShortcutsNavigationCodeIssuesRule());
        result.Add(new IDEShortcutsNavigationLegacyNavigationRule());
        result.Add(new IDEShortcutsNavigationMarkersBookmarksRule());
        result.Add(new IDEShortcutsNavigationMarkersRule());
        result.Add(new IDEShortcutsNavigationReferencesNavFieldsRule());
        result.Add(new IDEShortcutsNavigationReferencesRule());
        result.Add(new IDEShortcutsNavigationRule());
        result.Add(new IDEShortcutsNavigationStructurePossibleConflictsRule());
        result.Add(new IDEShortcutsNavigationStructureRule());
        result.Add(new IDEShortcutsNavigationTableCellsRule());
        result.Add(new IDEShortcutsRefactorAlternateBindingsRule());
        result.Add(new IDEShortcutsRefactorRule());
        result.Add(new IDEShortcutsSelectionDefiningRule());
        result.Add(new IDEShortcutsSelectionEmbeddingHTMLRule());
        result.Add(new IDEShortcutsSelectionEmbeddingRule());
        result.Add(new IDEShortcutsSelectionModifyingRule());
        result.Add(new IDEShortcutsSelectionRule());
        result.Add(new IDEShortcutsTextReplacerRule());
        result.Add(new IDEShortcutsUserInfoFieldsRule());
        result.Add(new IDEShortcutsUserInfoKeysRule());
        result.Add(new IDEShortcutsVBandCSRule());
        result.Add(new RootOptionsServicesRule());
        result.Add(new SystemRegExAliasEntriesSettingsRule());
        result.Add(new UserRegExAliasEntriesSettingsRule());
        return result;
    }

    static void LogLoadSettingsWarning(string fileName) {
      Log.SendWarning(string.Format("Loading settings failed for {0} file.", fileName));
    }

    /// <summary>
    /// Merges context settings section by section. Second's contexts are added wherever main has
    /// none at the same category/page/language/section. Then every main section whose context
    /// differs from second's is written over the result, so main wins on conflicts. Null or empty
    /// inputs return the other set object itself, as in Compare.
    /// </summary>
    static Settings MergeContexts(Settings mainSetContexts, Settings secondSetContexts, bool merge) {
      Settings result = new Settings();

      if (mainSetContexts == null && secondSetContexts == null)
        return result;

      if (mainSetContexts == null || mainSetContexts.IsEmpty)
        return secondSetContexts;

      if (secondSetContexts == null || secondSetContexts.IsEmpty)
        return mainSetContexts;

      if (merge)
        result = mainSetContexts.Clone();

      // add context
      foreach (SettingFullNode node in secondSetContexts) {
        if (!ContextNode.HasContext(mainSetContexts, node.Category, node.Page, node.Language, node.Section))
          result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
      }

      // add new contexts
      foreach (Category category in mainSetContexts.Categories) {
        foreach (Page page in category.Pages) {
          foreach (Language language in page.Languages) {
            foreach (Section section in language.Sections) {
              ContextNode mainSetNode = new ContextNode(mainSetContexts, category.Name, page.Name, language.Name, section.Name);
              ContextNode secondSetNode = new ContextNode(secondSetContexts, category.Name, page.Name, language.Name, section.Name);
              if (ContextNode.AreEqual(mainSetNode, secondSetNode))
                continue;
              foreach (SettingFullNode node in mainSetNode.Context)
                result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns true for files the legacy INI loader must not parse: empty names, names without an
    /// extension, and .bin, .bmp, .syn, .xml or .bak-prefixed extensions. The comparisons are
    /// ordinal and case-sensitive, so ".XML" is not skipped.
    /// </summary>
    static bool SkipSettingFile(string fileName) {
      if (string.IsNullOrEmpty(fileName))
        return true;

      string Ext = Path.GetExtension(fileName);
      if (string.IsNullOrEmpty(Ext))
        return true;

      // we need to skip some files
      if (Ext == ".bin" || Ext == ".bmp" || Ext == ".syn" || Ext == ".xml" || Ext.StartsWith(".bak"))
        return true;

      return false;
    }

    /// <summary>
    /// Replaces every separator character with '?' so a full path can serve as one mutex name; in a
    /// Windows kernel object name a backslash would otherwise be read as a namespace separator.
    /// </summary>
    static string ReplacePathCharacters(string fileName) {
      StringBuilder sb = new StringBuilder(fileName);
      sb.Replace(Path.AltDirectorySeparatorChar, '?');
      sb.Replace(Path.DirectorySeparatorChar, '?');
      sb.Replace(Path.PathSeparator, '?');
      sb.Replace(Path.VolumeSeparatorChar, '?');
      return sb.ToString();
    }

    static string GetMutexName(string fileName) {
      string result = "ZenmeRix-" + ReplacePathCharacters(fileName);
      // Names are capped at 260 characters, so two paths that agree in their first 251 characters
      // after the 9-character prefix share one mutex.
      if (result.Length > 260) result = result.Substring(0, 260);
      return result;
    }

    /// <summary>
    /// Builds &lt;category folder&gt;\&lt;page&gt;.xml. Path.ChangeExtension replaces any existing
    /// extension, so a page name containing a dot loses its last dotted part.
    /// </summary>
    static string GetTargetFileName(string category, string page) {
      category = Settings.GetCategoryName(category);
      string fileName = Path.Combine(category, page);
      return Path.ChangeExtension(fileName, ".xml");
    }

    /// <summary>
    /// Requests initial ownership of the named mutex; ownership is granted at once only when this
    /// call created it. Otherwise it waits up to 2000 ms. On a timeout the error is logged and the
    /// mutex is still returned, but without ownership.
    /// </summary>
    private static Mutex AcquireMutex(string fileName) {
      bool firstRun;
      Mutex mutex = new Mutex(true, GetMutexName(fileName), out firstRun);

      if (!firstRun)  // we need to wait for release
      {
        firstRun = mutex.WaitOne(2000, false);
        if (!firstRun) {
          Log.SendErrorWithStackTrace("Timed out while waiting to acquire mutex for '{0}'", fileName);
        }
      }
      return mutex;
    }

    /// <summary>
    /// Removes every forward and backward slash so a page name cannot reach into subfolders; for
    /// example "a/b\c" becomes "abc". Null or empty names are left as they are.
    /// </summary>
    static void ValidatePageName(ref string page) {
      if (string.IsNullOrEmpty(page))
        return;
      string result = string.Empty;
      foreach (char c in page) {
        if (c == '\\' || c == '/')
          continue;
        result += c.ToString();
      }
      page = result;
    }

    internal static XmlReader GetXmlReader(string category, string page) {
      string fileName = GetSettingsTargetFileReadPath(category, page);
      return GetXmlReader(fileName);
    }

    /// <summary>
    /// The whole file is read into a byte array and parsed from a MemoryStream, using the lenient
    /// settings below.
    /// </summary>
    internal static XmlReader GetXmlReader(string fileName) {
      MemoryStream stream = new MemoryStream(FileUtilities.ReadFile(fileName));
      XmlReaderSettings settings = GetXmlReaderSettings();
      return XmlReader.Create(stream, settings);
    }

    static XmlReaderSettings GetXmlReaderSettings() {
      XmlReaderSettings settings = new XmlReaderSettings();
      // Characters outside the XML character range are accepted, and whitespace nodes are skipped,
      // so the first Read in the marker checks lands on the first real node.
      settings.CheckCharacters = false;
      settings.IgnoreWhitespace = true;
      settings.ValidationType = ValidationType.None;
      return settings;
    }

    /// <summary>
    /// Opens a UTF-8 XmlTextWriter on the page's write path, which replaces any existing file.
    /// Before that, it creates the folder after a code-access permission demand and takes the
    /// file's named mutex. If the writer cannot be created, the mutex is released and closed before
    /// the exception is rethrown. Otherwise the mutex and writer are handed together to the
    /// returned container.
    /// </summary>
    internal static XmlTextWriterContainer GetXmlWriterContainer(string category, string page) {
      ValidatePageName(ref page);
      string fileName = GetSettingsTargetFileWritePath(category, page);
      string dirName = Path.GetDirectoryName(fileName);

      // create directory if it does not exist
      if (!Directory.Exists(dirName)) {
        new FileIOPermission(FileIOPermissionAccess.AllAccess, dirName).Demand();
        Directory.CreateDirectory(dirName);
      }
      new FileIOPermission(FileIOPermissionAccess.AllAccess, fileName).Demand();
      Mutex mutex = AcquireMutex(fileName);
      XmlTextWriter writer;
      try {
        writer = new XmlTextWriter(fileName, UTF8Encoding.UTF8);
      } catch {
        mutex.ReleaseMutex();
        mutex.Close();
        throw;
      }
      return new XmlTextWriterContainer(mutex, writer);
    }

    /// <summary>
    /// A non-empty OverrideReadPath takes precedence over the location resolved by ZenmeRixPaths;
    /// the slash-stripped page is used in both cases.
    /// </summary>
    static internal string GetSettingsTargetFileReadPath(string category, string page) {
      ValidatePageName(ref page);
      string path = GetTargetFileName(category, page);

      if (!String.IsNullOrEmpty(OverrideReadPath))
        return Path.Combine(OverrideReadPath, path);

      return ZenmeRixPaths.GetInstance().GetSettingsReadPath(path);
    }

    static internal string GetSettingsInstallBaseReadPath(string category, string page) {
      ValidatePageName(ref page);
      string path = GetTargetFileName(category, page);
      return ZenmeRixPaths.GetInstance().GetInstalledFilePath(path);
    }

    /// <summary>
    /// A null value is turned into empty on read, and an empty value means no override is in
    /// effect.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    static public string OverrideReadPath {
      get {
        if (_OverrideReadPath == null)
          _OverrideReadPath = string.Empty;
        return _OverrideReadPath;
      }
      set {
        _OverrideReadPath = value;
      }
    }

    /// <summary>
    /// Unlike the read path, the page is not slash-stripped here; GetXmlWriterContainer strips it
    /// before calling.
    /// </summary>
    static internal string GetSettingsTargetFileWritePath(string category, string page) {
      string path = GetTargetFileName(category, page);
      if (_ShouldReadSettingsFromBaseLocation)
        return Path.Combine(SettingsPath, path);
      return ZenmeRixPaths.GetInstance().GetSettingsWritePath(path);
    }

    static internal bool IsUpdating {
      get { return _IsUpdating > 0; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    static public bool ShouldReadSettingsFromBaseLocation {
      get { return _ShouldReadSettingsFromBaseLocation; }
      set { _ShouldReadSettingsFromBaseLocation = value; }
    }

    static internal void BeginUpdate() {
      _IsUpdating++;
    }
    static internal void EndUpdate() {
      _IsUpdating--;
    }

    public static object _SyncObj = new object();
    /// <summary>
    /// Lazily defaults to ZenmeRixPaths' preferred path, and assigning null brings that default
    /// back on the next read. Deserialize, CopyNonXmlSettingFiles and ConvertOldSettings overwrite
    /// it as a side effect, and LoadFromFile(fileName) uses it to work out categories.
    /// </summary>
    static public string SettingsPath {
      get {
        if (_SettingsPath == null)
          _SettingsPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
        return _SettingsPath;
      }
      set { _SettingsPath = value; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    static public Settings Settings {
      get {
        if (_Settings == null)
          _Settings = new Settings();
        return _Settings;
      }
      set { _Settings = value; }
    }

    static public void Serialize(Settings settings) {
      Exception e;
      Serialize(settings, out e);
    }

    /// <summary>
    /// Stores the settings inside an update bracket. A null settings object does nothing and leaves
    /// error null. Any exception from Store is logged and returned through error rather than
    /// thrown.
    /// </summary>
    static public void Serialize(Settings settings, out Exception error) {
      error = null;
      BeginUpdate();
      try {
        if (settings != null)
          settings.Store(null);
      } catch (Exception ex) {
        error = ex;
        Log.SendException("Exception has been trown while trying to serialize settings", ex);
      } finally {
        EndUpdate();
      }
      return;
    }

    /// <summary>
    /// Finds every *.xml file under the folder, recursively, and adds one page per file to the
    /// category given by its folder. A missing folder or an empty file list returns an empty set
    /// without touching SettingsPath. A file whose page cannot be built is logged and skipped, and
    /// the rest are still loaded.
    /// </summary>
    static public Settings Deserialize(string settingsPath) {
      if (String.IsNullOrEmpty(settingsPath))
        throw new ArgumentException("settingsPath is null or empty.", "settingsPath");

      Settings settings = new Settings();
      DirectoryInfo dir = new DirectoryInfo(settingsPath);
      if (!dir.Exists)
        return settings;
      settingsPath = dir.FullName;

      string searchPattern = "*.xml";
      FileInfo[] files = dir.GetFiles(searchPattern, SearchOption.AllDirectories);

      if (files == null || files.Length == 0)
        return settings;

      // Set to the normalised full path before any page is built, so SettingsPath matches the tree
      // being read.
      SettingsPath = settingsPath;

      foreach (FileInfo file in files) {
        try {
          string category = GetCategory(settingsPath, file.FullName);
          LastNodeName = category;
          string pageName = Path.GetFileNameWithoutExtension(file.Name);
          Page page = new Page().Get(null, pageName) as Page;
          settings.Categories[category].Pages.Add(page);
        } catch {
          LogLoadSettingsWarning(file.FullName);
        }
      }

      return settings;
    }

    static public Settings GetDifference(Settings mainSet, Settings secondSet) {
      return Compare(mainSet, secondSet, false);
    }

    /// <summary>
    /// True as soon as any *.xml file under path begins with the marker comment. Files that cannot
    /// be read are logged and skipped, and a missing folder or no XML files gives false.
    /// </summary>
    static public bool HasConvertedSettings(string path) {
      DirectoryInfo dir = new DirectoryInfo(path);
      if (!dir.Exists)
        return false;

      string searchPattern = "*.xml";
      FileInfo[] files = dir.GetFiles(searchPattern, SearchOption.AllDirectories);

      if (files == null || files.Length == 0)
        return false;

      foreach (FileInfo file in files) {
        try {
          using (XmlReader reader = GetXmlReader(file.FullName)) {
            reader.Read();
            if (reader.NodeType == XmlNodeType.Comment && reader.Value == STR_SettingsFile)
              return true;
          }
        } catch {
          LogLoadSettingsWarning(file.FullName);
        }
      }
      return false;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    static public Settings ExtractContexts(Settings secondSet) {
      Settings result = new Settings();

      if (secondSet == null) return result;

      foreach (SettingFullNode node in secondSet) {
        if (node.Category == STR_IDE && node.Page.StartsWith(STR_Shortcuts)) continue;
        if (ContextNode.IsContext(node.Setting.Name))
          result.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
      }
      return result;
    }

    /// <summary>
    /// Copies every file under sourcePath into targetPath except files that start with the
    /// converted-settings marker. Files that fail to parse as XML, such as INI files or bitmaps,
    /// reach the catch and are copied there; CopyFile swallows its own errors, so no file is copied
    /// twice. sourcePath is used as given, without normalisation, so it must be in the same
    /// absolute form as FileInfo.FullName, or every file falls to the root category.
    /// </summary>
    static public void CopyNonXmlSettingFiles(string sourcePath, string targetPath, bool overwrite) {
      if (String.IsNullOrEmpty(sourcePath)) {
        Log.SendWarning("No source path is specified.");
        return;
      }

      if (String.IsNullOrEmpty(targetPath)) {
          Log.SendWarning("No target path is specified.");
          return;
      }

      DirectoryInfo dir = new DirectoryInfo(sourcePath);
      if (!dir.Exists) {
          Log.SendWarning("The source path doesn't exist.");
          return;
      }

      string searchPattern = "*.*";
      FileInfo[] files = dir.GetFiles(searchPattern, SearchOption.AllDirectories);

      if (files == null || files.Length == 0)
        return;

      SettingsPath = sourcePath;

      foreach (FileInfo file in files) {
        try {
          using (XmlReader reader = GetXmlReader(file.FullName)) {
            reader.Read();
            if (reader.NodeType == XmlNodeType.Comment && reader.Value == STR_SettingsFile)
              continue;
            CopyFile(file, sourcePath, targetPath, overwrite);
          }
        } catch {
          CopyFile(file, sourcePath, targetPath, overwrite);
        }
      }
    }

    static public Settings Merge(Settings mainSet, Settings secondSet) {
      return Compare(mainSet, secondSet, true);
    }

    /// <summary>
    /// Returns null when either path is empty. Otherwise it reads the legacy tree, optionally
    /// copies unconvertable files, then points SettingsPath at targetPath before Save. While the
    /// flag is set, write paths from GetSettingsTargetFileWritePath resolve into targetPath. The
    /// flag is cleared in finally, but SettingsPath stays at targetPath afterwards.
    /// </summary>
    static public Settings ConvertOldSettings(string settingsPath, string targetPath, bool copyUnconvertable) {
      if (String.IsNullOrEmpty(settingsPath) || String.IsNullOrEmpty(targetPath))
        return null;

      _ShouldReadSettingsFromBaseLocation = true;
      try {

        if (!Directory.Exists(targetPath))
          Directory.CreateDirectory(targetPath);

        SettingsPath = settingsPath;
        Settings result = LoadFromOldSettings(settingsPath, targetPath, copyUnconvertable);
        SettingsPath = targetPath;
        result.Save();
        return result;
      } finally {
        _ShouldReadSettingsFromBaseLocation = false;
      }
    }

    static public Settings LoadFromOldSettings() {
      string settingsPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
      return LoadFromOldSettings(settingsPath);
    }

    /// <summary>
    /// Passing an empty target path also makes any copy request a no-op, because CopyFile returns
    /// early on an empty target.
    /// </summary>
    static public Settings LoadFromOldSettings(string settingsPath) {
      return LoadFromOldSettings(settingsPath, String.Empty, false);
    }

    /// <summary>
    /// Parses each accepted file as INI and writes every section value at
    /// category/page/language/section/name. For example, &lt;root&gt;\Editor\Painting.CSharp with
    /// [Colors] Key=Red writes Editor / Painting / CSharp / Colors / Key = "Red". Skipped files are
    /// copied when copyUnconvertable is set. A file that fails partway is logged and optionally
    /// copied, and the values read before the failure stay in the result.
    /// </summary>
    static public Settings LoadFromOldSettings(string settingsPath, string targetPath, bool copyUnconvertable) {
      if (String.IsNullOrEmpty(settingsPath))
        throw new ArgumentException("settingsPath is null or empty.", "settingsPath");

      Settings settings = new Settings();
      DirectoryInfo dir = new DirectoryInfo(settingsPath);
      if (!dir.Exists)
        return settings;
      settingsPath = dir.FullName;

      string searchPattern = "*.*";
      FileInfo[] files = dir.GetFiles(searchPattern, SearchOption.AllDirectories);

      if (files == null || files.Length == 0)
        return settings;

      foreach (FileInfo file in files) {
        if (SkipSettingFile(file.Name)) {
          if (copyUnconvertable)
            CopyFile(file, settingsPath, targetPath);
          continue;
        }

        try {
          // Opened per file inside the try so the finally below closes the bracket even when
          // parsing throws.
          BeginUpdate();
          IniFile iniFile = new IniFile(file.FullName);
          string[] sectionsList = iniFile.GetSections();
          for (int i = 0; i < sectionsList.Length; i++) {
            string[] valuesList = iniFile.GetValues(sectionsList[i]);
            for (int j = 0; j < valuesList.Length; j++) {
              string category = GetCategory(settingsPath, iniFile.FileName);
              string page = GetPage(iniFile);
              string language = GetLanguage(iniFile);
              string section = sectionsList[i];
              string valueName = valuesList[j];
              string value = iniFile.GetValue(section, valueName);
              settings.Write(category, page, language, section, valueName, value);
            }
          }
        } catch {
          if (copyUnconvertable)
            CopyFile(file, settingsPath, targetPath);
          LogLoadSettingsWarning(file.FullName);
        } finally {
          EndUpdate();

        }
      }

      return settings;
    }

    /// <summary>
    /// A null reader or empty category returns an empty set; otherwise the single page read from
    /// the reader is placed under that category.
    /// </summary>
    static public Settings LoadFromXmlTextReader(XmlTextReader reader, string category, string page) {
      Settings result = new Settings();

      if (reader == null || string.IsNullOrEmpty(category))
        return result;

      Page widgetPage = new Page(page).Get(reader, page) as Page;
      result.Categories[category].Pages.Add(widgetPage);
      return result;
    }

    /// <summary>
    /// The category is derived from the file's position under SettingsPath, so the file must lie in
    /// that tree to get a category other than root.
    /// </summary>
    static public Settings LoadFromFile(string fileName) {
      string category = GetCategory(SettingsPath, fileName);
      string page = Path.GetFileNameWithoutExtension(fileName);
      return LoadFromFile(category, page, fileName);
    }

    static public Settings LoadFromFile(string category, string page, string fileName) {
      // The page argument is overwritten with the file name without its extension, so the page
      // always comes from fileName.
      page = Path.GetFileNameWithoutExtension(fileName);

      Settings result = new Settings();
      try {
        using (XmlReader reader = GetXmlReader(fileName)) {
          Page widgetPage = new Page(page).Get(reader, page) as Page;
          result.Categories[category].Pages.Add(widgetPage);
        }
      } catch {
        LogLoadSettingsWarning(fileName);
      }

      return result;
    }

    /// <summary>
    /// Tests the same path the readers use, so a non-empty OverrideReadPath changes the answer.
    /// </summary>
    static public bool SettingsFileExistForReading(string category, string page) {
      return File.Exists(GetSettingsTargetFileReadPath(category, page));
    }
  }
}
