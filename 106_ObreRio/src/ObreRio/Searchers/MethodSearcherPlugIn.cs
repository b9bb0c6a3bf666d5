/*
 * Provides reference search, navigation and renaming for methods through the spMethod_* handlers
 * that the designer part wires up. IsAvailable applies a chain of rejections before a search is
 * offered. GetRanges then collects the declaration name ranges, including any extra declarations
 * that GetDeclaration reports. It adds overridden declarations via a fresh OverridenMethodSearcher
 * and, unless cascade searching is on, direct reference ranges. The full search passes an element
 * collection that receives the declaration and is handed back to the event args. The preview
 * passes null instead and converts its ranges to document ranges.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
namespace ObreRio.Searchers {
  public partial class MethodSearcherPlugIn : StandardPlugIn {
    #region InitializePlugIn/FinalizePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    #region IsAvailable
    /// <summary>
    /// Returns false for null args, a caret inside a macro call, or a selection outside the active
    /// node. It also returns false when no method declaration is found or the method is an entry
    /// point, a COM constructor or destructor, extern outside C++, a private explicit interface
    /// member, or an operator.
    /// </summary>
    bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
      if (ea == null || ea.InMacroCall) {
        return false;
      }
      LanguageElement element = SearcherHelper.GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);
      if (!SearcherHelper.ActiveNodeContainsRange(element, ea.SelectionRange)) {
        return false;
      }
      // This nearest declaration to the caret is used for the property checks. The selection-aware
      // lookup below must also resolve to a method.
      IMethodElement methodDeclaration = MemberWithParametersSearcherHelper.GetNearestDeclaration(element, ea.Caret) as IMethodElement;
      // && binds tighter than ||, so this rejects a null declaration, or one without a project
      // when only project declarations are requested.
      if (methodDeclaration == null || ea.OnlyProjectDeclaration && methodDeclaration.Project == null) {
        return false;
      }
      if (methodDeclaration.IsMainProcedure()) {
        return false;
      }
      IMethodElement currentDeclaration = MemberWithParametersSearcherHelper.GetDeclaration(element, ea.Caret, ea.SelectionRange) as IMethodElement;
      if (currentDeclaration == null) {
        return false;
      }

      MethodTypeEnum methodType = methodDeclaration.MethodType;
      if (methodDeclaration == null || methodType == MethodTypeEnum.COMConstructor || methodType == MethodTypeEnum.ComDestructor) {
        return false;
      }
      // An ordinary method has no separate implementations, so a request for implementations
      // is declined.
      if (methodType == MethodTypeEnum.CommonMethod && ea.Target == SearchTarget.Implementations) {
        return false;
      }
      if (methodDeclaration.IsExtern && !CodeRush.Language.IsCPlusPlus) {
        return false;
      }
      if (SearcherHelper.IsExplicitInterfaceMember(methodDeclaration) && methodDeclaration.Visibility == MemberVisibility.Private) {
        return false;
      }
      if (methodDeclaration.IsClassOperator) {
        return false;
      }
      
      CascadeReplacementManager cascadeManager = ea.GetCascadeManager();
      // With cascade searching on and only project declarations requested, a method for which the
      // cascade manager reports references in the assembly is declined.
      if (MemberWithParametersSearcherHelper.UseCascadeSearcher && ea.OnlyProjectDeclaration && cascadeManager != null && cascadeManager.HasReferencesInAssembly(methodDeclaration)) {
        return false;
      }
      return true;
    }
    #endregion

    #region CreateSearcher
    /// <summary>
    /// A new searcher is created for each call, bound to the parser's source tree resolver.
    /// </summary>
    SearcherBase CreateSearcher() {
      return new OverridenMethodSearcher(ParserServices.SourceTreeResolver);
    }
    #endregion    
    #region GetRanges
    FileSourceRangeCollection GetRanges(CascadeReplacementManager manager, IElementCollection references, LanguageElement element, SourcePoint caret, SourceRange selection, SearchTarget searchTarget) {
      return GetRanges(manager, references, element, caret, selection, false, searchTarget);
    }
    FileSourceRangeCollection GetRanges(CascadeReplacementManager manager, IElementCollection references, LanguageElement element, SourcePoint caret, SourceRange selection, bool isPreview, SearchTarget searchTarget) {
      FileSourceRangeCollection res = new FileSourceRangeCollection();

      // The search scope depends on isPreview. A null scope or unresolved declaration yields an
      // empty collection.
      LanguageElement searchScope = SearcherHelper.GetSearchScope(element, isPreview);
      LanguageElement active = SearcherHelper.GetActiveElement(element, caret, selection);
      IEnumerable<IElement> declarations;
      // declarations receives further declarations reported alongside the main one. Each non-null
      // one has its name range added within the scope.
      IMethodElement declaration = MemberWithParametersSearcherHelper.GetDeclaration(active, caret, selection, out declarations) as IMethodElement;
      if (searchScope == null || declaration == null) {
        return res;
      }

      SearcherHelper.AddDeclarationNameRange(res, declaration, searchScope);
      if (declarations != null) {
        foreach (IElement item in declarations) {
          if (item != null)
            SearcherHelper.AddDeclarationNameRange(res, item, searchScope);
        }
      }
      // The declaration joins the references so the caller can pass it on through AddReferences.
      // In preview, references is null and this is skipped.
      if (references != null) {
        references.Add(declaration);
      }

      // Adds the overridden declarations for the requested target, using the cascade manager and
      // the collection when they are given.
      MemberWithParametersSearcherHelper.AddOverridenDeclarations(manager, res, references, declaration, searchScope, CreateSearcher(), searchTarget);

      // Direct reference ranges are collected here only when cascade searching is off.
      if (!MemberWithParametersSearcherHelper.UseCascadeSearcher) {
        SearcherHelper.AddReferenceRanges(res, references, declaration, searchScope, isPreview);
      }

      return res;      
    }
    #endregion

    #region GetRangeToSelect
    SourceRange GetRangeToSelect(LanguageElement element, SourcePoint caret, SourceRange selection) {
      LanguageElement active = SearcherHelper.GetActiveElement(element, caret, selection);
      SourceRange nameRange = SearcherHelper.GetRangeToSelectForActiveNode(active);
      return nameRange;
    }
    #endregion

    #region spMethod
    private void spMethod_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
      ea.Available = IsAvailable(ea);
    }
    /// <summary>
    /// A fresh collection for each search is filled by GetRanges, then handed to the event args
    /// together with the ranges.
    /// </summary>
    private void spMethod_SearchReferences(object sender, SearchEventArgs ea) {
      CascadeReplacementManager manager = ea.GetCascadeManager();
      IElementCollection references = new IElementCollection();
      ea.AddRanges(GetRanges(manager, references, ea.CodeActive, ea.Caret, ea.SelectionRange, ea.SearchTarget));
      ea.AddReferences(references);
    }
    /// <summary>
    /// Preview passes no reference collection and maps the file ranges onto the open text document.
    /// </summary>
    private void spMethod_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
      CascadeReplacementManager manager = ea.GetCascadeManager();
      FileSourceRangeCollection ranges = GetRanges(manager, null, ea.CodeActive, ea.Caret, ea.SelectionRange, true, ea.SearchTarget);
      ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, ranges));
    }
    private void spMethod_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
      ea.RangeToSelect = GetRangeToSelect(ea.CodeActive, ea.Caret, ea.SelectionRange);
    }    
    /// <summary>
    /// Handles seven language IDs, from CSharp and C/C++ through the markup and style languages.
    /// </summary>
    private void spMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
      string languageId = ea.LanguageID;
      ea.Handled = languageId == "CSharp" ||
                   languageId == "C/C++" ||
                   languageId == "Basic" ||
                   languageId == "HTML/XML" ||
                   languageId == "HTML" ||
                   languageId == "XAML" ||
                   languageId == "CSS";   
    }
    #endregion
  }
}
