/*
 * Serves normalization with name resolution limited to a single code block rather than a whole
 * member or type. Every request builds a fresh SourceTreeResolver with a new resolving cache, so
 * no resolved data carries over between calls. Scope resolution runs on the given element itself.
 * Variable caches are rebuilt from the enclosing member's parameters and locals on each request,
 * and reference searches run on a fresh resolver with the project cache off.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    /// <summary>
    /// This class is used when we only need to nomralize a code block, not a whole element.
    /// By using the Block resolver provider we can avoid analyzing the entire member the
    /// selection belongs to.
    /// </summary>
    public class BlockNormalizationResolverProvider : INormalizationResolverProvider
    {
        ISourceTreeResolver _CachedResolver;

        public BlockNormalizationResolverProvider ()
        {
        }

        /// <summary>
        /// Precondition: element is not null, since the fallback branch dereferences it. A member
        /// element other than a local declaration is its own key; anything else maps to its
        /// enclosing method, property or event.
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
                // Climbs one level further when the found member sits directly under a property or
                // event, so code in different accessors of one property shares one key.
                if (memberKey.Parent is IPropertyElement || memberKey.Parent is IEventElement)
                    memberKey = memberKey.Parent;
            }
            return memberKey;
        }

        /// <summary>
        /// Returns a new resolver on every call, each with its own resolving cache.
        /// </summary>
        public ISourceTreeResolver RequestResolver()
        {
            var resolver = new SourceTreeResolver();
            var resolvingCache = SourceModelUtils.CreateResolvingCache();
            resolver.SetResolvingCache(resolvingCache);
            // Cache
            _CachedResolver = resolver;
            return _CachedResolver;
        }
        
        public ScopeResolveResult RequestResolvedScope(IElement element)
        {
            if (element == null)
                return null;

            IElementFilter elementFilter = new ReferenceExpressionBaseFilter();
            ScopeReferencesResolver scopeResolver = new ScopeReferencesResolver(elementFilter, ScopeReferencesFlags.ResolveTypes);
            bool isLiteElement = false;
            // The flag tells the scope resolver whether the element is a LiteElement; only the
            // element passed in is resolved, not its parent type.
            if (element is LiteElement)
                isLiteElement = true;
            ISourceTreeResolver externalResolver = RequestResolver();
            var resolvedScope = scopeResolver.Resolve(element, isLiteElement, externalResolver);

            return resolvedScope;
        }

        public VariablesCache BuildVariablesCache(IElement memberScope)
        {
            if (memberScope == null)
                return null;

            ISourceTreeResolver externalResolver = RequestResolver();
            // The as-cast gives null when the resolving cache is some other type, and the sibling
            // helper clearing is then skipped.
            ResolvingCache rCache = externalResolver.GetResolvingCache() as ResolvingCache;
            if (rCache != null)
                rCache.ClearSiblingHelperCache(memberScope);

            var variables = NormalizationUtils.GetParamsAndLocals(memberScope);
            var variablesList = NormalizationUtils.ConvertToList<IBaseVariable>(variables);
            return new VariablesCache(this, memberScope, variablesList);
        }

        /// <summary>
        /// Returns null for a null element, and also when the element has no enclosing member,
        /// because BuildVariablesCache returns null for a null key; nothing is kept, so each call
        /// gathers the variables anew.
        /// </summary>
        public VariablesCache RequestVariablesCache(IElement element)
        {
            if (element == null)
                return null;

            IElement memberKey = GetMemberKey(element);
            return BuildVariablesCache(memberKey);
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
            // Passes -1 where the caller gives no count; GetFirstReference passes 1.
            return GetReferences(scope, local, -1);
        }

        public IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local, int count)
        {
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
                // No map is kept here, so the property yields null rather than an empty sequence,
                // and enumerating it needs a null check.
                return null; 
            }
        }
    }
}
