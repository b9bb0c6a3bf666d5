/*
 * Resolves the member declaration that a caret position refers to, then gathers source ranges for
 * that member and for related declarations found by a cascade search. GetDeclaration starts from
 * GetNearestDeclaration, which resolves through the source tree resolver or, in XAML files,
 * through the XAML element at the caret. It then maps a partial method to its implementing part,
 * and an override to its base member when that base lives in source. AddOverridenDeclarations
 * either hands off to AddCascade or runs the supplied searcher directly. AddCascade keeps the last
 * declaration, scope and result in static fields shared by every caller, so repeated calls with
 * the same pair reuse the members found earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;

namespace ObreRio 
{
  public static class MemberWithParametersSearcherHelper 
  {

    /// <summary>
    /// Created on first access through CascadeSearcher and reused by all later callers.
    /// </summary>
    static CascadeMemberSearcher _CascadeSearcher;
    /// <summary>
    /// The declaration, scope and found members of the last AddCascade search; they are replaced
    /// only when the declaration or scope changes by reference, or when the stored result is null.
    /// </summary>
    static IElement _LastDeclaration;
    static LanguageElement _LastScope;
    static IMemberElement[] _LastFounded;

    /// <summary>
    /// Get element where reference member must be searched 
    /// </summary>
    public static IElement GetNearestDeclaration(LanguageElement element, SourcePoint caret)
    {
      if (element == null) return null;
      switch (element.ElementType)
      {
        // Type-level elements are already the declaration to search for, so they are returned
        // without resolving.
        case LanguageElementType.Class:
        case LanguageElementType.Delegate:
        case LanguageElementType.Interface:
        case LanguageElementType.Struct:
          return element;
        // These elements are resolved to a declaration, which is returned only if it is a method,
        // property, event or variable; anything else breaks out to the attribute check below.
        case LanguageElementType.Attribute:
        case LanguageElementType.Event:
        case LanguageElementType.Expression:
        case LanguageElementType.Method:
        case LanguageElementType.Property:
        case LanguageElementType.XamlAttachedProperty:
          {
            IElement decl = null;            
            // Outside XAML the first resolved declaration is used; in XAML the element under the
            // caret is located first and its declaration taken.
            bool isXamlFile = SourceModelUtils.IsXamlFile(element.FileNode);
            if (!isXamlFile)
                decl = MemberWithParametersSearcherHelper.FindFirstDeclaration(element);            
            else 
            {
                IElement declIn = XamlResolvingHelper.FindXamlElement(element, caret);
                decl = declIn != null ? declIn.GetDeclaration(false) : null;
            }
            if ((decl is IMethodElement) || (decl is IPropertyElement) || (decl is IEventElement) || (decl is IBaseVariable))
                return decl;            
          }
          break;
      }
      // Reached after a break or for any other element type; an HtmlAttribute in a XAML file
      // returns its declaration without the member-kind filter applied above.
      HtmlAttribute htmlAttr = element as HtmlAttribute;
      if (htmlAttr != null && SourceModelUtils.IsXamlFile(element.FileNode))
      {
          IElement declIn = XamlResolvingHelper.FindXamlElement(element, caret);
          if (declIn != null)
              return declIn.GetDeclaration(false);
      }
      
      return null;
    }

    /// <summary>
    /// Returns the first of all resolved declarations after explicit declarations are filtered;
    /// returns null when nothing resolves. For non-expression elements the filter receives null as
    /// its expression.
    /// </summary>
    private static IElement FindFirstDeclaration(LanguageElement element)
    {
      if (element == null) return null;
      IElementCollection decls = ParserServices.SourceTreeResolver.FindAllElementDeclarations(element);
      if (decls == null) return null;
      decls = ParserServices.SourceTreeResolver.FilterExplicitDeclarationsIfNeeded(decls, element as IExpression);
      if (decls == null || decls.Count == 0) return null;
      return decls[0];
    }

    public static bool UseCascadeSearcher
    {
      get { return CodeRush.Searchers.UseCascadeSearcher; }
    }

    /// <summary>
    /// If has partial methods return main method (with implementation) else method
    /// </summary>
    private static IElement GetMainPartialDeclaration(IElement method, out IEnumerable<IElement> patialDeclarations)
    {
      patialDeclarations = null;
      // The lookup runs on the snapshot copy of the method; if no copy or no parent type is found,
      // the input is returned and the partial list stays null.
      IMethodElement methodLite = LiteModelUtils.FindElementInSnapshotStructure(method) as IMethodElement;
      if (methodLite == null ) return method;
      ITypeElement type = methodLite.ParentType;
      if (type == null) return method;
      IElement mainDecl = null;
      List<IElement> collDecl = new List<IElement>();
      foreach (IMemberElement member in type.Members)
      {
        IMethodElement meth = member as IMethodElement;
        // Every partial method of the type with the same name and signature is collected; a part
        // with a delimited block becomes the main declaration, the last such part winning. If no
        // part has a body, the input method is returned.
        if (meth != null && meth.IsPartial && LiteModelUtils.NamesMatch(methodLite, meth) && SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, methodLite, meth))
        {
          if (meth.HasDelimitedBlock) 
            mainDecl = meth;
          collDecl.Add(meth);
        }
      }
      patialDeclarations = collDecl;
      return mainDecl ?? method;      
    }

    public static IElement GetDeclaration(LanguageElement element, SourcePoint caret, SourceRange selection)
    {
        IEnumerable<IElement> collDecl;
        return GetDeclaration(element, caret, selection, out collDecl);
    }
    
    /// <summary>
    /// For example, an override whose base is declared in source yields the base member, while one
    /// whose base is in a referenced assembly yields the override itself. partialDeclarations is
    /// set only on the partial path.
    /// </summary>
    public static IElement GetDeclaration(LanguageElement element, SourcePoint caret, SourceRange selection, out IEnumerable<IElement> partialDeclarations)
    {
      partialDeclarations = null;
      IMemberElement member = GetNearestDeclaration(element, caret) as IMemberElement;
      if (member == null) return null;
      // Partial is tested before virtual and override, so a partial member never reaches the
      // base-member lookup.
      if (!member.IsOverride && !member.IsVirtual && !member.IsPartial) return member;
      if (member.IsPartial) return MemberWithParametersSearcherHelper.GetMainPartialDeclaration(member, out partialDeclarations);
      // If allow to navigate to virtual member - return it
      bool allowNavigateToVirtualMember = ParserServices.LanguageService.CheckBaseMemberVirtualModifier();
      if (allowNavigateToVirtualMember && member.IsVirtual)
        return member;
      IMemberElement baseMember = ParserServices.SourceTreeResolver.GetBaseMember(member);
      if (baseMember == null || baseMember.InReferencedAssembly)
        return member;
      return baseMember;
    }

    public static void AddCascade(CascadeReplacementManager manager, FileSourceRangeCollection coll, IElementCollection references, IElement declaration, LanguageElement scope, SearchTarget searchTarget)
    { // manager == null when called externally for XamlGlobalMemebers
      if (_LastDeclaration != declaration || _LastFounded == null || _LastScope != scope)
      {
        _LastFounded = GetAllDeclarations(manager, declaration, scope, searchTarget);
        _LastScope = scope;
        _LastDeclaration = declaration;
      }
      if (_LastFounded == null || _LastFounded.Length == 0) return;
      bool stop = false;
      foreach (IMemberElement intd in _LastFounded)
      {
        if (intd != null)
        {
          // Private explicit interface implementations are skipped entirely.
          if (!(intd.IsExplicitInterfaceMember && intd.Visibility == MemberVisibility.Private))
          {
            // The starting declaration gets no extra name range and is not added to references,
            // but reference ranges are still collected for it.
            if (intd != declaration)
            {
              SearcherHelper.AddDeclarationNameRange(coll, intd, scope);
              if (references != null) references.Add(intd);
            }
            SearcherHelper.AddReferenceRanges(coll, references, intd, scope, false, out stop);
            // A stop signal from AddReferenceRanges ends the whole search, leaving later members
            // unprocessed.
            if (stop) return;
          }
        }
      }
    }

    /// <summary>
    /// A supplied manager is preferred; without one the shared CascadeSearcher is used.
    /// </summary>
    private static IMemberElement[] GetAllDeclarations(CascadeReplacementManager manager, IElement declaration, LanguageElement scope, SearchTarget searchTarget)
    {
      if (manager != null)
        return manager.GetAllDeclarations(scope, declaration as IMemberElement, searchTarget);
      return CascadeSearcher.FindMembers(declaration as IMemberElement, scope);
    }

    public static void AddOverridenDeclarations(CascadeReplacementManager manager, FileSourceRangeCollection coll, IElementCollection references, IElement declaration, LanguageElement scope, SearcherBase searcher, SearchTarget searchTarget)
    { // manager == null when called externally for XamlGlobalMemebers
      // Missing inputs end the call silently; references alone may be null.
      if (coll == null || declaration == null || scope == null || searcher == null) return;
      if (UseCascadeSearcher) // New way
      {
        AddCascade(manager, coll, references, declaration, scope, searchTarget);
        return;
      }
      // Old way
      searcher.Viewer = SearcherHelper.GetVisualizer(false);
      IElementCollection intderfMembersColl = searcher.Search(scope, declaration);
      if (intderfMembersColl == null || intderfMembersColl.Count == 0) return;
      foreach (IElement element in intderfMembersColl)
      {
        if (element != null)
        {
          if (references != null) references.Add(element);
          SearcherHelper.AddDeclarationNameRange(coll, element, scope);
        }
      }
    }

    public static CascadeMemberSearcher CascadeSearcher
    {
      get
      {
        if (_CascadeSearcher == null) _CascadeSearcher = new CascadeMemberSearcher();
        return _CascadeSearcher;
      }
    }


  }

  

}
