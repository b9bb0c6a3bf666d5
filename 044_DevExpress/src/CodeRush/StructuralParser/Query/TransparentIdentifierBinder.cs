/*
 * Keeps a shared table mapping generated identifier names to anonymous-type nodes that list the
 * member names each name stands for, and rewrites lambdas so those members are reached through the
 * name. Callers register names with RegisterIterator or BindIdentifier and then run
 * ProcessTransparentIdentifiers on a translated tree. That pass gathers the lambdas that have a
 * bound parameter, first expands bound names inside object initializers into per-member
 * references, and then qualifies bare member references with the chain that leads back to the
 * parameter. Clear empties the table, and numbering restarts afterwards.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.Collections;
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class TransparentIdentifierBinder {
    /// <summary>
    /// Keys are identifier names; values are AnonymousType nodes whose children are AnonymousMethod
    /// members or nested AnonymousType nodes for names bound earlier.
    /// </summary>
    private Hashtable _Bindings;
    public TransparentIdentifierBinder() {
      _Bindings = DictionaryFactory.CreateAdaptiveHash();
    }
    private string GetTransparentIdentifierName(int number) {
      return string.Format("<<:fictive{0}:>>", number);
    }
    private LambdaExpression[] CollectTransparentLambdas(LanguageElement element, Hashtable bindings) {
      ArrayList resultList = new ArrayList();
      IElementFilter filter = new TransparentLambdasFilter(bindings);
      // TransparentLambdasFilter never skips children, so lambdas nested inside matching lambdas
      // are collected as well.
      ElementEnumerable ee = new ElementEnumerable(element, filter, true);
      foreach (LambdaExpression lambda in ee) {
        resultList.Add(lambda);
      }
      return (LambdaExpression[])resultList.ToArray(typeof(LambdaExpression));
    }
    private ReferenceExpressionBase[] CollectReferences(LanguageElement e) {
      if (e == null)
        return null;
      ArrayList list = new ArrayList();
      ElementEnumerable ee = new ElementEnumerable(e, new Type[] { typeof(ElementReferenceExpression), typeof(MethodReferenceExpression)}, true);
      foreach (ReferenceExpressionBase reference in ee) {
        // Method references are always kept, while element references are kept only at Level 1.
        if (reference is MethodReferenceExpression || reference.Level == 1)
          list.Add(reference);
      }
      return (ReferenceExpressionBase[])list.ToArray(typeof(ReferenceExpressionBase));
    }
    private bool LambdaContainsParameter(LambdaExpression expr, string name) {
      int count = expr.ParameterCount;
      for (int i = 0; i < count; i++) {
        if (expr.Parameters[i].Name == name)
          return true;
      }
      return false;
    }
    private QualifiedElementReference AddQualifier(QualifiedElementReference expr, string qualifierName) {
      QualifiedElementReference qualifierExpression = new QualifiedElementReference(qualifierName);
      expr.Qualifier = qualifierExpression;
      return qualifierExpression;
    }
    private void BuildQualifier(string scopeName, LanguageElement member, ReferenceExpressionBase reference) {
      if (member == null || reference == null)
        return;
      // The reference is swapped in its parent for a qualified version of itself, and qualifiers
      // are then chained onto it going outward. Each AddQualifier call sets the current node's
      // qualifier and continues from the new one. If member a sits under t0, which sits under t1
      // with scopeName t1, the result is t1.t0.a. The walk stops after adding the scope name, or
      // at the root if that name is never met.
      QualifiedElementReference firstExpression = reference.CreateQualifiedElementReference();
      LanguageElement parent = reference.Parent;
      if (parent != null) {
        if (reference.IsDetailNode)
          reference.Parent.ReplaceDetailNode(reference, firstExpression);
        else
          reference.Parent.ReplaceNode(reference, firstExpression);
      }
      for (LanguageElement m = member.Parent; m != null; m = m.Parent) {
        firstExpression = AddQualifier(firstExpression, m.Name);
        bool topLevelParent = m.Name == scopeName;
        if (topLevelParent)
          break;
      }
    }
    private void BuildQualifier(LambdaExpression expr, ReferenceExpressionBase reference, Hashtable bindings) {
      // Only the element GetStartElement returns is looked up, and each parameter bound to an
      // anonymous type that has a child of that name qualifies it under the parameter's name.
      ReferenceExpressionBase topLevelElement = QualifiedExpressionHelper.GetStartElement(reference) as ReferenceExpressionBase;
      if (topLevelElement == null)
        return;
      int count = expr.ParameterCount;
      for (int i = 0; i < count; i++) {
        string name = expr.Parameters[i].Name;
        AnonymousType type = bindings[name] as AnonymousType;
        if (type != null) {
          LanguageElement member = type.FindChildByName(topLevelElement.Name);
          if (member != null)
            BuildQualifier(name, member, topLevelElement);
        }
      }
    }
    private void AddNecesseryQualifiers(LambdaExpression expr, Hashtable bindings) {
      if (expr == null || bindings == null)
        return;
      ReferenceExpressionBase[] elements = CollectReferences(expr);
      if (elements == null)
        return;
      int count = elements.Length;
      for (int i = 0; i < count; i++) {
        ReferenceExpressionBase reference = elements[i];
        LanguageElement startElement = QualifiedExpressionHelper.GetStartElement(reference);
        // References that already start with a lambda parameter are left alone; only the others
        // are searched for in the bound anonymous types.
        if (!LambdaContainsParameter(expr, startElement.Name))
          BuildQualifier(expr, reference, bindings);
      }
    }
    private LanguageElementCollection SplitAnonymousTypeReference(string qualifier, AnonymousType type) {
      // Only AnonymousMethod children yield references, so for t0 holding a, b and a nested type,
      // the result is [t0.a, t0.b]. A null or empty qualifier returns null rather than an empty
      // collection.
      if (string.IsNullOrEmpty(qualifier) || type == null)
        return null;
      LanguageElementCollection list = new LanguageElementCollection();
      int count = type.NodeCount;
      for (int i = 0; i < count; i++) {
        AnonymousMethod anonMethod = type.Nodes[i] as AnonymousMethod;
        if (anonMethod != null) {
          ElementReferenceExpression reference = new ElementReferenceExpression(qualifier);
          list.Add(new QualifiedElementReference(reference, anonMethod.Name, SourceRange.Empty));
        }
      }
      return list;
    }
    private void SplitAnonymousTypes(LambdaExpression expr, Hashtable bindings) {
      if (expr == null || expr.NodeCount == 0 || bindings == null)
        return;
      // Only a lambda whose first node creates an object with an initializer is rewritten. Each
      // initializer that is a plain reference to a bound, splittable name is replaced by
      // references to that name's members.
      ObjectCreationExpression ctorExpr = expr.Nodes[0] as ObjectCreationExpression;
      if (ctorExpr == null)
        return;
      ObjectInitializerExpression initializer = ctorExpr.ObjectInitializer;
      if (initializer == null)
        return;
      for (int i = 0; i < initializer.Initializers.Count; i++) {
        ElementReferenceExpression me = initializer.Initializers[i] as ElementReferenceExpression;
        if (me != null) {
          AnonymousType anonType = bindings[me.Name] as AnonymousType;
          if (anonType != null && anonType.SplitOnMembers) {
            LanguageElementCollection list = SplitAnonymousTypeReference(me.Name, anonType);
            if (list != null && list.Count > 0) {
              int index = initializer.Initializers.IndexOf(me);
              initializer.Initializers.InsertRange(index, list);
              initializer.ReplaceDetailNode(me, list);
            }
          }
        }
      }
    }
    /// <summary>
    /// The three results are parallel arrays: each simple declaration contributes a name, a range
    /// and a type at the same index. In-expressions and QueryIdents report their range variable and
    /// its type, while other elements report their own name, their own range and a null type. Null
    /// input yields three empty arrays.
    /// </summary>
    private string[] GetDeclarationNames(LanguageElementCollectionBase declarations, out SourceRange[] nameRanges, out TypeReferenceExpression[] types) {
      types = new TypeReferenceExpression[0];
      nameRanges = new SourceRange[0];
      if (declarations == null)
        return new string[0];
      ArrayList namesList = new ArrayList();
      ArrayList rangeList = new ArrayList();
      ArrayList typesList = new ArrayList();
      int count = declarations.Count;
      for (int i = 0; i < count; i++) {
        LanguageElement element = declarations[i] as LanguageElement;
        if (element == null || !IsSimpleDeclaration(element))
          continue;
        string name = element.Name;
        SourceRange range = element.NameRange;
        TypeReferenceExpression type = null;
        if (element is InExpression) {
          InExpression inExpr = (InExpression)element;
          name = inExpr.QueryIdent.Name;
          range = inExpr.QueryIdent.NameRange;
          type = inExpr.QueryIdent.MemberTypeReference;
        } else if (element is QueryIdent) {
          QueryIdent qi = (QueryIdent)element;
          name = qi.Name;
          range = qi.NameRange;
          type = qi.MemberTypeReference;
        }
        namesList.Add(name);
        rangeList.Add(range);
        typesList.Add(type);
      }
      nameRanges = (SourceRange[])rangeList.ToArray(typeof(SourceRange));
      types = (TypeReferenceExpression[])typesList.ToArray(typeof(TypeReferenceExpression));
      return (string[])namesList.ToArray(typeof(string));
    }
    internal AnonymousType FindAnonymousType(string name) {
      if (name == null)
        return null;
      return _Bindings[name] as AnonymousType;
    }
    public string GetUniqueTransparentIdentifierName() {
      string name = string.Empty;
      // Names are tried from <<:fictive0:>> upward, and the first one absent from the table is
      // returned, so with 0 and 1 bound the result is <<:fictive2:>>. The name is not reserved, so
      // calling again before binding returns the same name. If all 100000 names are taken, the
      // last one tried is returned even though it is bound.
      for (int i = 0; i < 100000; i++) {
        name = GetTransparentIdentifierName(i);
        if (!_Bindings.ContainsKey(name))
          return name;
      }
      return name;
    }
    public string RegisterIterator(LanguageElementCollectionBase declarations, out TypeReferenceExpression itType, out SourceRange nameRange) {
      return RegisterIterator(declarations, false, out itType, out nameRange);
    }
    private bool IsSimpleDeclaration(LanguageElement element) {
      ParenthesizedExpression par = element as ParenthesizedExpression;
      // Parentheses are peeled recursively, so (Foo()) counts as a call and is not simple.
      if(par != null)
        return IsSimpleDeclaration(par.Expression);
      return !(element is MethodReferenceExpression) && !(element is MethodCallExpression);
    }
    public string RegisterIterator(LanguageElementCollectionBase declarations, bool canSplitIterator, out TypeReferenceExpression itType, out SourceRange nameRange) {
      nameRange = SourceRange.Empty;
      itType = null;
      string name = GetUniqueTransparentIdentifierName();
      if (declarations == null || declarations.Count == 0)
        return name;
      SourceRange[] nameRanges;
      TypeReferenceExpression[] types;
      string[] declNames = GetDeclarationNames(declarations, out nameRanges, out types);
      // Exactly one simple declaration needs no merged name, so its own name, range and type are
      // returned and nothing is bound. Zero or several simple names bind the generated name to all
      // of them.
      if (declNames.Length == 1) {
        nameRange = nameRanges[0];
        itType = types[0];
        return declNames[0];
      }
      BindIdentifier(name, canSplitIterator, declNames);
      return name;
    }
    public void BindIdentifier(string name, params string[] memberNames) {
      BindIdentifier(name, false, memberNames);
    }
    public void BindIdentifier(string name, bool canSplitIterator, params string[] memberNames) {
      if (name == null || name.Length == 0 || memberNames == null)
         return;
      // The first binding for a name wins; rebinding an existing name leaves its members
      // unchanged.
      if (_Bindings.Contains(name))
        return;
      AnonymousType anonType = new AnonymousType(name);
      anonType.SplitOnMembers = canSplitIterator;
      _Bindings.Add(name, anonType);
      int count = memberNames.Length;
      for (int i = 0; i < count; i++) {
        string memName = memberNames[i];
        // A member equal to the bound name, ignoring case, is skipped. A member that is itself a
        // bound name contributes its existing anonymous type as a nested node. For example,
        // binding t1 to [t0, c] after t0 was bound to [a, b] gives t1 the children t0 (holding a
        // and b) and c.
        if (string.Compare(memName, name, true) != 0) {
          AnonymousType nestedAnonType = FindAnonymousType(memName);
          if (nestedAnonType != null)
            anonType.AddNode(nestedAnonType);
          else {
            AnonymousMethod anonMethod = new AnonymousMethod(memName);
            anonType.AddNode(anonMethod);
          }
        }
      }
    }
    public void ProcessTransparentIdentifiers(LanguageElement element) {
      if (element == null)
        return;
      LambdaExpression[] lambdas = CollectTransparentLambdas(element, _Bindings);
      if (lambdas == null)
        return;
      // Every lambda is split before any is qualified, so qualification only sees initializers
      // that have already been expanded.
      for (int i = 0; i < lambdas.Length; i++)
        SplitAnonymousTypes(lambdas[i], _Bindings);
      for (int i = 0; i < lambdas.Length; i++)
        AddNecesseryQualifiers(lambdas[i], _Bindings);
    }
    public void Clear() {
      _Bindings.Clear();
    }
  }
  internal class TransparentLambdasFilter : ElementFilterBase {
    Hashtable _Identifiers;
    public TransparentLambdasFilter(Hashtable identifiers) {
      _Identifiers = identifiers;
    }
    private bool HasTransparentIdentifier(ILambdaExpression expr) {
      if (expr == null)
        return false;
      IParameterElementCollection parameters = expr.Parameters;
      if (parameters == null)
        return false;
      int count = parameters.Count;
      for (int i = 0; i < count; i++) {
        // A lambda matches as soon as any one of its parameter names is a key in the shared table.
        if (_Identifiers.Contains(parameters[i].Name))
          return true;
      }
      return false;
    }
    public override bool Apply(IElement element) {
      if (!(element is ILambdaExpression))
        return false;
      return HasTransparentIdentifier((ILambdaExpression)element);
    }
    public override bool SkipChildren(IElement element) {
      return false;
    }
  }
}
