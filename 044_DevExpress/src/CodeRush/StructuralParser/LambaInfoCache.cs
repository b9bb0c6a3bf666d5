/*
 * Caches activated lambdas keyed by the pair of source anonymous method expression and delegate
 * element. Each method locks on the cache instance around its lookup or insert.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    using System;
    using System.Collections.Generic;

    class LambaInfoCache : Dictionary<Tuple<IAnonymousMethodExpression, IDelegateElement>, IAnonymousMethodExpression>,
        ILambdaActivationCache
    {
        public bool Contains(IAnonymousMethodExpression expression, IDelegateElement delegateElement)
        {
            lock (this)
            {
                // A fresh tuple is built on each call, and Tuple compares by its components, so
                // the same expression and delegate pair finds the same entry.
                Tuple<IAnonymousMethodExpression, IDelegateElement> key =
                    new Tuple<IAnonymousMethodExpression, IDelegateElement>(expression, delegateElement);
                return ContainsKey(key);
            }
        }

        public IAnonymousMethodExpression GetActivatedLambda(IAnonymousMethodExpression expression,
                                                             IDelegateElement delegateElement)
        {
            lock (this)
            {
                Tuple<IAnonymousMethodExpression, IDelegateElement> key =
                    new Tuple<IAnonymousMethodExpression, IDelegateElement>(expression, delegateElement);
                // The indexer throws KeyNotFoundException for a pair that was never added, so
                // Contains is the check to make first.
                return this[key];
            }
        }

        public void AddActivatedLambda(IAnonymousMethodExpression expression, IDelegateElement delegateElement,
                                       IAnonymousMethodExpression lambda)
        {
            lock (this)
            {
                Tuple<IAnonymousMethodExpression, IDelegateElement> key =
                    new Tuple<IAnonymousMethodExpression, IDelegateElement>(expression, delegateElement);
                // Dictionary.Add throws ArgumentException if this pair is already cached.
                Add(key, lambda);
            }
        }
    }
}
