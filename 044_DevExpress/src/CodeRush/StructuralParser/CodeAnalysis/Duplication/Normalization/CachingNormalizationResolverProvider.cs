/*
 * Supplies normalization with resolved scopes and variable caches, keeping each in a dictionary so
 * repeated requests for the same type or member reuse earlier work. Scope results are keyed by an
 * element's parent type and resolved for that whole type; variable caches are keyed by the
 * enclosing method, property or event. Resolvers themselves are not reused: each request builds a
 * fresh one with its own resolving cache. Cache entries are never removed or refreshed for the
 * life of the provider.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    /// <summary>
    /// This class caches the resolved scopes for classes and variables for methods during the normalization.
    /// </summary>
    public class CachingNormalizationResolverProvider : INormalizationResolverProvider
    {
        ISourceTreeResolver _CachedResolver;
        Dictionary<IElement, ScopeResolveResult> _ResolvedScopeCache;
        Dictionary<IElement, VariablesCache> _VariablesCacheMap;

        public CachingNormalizationResolverProvider ()
        {
            _ResolvedScopeCache = new Dictionary<IElement, ScopeResolveResult>();
         _VariablesCacheMap  = new Dictionary<IElement, VariablesCache>();
      }

        IElement GetTypeKey(IElement element)
        {
            if (element == null)
                return null;
            return element.ParentType;
        }

        /// <summary>
        /// Precondition: element is not null. Members other than local declarations key themselves;
        /// other elements key their enclosing method, property or event, lifted to the property or
        /// event when the member sits directly under one.
        /// </summary>
        IElement GetMemberKey(IElement element)
        {
            IElement memberKey = null;
            if ((element is IMemberElement) && !(element is ILocalDeclaration))
                memberKey = element;
            else
                memberKey = element.ParentMethodOrPropertyOrEvent;
            // Get to the container
            if (memberKey != null)
            {
                if (memberKey.Parent is IPropertyElement || memberKey.Parent is IEventElement)
                    memberKey = memberKey.Parent;
            }
            return memberKey;
        }
        
        public ISourceTreeResolver RequestResolver()
        {
            var resolver = new SourceTreeResolver();
            var resolvingCache = SourceModelUtils.CreateResolvingCache();
            resolver.SetResolvingCache(resolvingCache);
            // Cache 
           _CachedResolver = resolver;
            return _CachedResolver; 
        }

        public VariablesCache RequestVariablesCache(IElement element)
        {
            if (element == null)
                return null;

            IElement memberKey = GetMemberKey(element);
            // Elements outside any member get null and leave the map untouched.
            if (memberKey == null)
                return null;

            VariablesCache cache; 
            if (_VariablesCacheMap.TryGetValue(memberKey, out cache))
                return cache;

            cache = BuildVariablesCache(memberKey);
            // Only non-null caches are stored; a later request for any element of the same member,
            // say a second statement in one method, returns this same instance.
            if (memberKey != null && cache != null)
                _VariablesCacheMap.Add(memberKey, cache);

            return cache;
        }

        public VariablesCache BuildVariablesCache(IElement memberScope)
        {
            if (memberScope == null)
                return null;

           var variables = NormalizationUtils.GetParamsAndLocals(memberScope); 
            var variablesList = NormalizationUtils.ConvertToList<IBaseVariable>(variables); 
            return new VariablesCache(this, memberScope, variablesList);  
        }

        public ScopeResolveResult RequestResolvedScope(IElement element)
        {
            if (element == null)
                return null;

            IElement typeKey = GetTypeKey(element);
            // Elements with no parent type get null and nothing is resolved.
            if (typeKey == null)
                return null;

            ScopeResolveResult resolvedScope;   
            if (_ResolvedScopeCache.TryGetValue(typeKey, out resolvedScope))
                return resolvedScope; 

            IElementFilter elementFilter = new ReferenceExpressionBaseFilter();
            ScopeReferencesResolver scopeResolver = new ScopeReferencesResolver(elementFilter, ScopeReferencesFlags.ResolveTypes);
            ISourceTreeResolver externalResolver = RequestResolver();
            // Resolves the whole type, not the element, and stores the result even if it is null;
            // for example, the first element requested in class C triggers the resolve, and every
            // later element of C gets the stored result.
            resolvedScope = scopeResolver.Resolve(typeKey, false, externalResolver);
            //cache
            _ResolvedScopeCache.Add(typeKey, resolvedScope);

            return resolvedScope;
        }

        public IElement GetFirstDeclaration(IExpression expr)
        {
            ISourceTreeResolver externalResolver = RequestResolver();
            return externalResolver.FindFirstDeclaration(expr);
            
        }
        public IElement GetFirstReference(IElement scope, IBaseVariable variable)
        {
            IEnumerable<IElement> references = GetReferences(scope, variable, 1);
            return NormalizationUtils.FirstOrDefault(references); 
        }
        
        public IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local)
        {
            return GetReferences(scope, local, -1);
        }

        public IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local, int count)
        {
            // A fresh resolver is built for each search; a count of 1 comes from GetFirstReference
            // and -1 from the two-argument overload.
            ISourceTreeResolver resolver = RequestResolver();
            ReferenceSearcher fs = new ReferenceSearcher(resolver);
         fs.UseFilters = false;
         fs.UseProjectCache = false;
         fs.CheckReferenceLocation = false;
         fs.UsesExternalResolver = true;
         return fs.FindLiteReferences(scope, local, count); 
      }

        public IEnumerable<KeyValuePair<IElement, VariablesCache>> VariablesCacheMap
        {
            get
            {
                // Exposes the live dictionary, so callers see entries added later, and adding
                // entries while it is being enumerated throws.
                return _VariablesCacheMap; 
            }
        }
    }
}
