/*
 * Collects navigation targets for a member from the CodeRush parse tree and type hierarchy. These
 * are overrides in descendant types, the first abstract or virtual same-named member in base
 * types, overloads of a method, and return or throw statements under an element. Members are
 * matched by name and modifier flags only, so parameter lists are never compared. Base types are
 * gathered by a recursive walk into one shared ArrayList, deduplicated by type name. Several
 * public methods return null, not an empty list, when there is no parent type or nothing to
 * search.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Navigation {
  // 
	// MemberHelper class
	// 
	sealed class MemberHelper {
    /// <summary>
    /// The name test uses string ==, so it is case-sensitive and exact.
    /// </summary>
    private static bool IsOverride(IMemberElement mainElement, string name) {
      if (mainElement.IsOverride && mainElement.Name == name)
        return true;
      return false;
    }

    /// <summary>
    /// Depth-first pre-order walk, so a matching parent lands in the collection before its matching
    /// children.
    /// </summary>
    private static void FindOverride(IElement mainElement, string name, ArrayList collection) {
      if (mainElement == null || String.IsNullOrEmpty(name))
        return;
      if (mainElement is IMemberElement && IsOverride(((IMemberElement)mainElement), name))
        collection.Add(((IMemberElement)mainElement));
      if (mainElement.Children.Count == 0)
        return;
      foreach (IElement element in mainElement.Children)
        FindOverride(element, name, collection);
    }

    private static void FindAncessor(IElement mainElement, string name, ArrayList collection) {
      if (mainElement == null || String.IsNullOrEmpty(name))
        return;
      if (mainElement is IMemberElement && IsVirtualAncestor(((IMemberElement)mainElement), name))
        collection.Add(((IMemberElement)mainElement));
      if (mainElement.Children.Count == 0)
        return;
      foreach (IElement element in mainElement.Children)
        FindAncessor(element, name, collection);
    }

    /// <summary>
    /// Only the direct Members of each descendant type are scanned, not nested elements. It returns
    /// null when there are no descendants, but an empty list when descendants exist and none match.
    /// </summary>
    public static ArrayList GetPresentedOverrides(IMemberElement start) {
      if (start == null)
        return null;
      ITypeElement parentType = start.ParentType;
      if (parentType == null)
        return null;
      ITypeElement[] descendants = parentType.GetDescendants();
      if (descendants.Length == 0)
        return null;
      string name = start.Name;
      ArrayList allOverrides = new ArrayList();
      foreach (ITypeElement type in descendants) {
        if (type.Members != null)
          foreach (IMemberElement member in type.Members)
            if (IsOverride(member, name))
              allOverrides.Add(member);
      }
      return allOverrides;
    }

    /// <summary>
    /// Throw nodes count alongside return statements, and results follow tree order because each
    /// node is added before its children are visited.
    /// </summary>
    private static void FindReturns(IElement mainElement, ArrayList collection) {
      if (mainElement == null)
        return;
      if (mainElement is IReturnStatement || mainElement is Throw)
        collection.Add(mainElement);
      if (mainElement.Children.Count == 0)
        return;
      foreach (IElement element in mainElement.Children)
        FindReturns(element, collection);
    }

    /// <summary>
    /// A null start yields an empty list, never null.
    /// </summary>
    public static ArrayList GetPresentedReturns(IElement start) {
      ArrayList res = new ArrayList();
      FindReturns(start, res);
      return res;
    }

    private static bool IsVirtualAncestor(IMemberElement element, string name) {
      return (element.IsAbstract || element.IsVirtual) && (element.Name == name);
    }

    /// <summary>
    /// Types are compared by Name only, so two different types with the same simple name count as
    /// one.
    /// </summary>
    private static bool IsAlreadyPresented(ArrayList allBaseTypes, ITypeElement type) {
      foreach (ITypeElement baseType in allBaseTypes)
        if (baseType.Name == type.Name)
          return true;
      return false;
    }

    /// <summary>
    /// Returns true only when the name of every one of these base types is already in the collected
    /// list.
    /// </summary>
    private static bool IsAlreadyPresented(ArrayList allBaseTypes, ITypeElement[] baseTypes) {
      if (baseTypes == null || baseTypes.Length == 0)
        return false;
      foreach(ITypeElement type in baseTypes)
        if (!IsAlreadyPresented(allBaseTypes, type))
          return false;
      return true;
    }

    /// <summary>
    /// Recursion stops once every base type's name is already listed, which ends the walk on types
    /// seen before. Example: B derives from C, and the list starts as [B]. B is already listed, C
    /// is not, so the walk descends into C and adds it. C has no bases, so the list ends as [B, C].
    /// </summary>
    public static void SearchBaseTypes(ITypeElement element, ArrayList allBaseTypes) {
      if (element == null || allBaseTypes == null)
        return;
      if (!IsAlreadyPresented(allBaseTypes, element))
        allBaseTypes.Add(element);
      ITypeElement[] baseTypes = element.GetBaseTypes();
      if (baseTypes == null || baseTypes.Length == 0 || IsAlreadyPresented(allBaseTypes, baseTypes))
        return;
      foreach (ITypeElement type in baseTypes)
        SearchBaseTypes(type, allBaseTypes);
    }

    public static IMemberElement GetPresentedVirtualAncestor(IMemberElement start) {
      if (start == null)
        return null;
      string name = start.Name;
      ITypeElement parentType = start.ParentType;
      if (parentType == null)
        return null;
      ITypeElement[] baseTypes = parentType.GetBaseTypes();
      if (baseTypes.Length == 0)
        return null;
      // The list is seeded with the direct bases, so their members are checked first at the
      // selection below.
      ArrayList allBaseTypes = new ArrayList(baseTypes);
      foreach (ITypeElement type in baseTypes)
        SearchBaseTypes(type, allBaseTypes);
      ArrayList allAcestors = new ArrayList();
      foreach (ITypeElement type in allBaseTypes)
        if (type.Members != null)
          foreach (IMemberElement element in type.Members)
            if (IsVirtualAncestor(element, name))
              allAcestors.Add(element);
      // The first match in list order wins, meaning a direct base type's declaration is preferred
      // over deeper ancestors.
      if (allAcestors.Count > 0)
        return (allAcestors[0] as IMemberElement);
      return null;
    }

    public static ArrayList GetPresentedOverloads(IMethodElement start, bool searchInAncestors) {
      if (start == null)
        return null;
      ITypeElement pType = start.ParentType;
      if (pType == null)
        return null;
      ArrayList list = new ArrayList();
      // searchInAncestors decides whether members inherited from base types are included in the
      // lookup.
      IMemberElementCollection overloads = pType.FindMembers(start.Name, ElementFilters.Member, searchInAncestors);
      if (overloads == null)
        return null;
      // An empty lookup returns null rather than an empty list.
      if (overloads.Count <= 0)
        return null;
      // Abstract and virtual members of other types are left out, so a base declaration that an
      // override shadows does not show up as an overload.
      foreach (IMemberElement element in overloads)
        if ((!element.IsAbstract && !element.IsVirtual) || element.ParentType == pType)
          list.Add(element);
      return list;
    }
  }
}
