/*
 * Classifies Visual Studio automation (EnvDTE) projects and project items by comparing their Kind
 * strings case-insensitively with fixed GUID constants, collects a solution's projects, works out
 * a project's language and reads item properties. GetProjects walks down from Solution.Projects
 * through ProjectItems and SubProject links, adding each project that IsValidProject accepts
 * (every kind not on the excluded list) and descending into the others. The property readers share
 * GetProperty, which first tries a lookup by name and then a scan by index. Most readers catch
 * exceptions raised by the automation model and return a default value, some of them logging
 * first.
 */
using System;
using System.Collections;
namespace DevExpress.CodeRush.StructuralParser {
  public static class EnvDTEUtils {
    #region STR_vsProjectItemKind
    const string STR_vsProjectItemKindMisc = "{66A2671F-8FB5-11D2-AA7E-00C04F688DDE}";
    const string STR_vsProjectItemKindPhysicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
    const string STR_vsProjectItemKindPhysicalFolder = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
    const string STR_vsProjectItemKindVirtualFolder = "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
    const string STR_vsProjectItemKindSubProject = "{EA6618E8-6E24-4528-94BE-6889FE16485C}";
    #endregion
    #region STR_vsProjectKind
    const string STR_vsProjectKindUnmodeled = "{67294A52-A4F0-11D2-AA88-00C04F688DDE}";
    const string STR_vsProjectKindMisc = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
    const string STR_vsProjectKindSolutionItems = "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}";
    #endregion
    const string STR_WebProjectKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";
    const string STR_WebAppProjectKind = "{349C5851-65DF-11DA-9384-00065B846F21}";
    const string STR_KindCPlusPlusProject = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
    internal const string STR_SharedCSharpProjectKind = "{D954291E-2A0B-460D-934E-DC6B0785DB48}";
    internal const string STR_SharedCPlusPlusProjectKind = "{DE4D5D1B-507B-4F9F-82C6-8E6FF7AEAC75}";
    internal const string STR_SharedJSProjectKind = "{7c2bbec1-c884-4e3d-9232-5f25f387bbde}";
    public const string STR_CSharp = "CSharp";
    public const string STR_Basic = "Basic";
    public const string STR_CPlusPlus = "C/C++";
    /// <summary>
    /// Case-insensitive comparison, so "{abc}" matches "{ABC}"; a null or empty string on either
    /// side never matches.
    /// </summary>
    static bool CheckKind(string kind, string expected) {
      if (string.IsNullOrEmpty(kind) || string.IsNullOrEmpty(expected))
        return false;
      return string.Compare(kind, expected, true) == 0;
    }
    #region Project helpers
    /// <summary>
    /// An item counts only when it has a SubProject whose kind is not on the excluded list.
    /// </summary>
    static bool IsValidSubProject(EnvDTE.ProjectItem project) {
      if (project == null)
        return false;
      if (project.SubProject == null)
        return false;
      return IsValidProject(project.SubProject);
    }
    /// <summary>
    /// EnvDTE collections are 1-based, hence indexes 1 to Count. A valid sub-project is added
    /// without descending into it; an item with no children is searched through its SubProject, and
    /// the Project overload returns at once when that is null; any other item is searched through
    /// its children.
    /// </summary>
    static void GetProjectsRecursive(ArrayList result, EnvDTE.ProjectItems projects) {
      if (projects == null || projects.Count == 0)
        return;
      int c = projects.Count;
      for (int i = 1; i <= c; i++) {
        EnvDTE.ProjectItem projectItem = projects.Item(i);
        if (projectItem != null) {
          if (IsValidSubProject(projectItem)) {
            result.Add(projectItem.SubProject);
            continue;
          }
          if (projectItem.ProjectItems == null || projectItem.ProjectItems.Count == 0) {
            GetProjectsRecursive(result, projectItem.SubProject);
            continue;
          }
          GetProjectsRecursive(result, projectItem.ProjectItems);
        }
      }
    }
    static void GetProjectsRecursive(ArrayList result, EnvDTE.Project project) {
      if (project == null)
        return;
      GetProjectsRecursive(result, project.ProjectItems);
    }
    /// <summary>
    /// A top-level project of a valid kind is added and not searched further; every other project
    /// is searched through its ProjectItems for nested projects.
    /// </summary>
    static void GetProjectsRecursive(ArrayList result, EnvDTE.Projects projects) {
      if (projects == null || projects.Count == 0)
        return;
      int c = projects.Count;
      for (int i = 1; i <= c; i++) {
        EnvDTE.Project project = projects.Item(i);
        if (project != null) {
          if (IsValidProject(project))
            result.Add(project);
          else
            GetProjectsRecursive(result, project.ProjectItems);
        }
      }
    }
    /// <summary>
    /// A null solution gives null rather than an empty list, and GetProjects passes that on to its
    /// callers.
    /// </summary>
    static ArrayList GetProjectsRecursive(EnvDTE.Solution solution) {
      if (solution == null)
        return null;
      EnvDTE.Projects projects = solution.Projects;
      ArrayList result = new ArrayList();
      GetProjectsRecursive(result, projects);
      return result;
    }

    /// <summary>
    /// Maps project.Kind against three fixed kinds; an unmatched kind, or any exception while
    /// reading Kind, gives an empty string, which makes GetLanguageId fall back to the code model.
    /// </summary>
    static string GetLanguageIdFromProjectKind(EnvDTE.Project project) {
      if (project == null)
        return string.Empty;

      string languageId = string.Empty;

      try {
        string projectKind = project.Kind;
        if (CheckKind(projectKind, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"))
          languageId = STR_CSharp;
        else if (CheckKind(projectKind, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"))
          languageId = STR_Basic;
        else if (CheckKind(projectKind, STR_KindCPlusPlusProject))
          languageId = STR_CPlusPlus;
      } catch {
        languageId = string.Empty;
      }

      return languageId;
    }
    #region Language Guids
    /// <summary>
    /// Unlike CheckKind, this uses exact, case-sensitive equality on CodeModel.Language, and two
    /// different values both map to STR_CPlusPlus; a null CodeModel gives an empty string.
    /// </summary>
    static string GetLanguageIdFromCodeModelLanguage(EnvDTE.Project project) {
      if (project == null || project.CodeModel == null)
        return string.Empty;

      string languageId = string.Empty;

      try {
        string language = project.CodeModel.Language;
        if (language == "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}")
          languageId = STR_CSharp;
        else if (language == "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}")
          languageId = STR_Basic;
        else if (language == "{B5E9BD36-6D3E-4B5D-925E-8A43B79820B4}" || language == "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}")
          languageId = STR_CPlusPlus;
      } catch {
        languageId = string.Empty;
      }

      return languageId;
    }
    #endregion
    /// <summary>
    /// True when the kind matches any of the ten listed kinds; a null or empty kind matches none of
    /// them.
    /// </summary>
    static bool IsInValidProjectKind(string projectKind) {
      return CheckKind(projectKind, "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}") ||
             CheckKind(projectKind, STR_vsProjectKindUnmodeled) ||
             CheckKind(projectKind, "{96410B9F-3542-4A14-877F-BC7227B51D3B}") ||
             CheckKind(projectKind, STR_vsProjectItemKindMisc) ||
             CheckKind(projectKind, STR_vsProjectItemKindPhysicalFile) ||
             CheckKind(projectKind, STR_vsProjectItemKindPhysicalFolder) ||
             CheckKind(projectKind, STR_vsProjectKindSolutionItems) ||
             CheckKind(projectKind, STR_vsProjectItemKindVirtualFolder) ||
             CheckKind(projectKind, "{66A2671E-8FB5-11D2-AA7E-00C04F688DDE}") ||
             CheckKind(projectKind, "{66A26721-8FB5-11D2-AA7E-00C04F688DDE}");
    }
    /// <summary>
    /// Every kind not on the excluded list counts as valid, including an unknown, null or empty
    /// kind.
    /// </summary>
    public static bool IsValidProject(string projectKind) {
      if (IsInValidProjectKind(projectKind))
        return false;
      return true;
    }
    /// <summary>
    /// Extension form; a null project is never valid, otherwise the decision rests on its Kind
    /// alone.
    /// </summary>
    public static bool IsValidProject(this EnvDTE.Project project) {
      if (project == null)
        return false;
      return IsValidProject(project.Kind);
    }
    public static bool IsUnmodeledProject(EnvDTE.Project project) {
      if (project == null)
        return false;
      return IsUnmodeledProject(project.Kind);
    }
    public static bool IsUnmodeledProject(string kind) {
      if (kind == null || kind.Length == 0)
        return false;
      return CheckKind(kind, STR_vsProjectKindUnmodeled);
    }
    public static bool IsMiscProject(EnvDTE.Project project) {
      if (project == null)
        return false;
      return IsMiscProject(project.Kind);
    }
    public static bool IsMiscProject(string kind) {
      if (kind == null || kind.Length == 0)
        return false;
      return CheckKind(kind, STR_vsProjectKindMisc);
    }
    public static bool IsSolutionItemProject(EnvDTE.Project project) {
      if (project == null)
        return false;
      return IsSolutionItemProject(project.Kind);
    }
    public static bool IsSolutionItemProject(string kind) {
      if (kind == null || kind.Length == 0)
        return false;
      return CheckKind(kind, STR_vsProjectKindSolutionItems);
    }
    #endregion
    #region ProjectItem / Misc helpers
    /// <summary>
    /// These attributes let the catch below receive AccessViolationException, which the .NET
    /// runtime otherwise does not hand to managed catch blocks; kind is assigned inside the
    /// expression so the log carries whatever was read before the fault.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
    public static bool IsPhysicalFile(this EnvDTE.ProjectItem item) {
      bool result = false;
      string kind = string.Empty;

      try
      {
         return item != null && CheckKind(kind = item.Kind, STR_vsProjectItemKindPhysicalFile);
      }
      catch (AccessViolationException ave)
      {
        // The kind read so far is logged; the method then returns false.
        DevExpress.CodeRush.Common.Logify.LogifyService.Send(ave, Tuple.Create("projItemKind", kind));
      }

      return result;
    }

    public static bool IsPhysicalFolder(EnvDTE.ProjectItem item) {
      return item != null && CheckKind(item.Kind, STR_vsProjectItemKindPhysicalFolder);
    }
    public static bool IsVirtualFolder(EnvDTE.ProjectItem item) {
      return item != null && CheckKind(item.Kind, STR_vsProjectItemKindVirtualFolder);
    }
    public static bool IsMiscItem(EnvDTE.ProjectItem item) {
      return item != null && CheckKind(item.Kind, STR_vsProjectItemKindMisc);
    }
    /// <summary>
    /// An item is a sub-project when its kind is either the unmodeled project kind or the
    /// sub-project item kind.
    /// </summary>
    public static bool IsSubProject(EnvDTE.ProjectItem item) {
      return item != null && (CheckKind(item.Kind, STR_vsProjectKindUnmodeled) ||
                              CheckKind(item.Kind, STR_vsProjectItemKindSubProject));
    }
    #endregion
    #region GetProjects
    public static ArrayList GetProjects(EnvDTE.Solution solution) {
      return GetProjectsRecursive(solution);
    }
    #endregion
    # region WebProject Checking
    public static bool IsWebProject(EnvDTE.Project project) {
        if (project == null) return false;
        return CheckKind(project.Kind, STR_WebProjectKind);
    }
    public static bool IsWebAppProject(EnvDTE.Project project) {
        if (project == null) return false;
        return CheckKind(project.Kind, STR_WebAppProjectKind);
    }
    #endregion
    /// <summary>
    /// The BuildAction value may come back as a string, parsed by enum member name, or as a value
    /// cast directly to SourceFileBuildAction; a missing property or any failure gives None.
    /// </summary>
    public static SourceFileBuildAction GetBuildAction(EnvDTE.ProjectItem projectItem) {
      if (projectItem == null)
        return SourceFileBuildAction.None;
      try {
        EnvDTE.Property property = EnvDTEUtils.GetProperty(projectItem.Properties, "BuildAction");
        SourceFileBuildAction result = SourceFileBuildAction.None;
        if (property == null) return result;
        if (property.Value is string)
          result = (SourceFileBuildAction)Enum.Parse(typeof(SourceFileBuildAction), property.Value.ToString());
        else
          result = (SourceFileBuildAction)property.Value;
        return result;
      }
      catch {
        return SourceFileBuildAction.None;
      }

    }
    /// <summary>
    /// Only a dependent file has a result: the FullPath of the parent ProjectItem that owns its
    /// collection; a non-bool IsDependentFile value counts as false, and a parent that is not a
    /// ProjectItem gives an empty string.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
    public static string GetDependentUpon(EnvDTE.ProjectItem projectItem) {
      if (projectItem == null)
        return string.Empty;
      try {
        EnvDTE.Property property = EnvDTEUtils.GetProperty(projectItem.Properties, "IsDependentFile");
        if (property == null)
          return null;
        bool isDependentFile = property.Value is bool ? (bool)property.Value : false;
        if (!isDependentFile)
          return string.Empty;

        return (projectItem.Collection.Parent as EnvDTE.ProjectItem) != null ? GetFullPathProperty((projectItem.Collection.Parent as EnvDTE.ProjectItem).Properties) : string.Empty;
      } 
      catch (AccessViolationException ave)
      {
        if (projectItem != null)
        {
          // Kind is read in its own try because the item may fault again; the access violation is
          // logged with whatever kind could be read.
          string kind = string.Empty;
          try { kind = projectItem.Kind; } catch { }
          DevExpress.CodeRush.Common.Logify.LogifyService.Send(ave, "ProjectKind",kind);
        }
        return string.Empty;
      }
      catch
      {
          return string.Empty;
      }
    }
    /// <summary>
    /// The value is cast straight to bool; a non-bool value throws InvalidCastException, which is
    /// logged and turned into false, as is any other failure.
    /// </summary>
    public static bool GetIsLinkProperty(EnvDTE.ProjectItem projectItem)
    {
        if (projectItem == null)
            return false;
        try
        {
            EnvDTE.Property property = EnvDTEUtils.GetProperty(projectItem.Properties, "IsLink");
            if (property == null)
                return false;

            return (bool)property.Value;
        }
        catch (Exception ex)
        {
            DevExpress.CodeRush.Diagnostics.Parser.Log.SendException(ex);
            return false;
        }
    }

    public static bool GetIsCustomToolOutputProperty(EnvDTE.ProjectItem projectItem)
    {
        if (projectItem == null)
            return false;
        try
        {
            EnvDTE.Property property = EnvDTEUtils.GetProperty(projectItem.Properties, "IsCustomToolOutput");
            if (property == null)
                return false;

            return (bool)property.Value;
        }
        catch (Exception ex)
        {
            DevExpress.CodeRush.Diagnostics.Parser.Log.SendException(ex);
            return false;
        }
    }

    /// <summary>
    /// A null property value comes back as null, a missing property as an empty string, and a
    /// non-string value is logged and also gives an empty string.
    /// </summary>
    public static string GetCustomToolOutputProperty(EnvDTE.ProjectItem projectItem)
    {
        if (projectItem == null)
            return string.Empty;
        try
        {
            EnvDTE.Property property = EnvDTEUtils.GetProperty(projectItem.Properties, "CustomToolOutput");
            if (property == null)
                return string.Empty;

            return (string)property.Value;
        }
        catch (Exception ex)
        {
            DevExpress.CodeRush.Diagnostics.Parser.Log.SendException(ex);
            return string.Empty;
        }
    }

    #region Properties Helpers
    /// <summary>
    /// Logs each property in turn, using the 1-based index of EnvDTE collections.
    /// </summary>
    public static void LogProperties(EnvDTE.Properties properties) {
      if (properties == null)
        return;
      int count = properties.Count;
      for (int i = 1; i <= count; i++)
        LogProperty(properties.Item(i));
    }
    public static void LogProperty(EnvDTE.Property property) {
      if (property == null)
        return;
      string name = property.Name;
      string propertyValueString = string.Empty;
      // Reading Value can throw for some automation properties; the property is then logged with
      // an empty value instead of stopping the loop.
      try {
        if (property.Value != null)
          propertyValueString = property.Value.ToString();
      } catch {
      }
      DevExpress.CodeRush.Diagnostics.Parser.Log.SendMsg("Property {0} = {1}", name, propertyValueString);
    }
    #endregion
    #region Get Language Info
    public static string GetLanguageId(EnvDTE.Project project) {
      if (project == null)
        return string.Empty;
      string result = GetLanguageIdFromProjectKind(project);
      if (!string.IsNullOrEmpty(result))
        return result;
      // In case the Project Factory isn't associated with one of the known languages,
      // attempt a second method using the CodeModel.Language property.
      return GetLanguageIdFromCodeModelLanguage(project);
    }
    #endregion
    #region Properties Helpers
    /// <summary>
    /// Lookup by name throws when the name is absent; the exception is turned into null so
    /// GetProperty can fall back to scanning.
    /// </summary>
    private static EnvDTE.Property GetPropertyByName(EnvDTE.Properties properties, string propertyName) {
      try
      {
          return properties.Item(propertyName);
      }
      catch (Exception)
      {
          return null;
      }
    }
    public static EnvDTE.Property GetProperty(EnvDTE.Properties properties, string propertyName) {
      if (properties == null)
        return null;
      EnvDTE.Property property = GetPropertyByName(properties, propertyName);
      // The index scan is skipped when the name lookup succeeds or when the collection is a
      // PropertiesWrapper, for which a failed name lookup is final.
      if ((property != null) || (properties is StructuralParser.PropertiesWrapper))
        return property;
      int count = properties.Count;
      for (int i = 1; i <= count; i++) {
        property = properties.Item(i);
        if (property != null) {
          string compare = property.Name;
          if (string.IsNullOrEmpty(compare))
            continue;
          // The scan compares names case-sensitively (ignoreCase false), skips properties with no
          // name and returns the first exact match, or null when none is found.
          if (string.Compare(compare, propertyName, false) == 0)
            return property;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the FullPath value as a string, null when the value is not a string, and an empty
    /// string when the property is missing or reading it throws, logging the exception in that last
    /// case.
    /// </summary>
    public static string GetFullPathProperty(EnvDTE.Properties properties) {
      try {
        EnvDTE.Property prop = GetProperty(properties, "FullPath");
        if (prop == null)
          return string.Empty;
        return prop.Value as string;
      } catch (Exception ex) {
        DevExpress.CodeRush.Diagnostics.Parser.Log.SendException(ex);
        return string.Empty;
      }
    }
    #endregion
  }
}
