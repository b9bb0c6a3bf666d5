/*
 * Finds the #define of a C/C++ macro and every use of it, for the search provider that the
 * designer part wires to the spMacro_* handlers. The definition is reached in one of two ways. If
 * the caret is on a macro use, the file's MacroInfo for that use records the defining file path
 * and name range. Otherwise the caret must be on a definition name, and the file's
 * compiler-directive tree is scanned for it. Uses are collected by matching each searched file's
 * MacroRanges entries against that definition's path and name range. Availability, reference
 * search, preview search and range selection all start from the same caret lookup.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace ObreRio.Searchers {
  public partial class MacroSearcherPlugIn : StandardPlugIn {
    #region InitializePlugIn/FinalizePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    /// <summary>
    /// Returns the node's own file when its name matches filePath, compared case-insensitively.
    /// Otherwise it asks the node's project to find the file on disk. The result is null for a null
    /// node, a null or empty path, or a node whose Project is not a ProjectElement.
    /// </summary>
    SourceFile GetFileNode(LanguageElement node, string filePath) {
      if (node == null ||
          filePath == null || 
          filePath.Length == 0) {
        return null;
      }
      SourceFile fileNode = GetFileNode(node);
      if (fileNode != null &&
          string.Compare(fileNode.Name, filePath, true) == 0) {
        return fileNode;
      }
      ProjectElement project = node.Project as ProjectElement;
      if (project == null) {
        return null;
      }
      return project.FindDiskFile(filePath);
    }
    /// <summary>
    /// Prefers the node's FileNode. When that is null, it falls back to the node itself if the node
    /// is a SourceFile, and otherwise returns null.
    /// </summary>
    SourceFile GetFileNode(LanguageElement node) {
      if (node == null) {
        return null;
      }
      SourceFile res = node.FileNode;
      if (res == null) {
        res = node as SourceFile;
      }
      return res;
    }

    #region GetActiveMacro
    /// <summary>
    /// A null result means the caret is not on a macro use. GetMacroDefinition then falls back to
    /// looking for a definition name at the caret.
    /// </summary>
    MacroInfo GetActiveMacro(LanguageElement element, SourcePoint point) {
      SourceFile fileNode = GetFileNode(element);
      MacroInfo res = SearcherHelper.GetMacroInfo(fileNode, point);
      return res;
    }
    #endregion    

    #region GetMacroDefinition
    /// <summary>
    /// Returns the first DefineDirective the enumerator yields whose name range contains point. A
    /// null file or an empty point returns null without scanning.
    /// </summary>
    DefineDirective GetDefineDirective(SourceFile fileNode, SourcePoint point) {
      if (fileNode == null || point.IsEmpty) {
        return null;
      }
      var enumerator = new SourceTreeEnumerator(fileNode.CompilerDirectiveRootNode);
      while (enumerator.MoveNext()) {
        LanguageElement current = enumerator.Current as LanguageElement;
        if (current is DefineDirective) {
          if (current.NameRange.Contains(point)) {
            return (current as DefineDirective);
          }
        }
      }
      return null;
    }
    /// <summary>
    /// The definition may live in another file of the project, so that file is resolved by the path
    /// the MacroInfo recorded. The start of the recorded name range is then used as the probe point
    /// inside it.
    /// </summary>
    DefineDirective GetMacroDefinition(LanguageElement element, MacroInfo macroInfo) {
      if (element == null || macroInfo == null) {
        return null;
      }
      string macroDefinitionFilePath = macroInfo.MacroDefinitionFilePath;
      SourceRange macroDefinitionNameRange = macroInfo.MacroDefinitionNameRange;
      SourceFile fileNode = GetFileNode(element, macroDefinitionFilePath);
      if (fileNode == null) {
        return null;
      }
      return GetDefineDirective(fileNode, macroDefinitionNameRange.Start);
    }
    /// <summary>
    /// The caret is on either a use, resolved through its MacroInfo, or the definition name itself,
    /// which the fallback handles by searching the element's own file.
    /// </summary>
    DefineDirective GetMacroDefinition(LanguageElement element, SourcePoint point) {
      MacroInfo macroInfo = GetActiveMacro(element, point);
      if (macroInfo == null) {
        SourceFile fileNode = GetFileNode(element);
        return GetDefineDirective(fileNode, point);
      }
      return GetMacroDefinition(element, macroInfo);
    }
    #endregion

    #region IsAvailable
    bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
      DefineDirective defineDirective = GetMacroDefinition(ea.CodeActive, ea.Caret);
      return defineDirective != null;
    }
    #endregion

    #region GetRanges
    /// <summary>
    /// A macro is identified by its defining file path, compared case-insensitively, plus the exact
    /// definition name range. Two macros with the same name defined in different places therefore
    /// do not match.
    /// </summary>
    bool IsSameMacroInfo(string path, SourceRange nameRange, MacroInfo dst) {
      return string.Compare(dst.MacroDefinitionFilePath, path, true) == 0 &&
             dst.MacroDefinitionNameRange == nameRange;
    }
    /// <summary>
    /// With the caret on a use, the path and range come from its MacroInfo. With the caret on the
    /// definition, they come from the directive node itself. Both describe the definition in the
    /// form that MacroInfo entries are compared against.
    /// </summary>
    void GetMacroRanges(FileSourceRangeCollection coll, DefineDirective macro, MacroInfo active, SourceFile fileNode) {
      if (active == null) {
        GetMacroRanges(coll, macro.FileNode.Name, macro.NameRange, fileNode);
      } else {
        GetMacroRanges(coll, active.MacroDefinitionFilePath, active.MacroDefinitionNameRange, fileNode);
      }
    }
    void GetMacroRanges(FileSourceRangeCollection coll, string path, SourceRange nameRange, SourceFile fileNode) {
      if (coll == null || path == null || fileNode == null) {
        return;
      }
      // Only entries that point at the same definition contribute, and what is added is each use's
      // own name range.
      MacroInfoCollection ranges = fileNode.MacroRanges;
      foreach (MacroInfo macroInfo in ranges.Values) {
        if (IsSameMacroInfo(path, nameRange, macroInfo)) {
          FileSourceRange fsr = new FileSourceRange(fileNode, macroInfo.MacroNameRange);
          coll.Add(fsr);
        }
      }
    }
    FileSourceRangeCollection GetRanges(LanguageElement element, SourcePoint caret) {
      return GetRanges(element, caret, false);
    }
    /// <summary>
    /// The result holds the definition name range first, then every matching use. In preview mode
    /// only the active element's file is searched for uses.
    /// </summary>
    FileSourceRangeCollection GetRanges(LanguageElement element, SourcePoint caret, bool isPreview) {
      FileSourceRangeCollection res = new FileSourceRangeCollection();
      if (element == null) {
        return res;
      }
      MacroInfo activeMacro = GetActiveMacro(element, caret);

      DefineDirective defineDirective = GetMacroDefinition(element, caret);
      FileSourceRange fsr = new FileSourceRange(defineDirective.FileNode, defineDirective.NameRange);
      res.Add(fsr);

      // Outside preview every project file is scanned. An element without a ProjectElement falls
      // through to the single-file branch below.
      ProjectElement project = element.Project as ProjectElement;
      NodeList all = project != null ? project.AllFiles : null;
      if (isPreview) {
        all = new NodeList();
        SourceFile fileNode = GetFileNode(element);
        if (fileNode == null) {
          return res;
        }
        all.Add(fileNode);
      }

      // With no file list, or an empty one, only the active element's file is searched.
      if (all == null || all.Count == 0) {
        GetMacroRanges(res, defineDirective, activeMacro, GetFileNode(element));
      } else {
        foreach (SourceFile fileNode in all) {
          GetMacroRanges(res, defineDirective, activeMacro, fileNode);
        }
      }
      return res;
    }
    #endregion

    #region GetRangeToSelect
    /// <summary>
    /// Prefers the macro-use name under the caret, then the definition name, and returns
    /// SourceRange.Empty when neither is found.
    /// </summary>
    SourceRange GetRangeToSelect(LanguageElement element, SourcePoint caret) {
      MacroInfo activeMacro = GetActiveMacro(element, caret);
      if (activeMacro != null) {
        return activeMacro.MacroNameRange;
      }
      LanguageElement macroDefinition = GetMacroDefinition(element, caret);
      if (macroDefinition != null) {
        return macroDefinition.NameRange;
      }
      return SourceRange.Empty;
    }
    #endregion

    #region spMacro
    private void spMacro_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
      ea.Available = IsAvailable(ea);
    }
    private void spMacro_SearchReferences(object sender, SearchEventArgs ea) {
      ea.AddRanges(GetRanges(ea.CodeActive, ea.Caret));
    }
    private void spMacro_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
      FileSourceRangeCollection ranges = GetRanges(ea.CodeActive, ea.Caret, true);
      ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, ranges));
    }
    private void spMacro_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
      ea.RangeToSelect = GetRangeToSelect(ea.CodeActive, ea.Caret);
    }
    private void spMacro_LanguageSupported(LanguageSupportedEventArgs ea) {
      ea.Handled = ea.LanguageID == "C/C++";
    }
    #endregion
  }
}
