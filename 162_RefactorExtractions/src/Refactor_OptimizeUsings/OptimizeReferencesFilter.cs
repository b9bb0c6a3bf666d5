/*
 * Narrows parsed elements to those that count as uses of the file's imported namespaces. The
 * constructor splits the given namespace references into plain namespace names and a set of alias
 * names. Apply accepts type references, element references, method calls and attributes. It
 * rejects built-in type keywords, local and field declarations, and anything inside a namespace
 * reference. As side effects, Apply records whether a query expression was seen and which aliases
 * were named, read back through HasQueries and UsedAliases. Resolver must be assigned before Apply
 * reaches its declaration checks, since those resolve through it.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.Collections;
namespace Refactor_OptimizeUsings {
  public class OptimizeReferencesFilter: ElementFilterBase {
    FirstLevelReferenceFilter _LevelFilter;
    ScopeReferencesResolver _Resolver;
    bool _HasQueries;
    string[] _NamespaceReferences;
    /// <summary>
    /// Keyed by alias name with the same string as value, so it is used only as a set.
    /// </summary>
    Hashtable _Aliases;
    /// <summary>
    /// Distinct alias names in the order Apply first met them.
    /// </summary>
    ArrayList _UsedAliases;
    #region Constructor
    public OptimizeReferencesFilter(ISourceFile file, IEnumerable<IElement> namespaceReferences) {
      _HasQueries = false;
      _UsedAliases = new ArrayList();
      _LevelFilter = new FirstLevelReferenceFilter();
      _NamespaceReferences = this.GetNamespaceReferences(file, namespaceReferences, out _Aliases);
    }
    #endregion
    /// <summary>
    /// Returns the non-alias namespace names; alias references add only their NameExpression name
    /// to aliases, ignoring repeats. For a null file both the result and aliases are null, which
    /// makes IsAlias and the extension-method check return false.
    /// </summary>
    private string[] GetNamespaceReferences(ISourceFile file, IEnumerable<IElement> references, out Hashtable aliases) {
      aliases = null;
      if (file == null)
        return null;
      ArrayList resArray = new ArrayList();
      aliases = new Hashtable();
      foreach (IElement element in references) {
        INamespaceReference namespaceReference = element as INamespaceReference;
        if (namespaceReference != null) {
          String reference = namespaceReference.Name;
          // An alias reference with no NameExpression falls to the else branch and is kept as a
          // plain name.
          if (namespaceReference.IsAlias && namespaceReference.NameExpression != null) {
            String alias = namespaceReference.NameExpression.Name;
            if (!aliases.ContainsKey(alias))
              aliases.Add(alias, alias);
          } else
            resArray.Add(reference);
        }
      }
      return (string[])resArray.ToArray(typeof(string));
    }
    private bool IsVBMethodCall(IElement element) {
      return ParserServices.LanguageService.IsInVisualBasic(element) && (element is IElementReferenceExpression);
    }
    /// <summary>
    /// Covers both the namespace reference itself and anything nested in one, so names written
    /// inside a using or import directive are not counted as uses.
    /// </summary>
    private bool InNamespaceReference(IExpression expr) {
      if (expr == null)
        return false;
      return expr.ElementType == LanguageElementType.NamespaceReference || expr.GetParent(LanguageElementType.NamespaceReference) != null;
    }
    private bool IsAlias(IElement element) {
      if (element == null)
        return false;
      string elementName = element.Name;
      if (String.IsNullOrEmpty(elementName))
        return false;
      return _Aliases != null && _Aliases.ContainsKey(elementName);
    }
    private bool ElementIsValidExpression(IElement element) {
      bool isValidElementType = (element is ITypeReferenceExpression) || (element is IElementReferenceExpression) || (element is IMethodCallExpression) || (element is IMethodCallStatement);
      if (!isValidElementType)
        return false;
      // An element the first-level filter rejects is still accepted if it resolves to an extension
      // method.
      if (!ElementHasValidLevel(element) && !ElementIsValidExtensionMethod(element))
        return false; // For extension methods - check the whole tree
      if (InNamespaceReference(element as IExpression)) // Skip namespace references
        return false;
      return true;
    }
    private bool ElementIsValidAttribute(IElement element) {
      return (element is IAttributeElement);
    }
    private bool ElementIsValidQueryExpression(IElement element) {
      return (element is IQueryExpressionBase);
    }
    /// <summary>
    /// For a method call that exposes a Source, the level filter judges that qualifier rather than
    /// the call node itself.
    /// </summary>
    private bool ElementHasValidLevel(IElement element) {
      if ((element is IMethodCallExpression) || (element is IMethodCallStatement)) {
          IWithSource methodCall = element as IWithSource;
        if (methodCall != null)
          element = methodCall.Source;
      }
      return _LevelFilter.Apply(element);
    }
    private bool ElementIsValidExtensionMethod(IElement element) {
      // We can handle this in VSNET 2008 onwards
      if (CodeRush.VSSettings != null && CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.Orcas))
        return false;
      // Check that it's a method...
      if (!(element is IMethodCallExpression) && !(element is IMethodCallStatement) && !IsVBMethodCall(element))
        return false;
      // Check that there are namespace references...
      if (_NamespaceReferences == null || _NamespaceReferences.Length == 0)
        return false;
      // Check that it IS an extension method...
      IMethodElement methodExpression = Resolver.Resolver.GetDeclaration(element) as IMethodElement;
      // Unresolved calls and declarations that are not IMethodElement both yield false.
      return (methodExpression != null && methodExpression.IsExtensionMethod());
    }
    private bool IsLocalOrFieldDeclaration(IElement element) {
      return Resolver.IsLocalOrFieldDeclaration(element as LanguageElement);
    }
    /// <summary>
    /// Built-in type names such as int are rejected because they do not depend on any import.
    /// </summary>
    private bool IsKeyword(IElement element) {
      if (CodeRush.Language == null)
        return false;
      ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
      if (typeReference == null)
        return false;
      return CodeRush.Language.IsBuiltInType(typeReference.Name);
    }
    #region IFilter Members
    /// <summary>
    /// The order is significant. HasQueries is set before the type filter, so a query expression
    /// marks it even though the query itself is rejected. An alias is recorded before the
    /// local/field check, so an alias named by a declaration still counts as used.
    /// </summary>
    public override bool Apply(IElement element) {
      if(ElementIsValidQueryExpression(element))
        _HasQueries = true;
      if ((!ElementIsValidExpression(element)) && (!ElementIsValidAttribute(element)))
        return false;
      if (IsKeyword(element))
        return false;
      if (IsAlias(element) && !_UsedAliases.Contains(element.Name))
        _UsedAliases.Add(element.Name);
      if (IsLocalOrFieldDeclaration(element))
        return false;
      return true;
    }
    #endregion
    #region Properties
    public ScopeReferencesResolver Resolver {
      get { return _Resolver; }
      set { _Resolver = value; }
    }
    public bool HasQueries {
      get { return _HasQueries; }
    }
    /// <summary>
    /// Gives a fresh array on each call, with an empty array rather than null when no alias was
    /// seen.
    /// </summary>
    public string[] UsedAliases {
      get {
        if ((_UsedAliases == null) || (_UsedAliases.Count == 0))
          return new string[] { };
        return (string[])_UsedAliases.ToArray(typeof(string));
      }
    }
    #endregion
  }
}
