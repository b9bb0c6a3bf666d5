using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics.Parser;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
  public class SourceTreeNormalizer {
    private INormalizationResolverProvider _ResolverProvider;
    private NormalizationContext _Context;
    private List<INormalizationRule> _RulesList; 

    public SourceTreeNormalizer()
      : this(new DefaultNormalizationRulesProvider()) {
    }
    public SourceTreeNormalizer(NormalizationRulesProvider rulesProvider) {
      _RulesList = new List<INormalizationRule>();
      SetRules(rulesProvider.Get());
    }
    
    public void SetNewContext() {
      _Context = new NormalizationContext(); 
    }
    public virtual void SetRules(IEnumerable<INormalizationRule> rules) {
      _RulesList = new List<INormalizationRule>(rules);
      SetNormalizer(_RulesList);
    }
    private void SetNormalizer(IEnumerable<INormalizationRule> rules) {
      foreach (INormalizationRule rule in rules)
        rule.Normalizer = this;
    }
    public void SetNormalizationResolverProvider(INormalizationResolverProvider provider) {
      _ResolverProvider = provider;
    }
    public INormalizationResolverProvider GetNormalizationResolverProvider() {
      return RequestNormalizationResolverProvider();
    }

    public virtual IElement CloneElement(IElement element) {
      if(element == null)
        return null;
      return element.Clone();
    }
    void RegisterVariable(IElement original, IElement normalization) {
      NormalizationContext context = Context;
      if(context == null)
        return;
      context.RegisterVariable(original, normalization);
    }
    void RegisterVariableMapping(IElement element, IElement clone) {
      if(_Context != null)
        _Context.RegisterOriginalScope(element, _ResolverProvider);
      // register mapping between old variables and new
      System.Collections.IEnumerable oldVariables = NormalizationUtils.GetParamsAndLocals(element);
      List<IBaseVariable> oldVars = NormalizationUtils.ConvertToList<IBaseVariable>(oldVariables);
      System.Collections.IEnumerable newVariables = NormalizationUtils.GetParamsAndLocals(clone);
      List<IBaseVariable> newVars = NormalizationUtils.ConvertToList<IBaseVariable>(newVariables);
      int count = oldVars.Count;
      for(int i = 0; i < count; i++) {
        if(i >= newVars.Count)
          break;
        RegisterVariable(oldVars[i], newVars[i]);
      }
    }
    
    INormalizationResolverProvider RequestNormalizationResolverProvider() {
      if(_ResolverProvider != null)
        return _ResolverProvider;
      _ResolverProvider = new BlockNormalizationResolverProvider();
      return _ResolverProvider;
    }
    public ISourceTreeResolver RequestResolver() {
      INormalizationResolverProvider provider = RequestNormalizationResolverProvider();
      if (provider == null)
        return null;
      return provider.RequestResolver();
    }
    public VariablesCache RequestVariablesCache(IElement element) {
      INormalizationResolverProvider provider = RequestNormalizationResolverProvider();
      if (provider == null)
        return null;
      return provider.RequestVariablesCache(element);
    }
    public ScopeResolveResult RequestResolvedScope(IElement element) {
      INormalizationResolverProvider provider = RequestNormalizationResolverProvider();
      if (provider == null)
        return null;
      return provider.RequestResolvedScope(element);
    }
    public IElement GetFirstDeclaration(IExpression expr) {
      ISourceTreeResolver resolver = RequestResolver();
      return resolver.FindFirstDeclaration(expr);
    }
    public IElement GetFirstReference(IElement scope, IBaseVariable variable) {
      INormalizationResolverProvider provider = RequestNormalizationResolverProvider();
      if (provider == null)
        return null;
      return provider.GetFirstReference(scope, variable);
    }
    public IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local) {
      INormalizationResolverProvider provider = RequestNormalizationResolverProvider();
      if (provider == null)
        return null;
      return provider.GetReferences(scope, local);
    }
    public IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local, int count) {
      INormalizationResolverProvider provider = RequestNormalizationResolverProvider();
      if (provider == null)
        return null;
      return provider.GetReferences(scope, local, count);
    }
    void ReplaceNodeIfNeeded(IElement oldElement, IElement newElement) {
      if(oldElement == newElement)
        return;
      NormalizationUtils.ReplaceChildElement(oldElement, newElement);
    }
    bool ApplyRule(INormalizationRule rule, IEnumerable<IElement> elements) {
      if (elements == null)
        return false;
      List<IElement> list = new List<IElement>(elements);
      for (int i = 0; i < list.Count; i++) {
        IElement element = list[i];
        IElement oldChild = element;
        bool applied = ApplyRule(rule, ref element);
        if (applied) {
          ReplaceNodeIfNeeded(oldChild, element);
          return true;
        }
      }
      return false;
    }
    bool ApplyRule(INormalizationRule rule, ref IElement element) {
      if (element == null)
        return false;
      if(rule.Supports(element)) {
        element = rule.Execute(element);
        return true;
      }
      return ApplyRule(rule, element.AllChildren);
    }
    IElement ApplyRuleInSinglePass(INormalizationRule rule, IElement element) {
      if(!rule.Supports(element))
        return element;
      return rule.Execute(element);
    }

    IElement ApplyRuleRecursivelyInSinglePass(INormalizationRule rule, IElement element) {
      if (element == null)
        return null;
      ApplyRuleRecursivelyInSinglePass(rule, element.AllChildren);
      if (rule.Supports(element)) {
        IElement newElement = rule.Execute(element);
        if (newElement != null) {
          ReplaceNodeIfNeeded(element, newElement);
          return newElement;
        }
      }
      return element;
    }
    void ApplyRuleRecursivelyInSinglePass(INormalizationRule rule, IEnumerable<IElement> elements) {
      if (elements == null)
        return;
      List<IElement> list = new List<IElement>(elements);
      for (int i = 0; i < list.Count; i++) {
        IElement element = list[i];
        ApplyRuleRecursivelyInSinglePass(rule, element);
      }
    }
    IElement ApplyRuleRecursivelyInMultiPass(INormalizationRule rule, IElement element) {
      while (ApplyRule(rule, ref element))
        ;
      return element;
    }
    IElement ApplyRuleWithMode(INormalizationRule rule, IElement element) {
      if(rule == null || element == null)
        return element;
      switch(rule.EnumerationMode) {
        case SourceTreeEnumerationMode.SinglePass:
          return ApplyRuleInSinglePass(rule, element);
        case SourceTreeEnumerationMode.SingleRecursivePostOrderPass:
          return ApplyRuleRecursivelyInSinglePass(rule, element);
        case SourceTreeEnumerationMode.MultiRecursivePass:
          return ApplyRuleRecursivelyInMultiPass(rule, element);
        default:
          return element;
      }
    }
    IElement ApplyRulesWithMode(IEnumerable<INormalizationRule> rules, IElement node) {
      if(rules == null || node == null)
        return node;
      foreach(INormalizationRule rule in rules) {
        node = ApplyRuleWithMode(rule, node);
      }
      return node;
    }
    void CleanUpFromSupportElements(IElement element) {
      if(element == null)
        return;
      LanguageElement node = element as LanguageElement;
      if (node == null)
        return;
      LanguageElementCollection list = new LanguageElementCollection();
      ElementEnumerable elements = new ElementEnumerable(node, typeof(SupportElement), true);
      foreach(SupportElement support in elements) {
        list.Add(support);
      }
      int count = list.Count;
      for(int i = 0; i < count; i++) {
        LanguageElement le = list[i];
        if(le != null && le.Parent != null) {
          LanguageElement.RemoveChildElement(le);
        }
      }
    }
    IDictionary<IElement, VariablesCache> CollectFullVariableCahceMap(IElement element) {
      Dictionary<IElement, VariablesCache> result = new Dictionary<IElement, VariablesCache>();
      CollectFullVariableCahceMap(RequestNormalizationResolverProvider(), element, result);
      return result;
    }
    void CollectFullVariableCahceMap(INormalizationResolverProvider resolverProvider, IElement scope, Dictionary<IElement, VariablesCache> fullCacheMap) {
      if(scope == null || resolverProvider == null)
        return;
      VariablesCache cache = resolverProvider.BuildVariablesCache(scope);
      if(cache != null)
        fullCacheMap.Add(scope, cache);
      if(scope.AllChildren == null)
        return;
      foreach(IElement child in scope.AllChildren) {
        CollectFullVariableCahceMap(resolverProvider, child, fullCacheMap);
      }
    }
    protected virtual IElement CloneElementBeforeTranslate(IElement element) {
      IElement elementClone = CloneElement(element);
      if(elementClone != null && element.Parent != null) {
        IElementModifier m = elementClone as IElementModifier;
        if(m != null)
          m.SetParent(element.Parent);
      }
      RegisterVariableMapping(element, elementClone);
      return elementClone;
    }

    public virtual IElement Translate(IElement element) {
      if(element == null)
        return element;
      IElement elementClone = CloneElementBeforeTranslate(element);
      CleanUpFromSupportElements(elementClone);
#if !DEBUG
      try {
#endif
      elementClone = ApplyRulesWithMode(_RulesList, elementClone);
#if !DEBUG
      } catch(Exception ex) {
        Log.SendException(ex);
      }
#endif
      return elementClone;
    }

    public virtual IElement Translate(IElement element, out IEnumerable<KeyValuePair<IElement, VariablesCache>> mapBeforeTranslation, out IEnumerable<KeyValuePair<IElement, VariablesCache>> mapAfterTranslation) {
      mapBeforeTranslation = new Dictionary<IElement, VariablesCache>();
      mapAfterTranslation = new Dictionary<IElement, VariablesCache>();
      if(element == null)
        return element;
      IElement elementClone = CloneElementBeforeTranslate(element);
      CleanUpFromSupportElements(elementClone);
      IDictionary<IElement, VariablesCache> fullCacheMapBefore = CollectFullVariableCahceMap(elementClone);
#if !DEBUG
      try {
#endif
        elementClone = ApplyRulesWithMode(_RulesList, elementClone);
#if !DEBUG
      } catch (Exception ex) {
        Log.SendException(ex);
      }
#endif
      mapAfterTranslation = _ResolverProvider.VariablesCacheMap;
      foreach(KeyValuePair<IElement, VariablesCache> pair in mapAfterTranslation) {
        IElement e = pair.Key;
        if(!fullCacheMapBefore.ContainsKey(e))
          continue;
        ((Dictionary<IElement, VariablesCache>)mapBeforeTranslation).Add(e, fullCacheMapBefore[e]);
      }
      return elementClone;
    }
    public IEnumerable<IElement> Translate(IEnumerable<IElement> elements) {
      List<IElement> result = new List<IElement>();
      if(elements == null)
        return result;
      foreach(IElement element in elements) {
        IElement clone = Translate(element);
        if(clone != null)
          result.Add(clone);
      }
      return result;
    }
    public virtual IElement Translate(IElement element, INormalizationRule rule) {
      if(element == null || rule == null)
        return element;
      IElement elementClone = CloneElementBeforeTranslate(element);
      return ApplyRuleWithMode(rule, elementClone);
    }
    public NormalizationContext Context {
      get {
        return _Context;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IElement TranslateInternal(IElement element, INormalizationRule rule) {
      if(element == null)
        return element;
      IElement elementClone = CloneElementBeforeTranslate(element);
      CleanUpFromSupportElements(elementClone);
#if !DEBUG
      try {
#endif
      elementClone = ApplyRuleWithMode(rule, elementClone);
#if !DEBUG
      } catch(Exception ex) {
        Log.SendException(ex);
      }
#endif
      return elementClone;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public List<INormalizationRule> NormalizationRules {
      get {
        return _RulesList;
      }
    }
  }
}
