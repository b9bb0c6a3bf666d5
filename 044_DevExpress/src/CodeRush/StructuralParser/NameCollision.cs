using System;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser {
  /// <summary>Allows clients to resolve name conflicts reliably and efficiently.</summary>
  public sealed class NameCollision {
    /// <summary>
    /// Upper bound on numeric suffixes tried, so a scope that keeps colliding ends the search
    /// instead of looping without limit.
    /// </summary>
    private const int _MaxElementsCount = 1000;

    private NameCollision() { }

    private static bool CompareElements(IElement elementInScope, LanguageElementType type, string name, bool caseSensitive) {
      if (elementInScope == null || type == LanguageElementType.None || name == String.Empty)
        return false;
      if (elementInScope.ElementType == type) {
        if (LiteModelUtils.NamesMatch(elementInScope, name, caseSensitive))
          return true;
        // Special case for namespace reference alias.
        if (type == LanguageElementType.NamespaceReference && LiteModelUtils.NamesMatch(((NamespaceReference)elementInScope).AliasName, name, caseSensitive))
          return true;
      }
      return false;
    }

    private static bool ElementIsExistInParameters(IElement scope, LanguageElementType type, string name, bool caseSensitive) {
      if (scope == null || type == LanguageElementType.None || name == string.Empty)
        return false;
      if (!(scope is IMethodElement))
        return false;
      IMethodElement method = (IMethodElement)scope;
      if (method.Parameters.Count <= 0)
        return false;
      IParameterElementCollection parameters = method.Parameters;
      for (int i = 0; i < parameters.Count; i++) {
        IParameterElement parameter = parameters[i];
        if (CompareElements(parameter, type, name, caseSensitive))
          return true;
      }
      return false;
    }

    private static bool ElementExistsInScopeNodes(System.Collections.Generic.IEnumerable<IElement> nodes, bool isMemberScope, LanguageElementType type, string name, bool caseSensitive) {
      if (nodes == null || name == null || name == string.Empty)
        return false;
      foreach (IElement node in nodes) {
        if (node == null)
          continue;
        if (CompareElements(node, type, name, caseSensitive))
          return true;
        // The recursion follows each child as a new scope, so on a deep tree the cost grows with
        // every nested node.
        if (isMemberScope && ElementIsExistInScope(node, type, name, caseSensitive))
          return true;
      }
      return false;
    }

    private static bool ElementIsExistInScope(IElement scope, LanguageElementType type, string name, bool caseSensitive) {
      if (scope == null || type == LanguageElementType.None || name == null || name == string.Empty)
        return false;
      // Any name spelled "value" in any casing counts as taken inside a Set accessor, because the
      // accessor's implicit parameter is not a declared child.
      if (scope is Set && name.ToLower() == "value")
        return true;
      // Inside a member (or inside a method nested in a property or event), children are searched
      // recursively so that locals in nested blocks also collide.
      bool isMemberScope = scope is IMemberElement || scope.GetParent(LanguageElementType.Method, new LanguageElementType[] { LanguageElementType.Property, LanguageElementType.Event }) != null;
      if (ElementExistsInScopeNodes(scope.AllChildren, isMemberScope, type, name, caseSensitive))
        return true;
      if (ElementIsExistInParameters(scope, type, name, caseSensitive))
        return true;
      return false;

    }
    private static string GetNewElementName(string name, int elementNumber) {
      string result = name;
      if (name == null)
        result = string.Empty;

      // A negative number or one above the limit yields the bare name, which the caller then
      // reports as the result even though it still collides.
      if ((result == string.Empty) || (elementNumber < 0) || (elementNumber > _MaxElementsCount))
        return result;

      // For example, name "item" with elementNumber 3 gives "item3".
      return result + elementNumber.ToString();
    }
    private static string GetUniqueNameForLocal(IElement scope, string name, bool caseSensitive) {
      string result = name;
      // The kinds are tried in order, and the first kind that produces a changed name wins. The
      // result is therefore unique only against that kind, not against the kinds checked after it.
      result = GetUniqueName(scope, LanguageElementType.Local, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Parameter, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Constant, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.EnumType, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.InitializedVariable, name, caseSensitive);

      return result;
    }
    private static string GetUniqueNameForMember(IElement scope, string name, bool caseSensitive) {
      string result = name;
      
      // A type scope uses the type's own member lookup instead of the per-kind scan, so all member
      // kinds are checked together.
      ITypeElement typeScope = scope as ITypeElement;
      if (typeScope != null) {
        int nameSuffix = 0;
        string newName = name;
        // The first lookup honours caseSensitive, but the later lookups by FindMember with only a
        // name do not take the flag.
        IMemberElement member = LiteModelUtils.FindMember(typeScope, name, ElementFilters.Member, caseSensitive, false);
        while (member != null) {
          newName = name + (++nameSuffix).ToString();
          member = typeScope.FindMember(newName);

          // After 1000 tries the last candidate is returned even though it may still collide; the
          // error is logged rather than thrown.
          if (nameSuffix > _MaxElementsCount) {
            Log.SendErrorWithStackTrace("Can't get unique name because there's too much members.");
            break;
          }
        }
        return newName;
      }

      // A scope that is not a type falls back to the per-kind chain: locals first, then members,
      // then types.
      result = GetUniqueNameForLocal(scope, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Method, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Property, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Event, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueNameForType(scope, name, caseSensitive);
      return result;
    }
    private static string GetUniqueNameForType(IElement scope, string name, bool caseSensitive) {
      string result = name;
      result = GetUniqueName(scope, LanguageElementType.Class, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Structure, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Interface, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Delegate, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Enum, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueName(scope, LanguageElementType.Attribute, name, caseSensitive);
      if (result != name)
        return result;
      
      result = GetUniqueNameForNamespace(scope, name, caseSensitive);

      return result;
    }
    private static string GetUniqueNameForNamespace(IElement scope, string name, bool caseSensitive) {
      string result = name;
      
      result = GetUniqueName(scope, LanguageElementType.Namespace, name, caseSensitive);

      return result;
    }
    private static string GetUniqueNameForFile(IElement scope, string name, bool caseSensitive) {
      string result = name;

      result = GetUniqueNameForLocal(scope, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueNameForMember(scope, name, caseSensitive);
      if (result != name)
        return result;
      result = GetUniqueNameForType(scope, name, caseSensitive);
      if (result != name)
        return result;
      // Namespace aliases are checked last, through the special alias match in CompareElements.
      result = GetUniqueName(scope, LanguageElementType.NamespaceReference, name, caseSensitive);
      
      return result;
    }
    private static IExpression GetNameExpression(IElement start, string startName) {
      if ((start == null) || string.IsNullOrEmpty(startName))
        return null;
      // Builds a throwaway reference expression parented to start, so the resolver looks the
      // candidate up exactly as if it were written at that spot.
      ElementReferenceExpression element = new ElementReferenceExpression(startName);
      LiteConverter converter = new LiteConverter();
      IExpression newExpression = converter.ConvertElement(element) as IExpression;
      IElementModifier elementModifier = newExpression as IElementModifier;
      // The cast result is used without a null check, so the converter must return an element that
      // implements IElementModifier.
      elementModifier.SetParent(start);
      return newExpression;
    }
    private static string GetUniqueName(IElement start, string startName, int suffixIndex, IElement excludeDeclaration) {
      string name = startName;
      // Suffix 0 means the bare name; for example, "x" at suffix 2 is checked as "x2".
      if (suffixIndex > 0)
        name = startName + suffixIndex;
      // Past the limit, the candidate is returned unverified, which bounds the recursion depth at
      // about 1001.
      if (suffixIndex > _MaxElementsCount)
        return name;

      SourceTreeResolverOptions resolverOptions = new SourceTreeResolverOptions();
      // Stops the resolver from inventing an implicit declaration for an unknown name, which would
      // otherwise make every candidate look taken.
      resolverOptions.CanCreateLateBindingVariableDeclaration = false;

      SourceTreeResolver resolver = new SourceTreeResolver(resolverOptions);

      IExpression expression = GetNameExpression(start, name);
      IElementCollection declarations = resolver.FindDeclarationForExpression(expression, false, false);

      if ((declarations == null) || (declarations.Count == 0))
        return name;
      if (excludeDeclaration != null) {
        IElement foundDeclaration = declarations[0];
        // The excluded declaration is ignored only when it is the sole match; any other match
        // still forces the next suffix.
        if ((foundDeclaration == excludeDeclaration) && (declarations.Count == 1))
          return name;
      }
      suffixIndex++;
      return GetUniqueName(start, startName, suffixIndex, excludeDeclaration);
    }
    private static bool IsMethodOrPropertyOrEvent(IElement start) {
      return ElementFilters.IsMethod(start) || ElementFilters.IsProperty(start) || ElementFilters.IsEvent(start);
    }
    private static string GetUniqueNameForLocal(IElement memberScope, string startName, IElement excludeDeclaration) {
      string name = startName;
      bool hasLocals = false;
      IElementCollection locals = ElementCollector.Collect(memberScope, ElementFilters.Local);
      foreach (IElement local in locals) {
        hasLocals = true;
        // Each local's position is checked in turn, and the name carries over, so the result is
        // free at every local in the member. Because suffix 0 restarts with the current name, the
        // suffixes can stack, for example "x1" becoming "x11".
        name = GetUniqueName(local, name, 0, excludeDeclaration);
      }
      // A member with no locals is checked once from the member itself.
      if (!hasLocals)
        return GetUniqueName(memberScope, startName, 0, excludeDeclaration);
      return name;
    }
    private static IElement GetMemberScope(IElement start) {
      if (IsMethodOrPropertyOrEvent(start))
        return start;
      if (start.ParentMethodOrPropertyOrEvent != null)
        return start.ParentMethodOrPropertyOrEvent;
      return null;
    }
    private static IClassElement GetClass(IElement element) {
      switch (element.ElementType) {
        case LanguageElementType.Class:
        case LanguageElementType.PartialClass:
        case LanguageElementType.LocalClass:
          return element as IClassElement;
      }
      return GetParentClass(element);
    }
    private static IClassElement GetParentClass(IElement element) {
      if (element == null)
        return null;
      return element.GetParent(LanguageElementType.Class, new LanguageElementType[] { LanguageElementType.PartialClass, LanguageElementType.LocalClass }) as IClassElement;
    }
    /// <summary>
    /// Generates a unique name based on the declarations in scope.
    /// </summary>
    /// <param name="scope">The scope whose declarations collide with the new name.</param>
    /// <param name="name">The base name of the new name.</param>
    /// <returns>A string containing the new unique name.</returns>
    public static string GetUniqueNameInsideScope(IElement scope, string name) {
      return GetUniqueNameInsideScope(scope, name, true);
    }
    /// <summary>
    /// Generates a unique name based on the declarations in scope.
    /// </summary>
    /// <param name="scope">The scope whose declarations collide with the new name.</param>
    /// <param name="name">The base name of the new name.</param>
    /// <param name="caseSensitive">Boolean parameter that shows whether member references is case sensitive.</param>
    /// <returns>A string containing the new unique name.</returns>
    public static string GetUniqueNameInsideScope(IElement scope, string name, bool caseSensitive) {
      // The element's runtime type selects which declaration kinds can clash. An unrecognised
      // scope returns the name unchanged.
      if (scope is Method || scope is Accessor || scope is Property || scope is AnonymousMethodExpression)
        return GetUniqueNameForLocal(scope, name, caseSensitive);
      if (scope is TypeDeclaration)
        return GetUniqueNameForMember(scope, name, caseSensitive);
      if (scope is Namespace)
        return GetUniqueNameForType(scope, name, caseSensitive);
      if (scope is SourceFile)
        return GetUniqueNameForFile(scope, name, caseSensitive);
      return name;
    }

    public static string GetUniqueName(IElement element, string name) {
      // The search scope is the enclosing class, or element itself if it is a class. With no
      // class, the scope is null and the name comes back unchanged.
      return GetUniqueName(GetClass(element), element.ElementType, name);
    }
    public static string GetUniqueName(IElement element, string name, bool caseSensitive) {
      return GetUniqueName(GetClass(element), element.ElementType, name, caseSensitive);
    }
    public static string GetUniqueName(IElement scope, IElement element, string name) {
      return GetUniqueName(scope, element.ElementType, name);
    }
    public static string GetUniqueName(IElement scope, IElement element, string name, bool caseSensitive) {
      return GetUniqueName(scope, element.ElementType, name, caseSensitive);
    }

    public static string GetUniqueName(IElement scope, LanguageElementType type, string name) {
      return GetUniqueName(scope, type, name, true);
    }
    public static string GetUniqueName(IElement scope, LanguageElementType type, string name, bool caseSensitive) {
      string newName = name;
      string result = name;
      // A null name is not caught here. The helpers below treat a null name as no collision, so it
      // is returned as given.
      if ((type == LanguageElementType.None) || (name == string.Empty))
        return result;

      int elementNumber = 0;
      // For example, if "a" and "a1" are taken, this yields "a2". If the limit is hit, the last
      // candidate is returned even if it still collides.
      while (ElementIsExistInScope(scope, type, newName, caseSensitive) && (elementNumber < _MaxElementsCount)) {
        elementNumber++;
        result = newName = GetNewElementName(name, elementNumber);
      }
      return result;
    }

    /// <summary>
    /// Returns a new name based on the specified start element by attempting to detect conflicts with
    /// with identifiers declared within the scope of the specified start model element. If there's a conflict (the name already exists),
    /// a new name is created by incrementing suffixIndex and and appending that suffix to the name.
    /// This process continues until a unique name is found and returned from this method.
    /// </summary>
    /// <param name = "start" > The source model element that hosts the name.Conflicts are resolved based on this start element.</param>
    /// <param name = "startName" > The name of the identifier to be resolved against conflicts.</param>
    public static string ResolveNameConflicts(IElement start, string startName) {
      return ResolveNameConflicts(start, startName, null);
    }
    /// <summary>
    /// Returns a new name based on the specified start element by attempting to detect conflicts with
    /// with identifiers declared within the scope of the specified start model element. If there's a conflict (the name already exists),
    /// a new name is created by incrementing suffixIndex and and appending that suffix to the name.
    /// This process continues until a unique name is found and returned from this method.
    /// </summary>
    /// <param name = "start" > The source model element that hosts the name.Conflicts are resolved based on this start element.</param>
    /// <param name = "startName" > The name of the identifier to be resolved against conflicts.</param>
    /// <param name = "excludeDeclaration" > A declaration to ignore if found while resolving the identifier conflicts.Used primarily with renaming refactorings.
    /// By passing this parameter, you can exclude your refactoring's own declaration from the results.</param>
    public static string ResolveNameConflicts(IElement start, string startName, IElement excludeDeclaration) {
      bool skipLocalsCheck = false;
      return ResolveNameConflicts(start, startName, excludeDeclaration, skipLocalsCheck);
    }
    /// <summary>
    /// Returns a new name based on the specified start element by attempting to detect conflicts with
    /// with identifiers declared within the scope of the specified start model element. If there's a conflict (the name already exists),
    /// a new name is created by incrementing suffixIndex and and appending that suffix to the name.
    /// This process continues until a unique name is found and returned from this method.
    /// </summary>
    /// <param name = "start" > The source model element that hosts the name.Conflicts are resolved based on this start element.</param>
    /// <param name = "startName" > The name of the identifier to be resolved against conflicts.</param>
    /// <param name = "excludeDeclaration" > A declaration to ignore if found while resolving the identifier conflicts.Used primarily with renaming refactorings.
    /// By passing this parameter, you can exclude your refactoring's own declaration from the results.</param>
    /// <param name = "skipLocalsCheck" > If True, start, if it's a Local, will not be returned if there is another local with the same name.</param>
    public static string ResolveNameConflicts(IElement start, string startName, IElement excludeDeclaration, bool skipLocalsCheck) {
      if ((start == null) || string.IsNullOrEmpty(startName))
        return string.Empty;
      try {
        // By default the name is checked against every local in the enclosing member, not only
        // those visible from start.
        if (!skipLocalsCheck) {
          IElement memberScope = GetMemberScope(start);
          if (memberScope != null)
            return GetUniqueNameForLocal(memberScope, startName, excludeDeclaration);
        }
        return GetUniqueName(start, startName, 0, excludeDeclaration);
      } catch (Exception) {
        return startName;
      }
    }
  }
}
