/*
 * Caches debugger variables per debug scope, each scope holding a set deduplicated by name span.
 * GetActiveInfo creates the scope's set if needed, lets the subclass fill it from the active
 * scope, and returns the members the subclass accepts, copying in values from previous variables
 * at the same span. GetInfo only reads an existing set and never fills it. Clear disposes a
 * scope's variables and removes the set.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	internal abstract class VariablesCacheBase<TVariable, TVariableInfo>
		where TVariable : Variable<TVariableInfo>
		where TVariableInfo : VariableInfo {

		/// <summary>
		/// Two variables are equal when their name spans match, so a refill does not duplicate a
		/// variable already cached at that span.
		/// </summary>
		class DebugLocalInfoComparer :
			IEqualityComparer<TVariable> {

			public bool Equals(TVariable x, TVariable y) {
				if(x == null && y == null)
					return true;
				if(x == null || y == null)
					return false;
				if(object.ReferenceEquals(x, y))
					return true;
				return x.NameSpan == y.NameSpan;
			}
			/// <summary>
			/// Variables with the same name share a bucket, and Equals then tells them apart by
			/// name span.
			/// </summary>
			public int GetHashCode(TVariable obj) {
				return obj.Name.GetHashCode();
			}
		}

		static readonly IEqualityComparer<TVariable> comparer = new DebugLocalInfoComparer();

		readonly Dictionary<IDebugScope, HashSet<TVariable>> cache;
		/// <summary>
		/// A single completed task is returned for a null context, a null scope or an uncached
		/// scope.
		/// </summary>
		readonly Task<IEnumerable<TVariable>> emptyVariablesTask = Task.FromResult(Enumerable.Empty<TVariable>());

		public VariablesCacheBase() {
			this.cache = new Dictionary<IDebugScope, HashSet<TVariable>>();
		}

		#region non-public
		protected abstract Task FillFromActiveScope(HashSet<TVariable> result, IDebuggerContext context);
		protected abstract bool AcceptsVariable(TVariable info, IDebuggerContext context);
		#endregion
		public Task<IEnumerable<TVariable>> GetInfo(IDebuggerContext context) {
			if(context == null)
				return emptyVariablesTask;
			IDebugScope scope = context.Scope;
			if(scope == null)
				return emptyVariablesTask;
			HashSet<TVariable> result;
			// The cached set itself is returned, so later fills of the same scope appear through
			// this result.
			if(cache.TryGetValue(scope, out result))
				return Task.FromResult((IEnumerable<TVariable>)result);
			return emptyVariablesTask;
		}
		public Task<IEnumerable<TVariable>> GetActiveInfo(IDebuggerContext context) {
			return GetActiveInfoCore(context, null);
		}
		public Task<IEnumerable<TVariable>> GetActiveInfo(IDebuggerContext context, IEnumerable<TVariable> previousInfos) {
			return GetActiveInfoCore(context, previousInfos);
		}
		public void Clear(IDebugScope scope) {
			if(scope == null)
				return;
			HashSet<TVariable> infos;
			if(cache.TryGetValue(scope, out infos)) {
				foreach(TVariable item in infos)
					item.Dispose();
				// The disposed variables leave the cache with their set; the next active request
				// for this scope starts from an empty set.
				cache.Remove(scope);
			}
		}
		async Task<IEnumerable<TVariable>> GetActiveInfoCore(IDebuggerContext context, IEnumerable<TVariable> previousInfos) {
			if(context == null)
				return Enumerable.Empty<TVariable>();

			IDebugScope scope = context.Scope;
			if(scope == null)
				return Enumerable.Empty<TVariable>();

			HashSet<TVariable> cached;
			// The first request for a scope registers an empty set before filling, so the subclass
			// always receives a set.
			if(!cache.TryGetValue(scope, out cached)) {
				cached = new HashSet<TVariable>(comparer);
				cache.Add(scope, cached);
			}

			// The subclass fills the cached set in place, so anything it adds stays for later
			// calls.
			await FillFromActiveScope((HashSet<TVariable>)cached, context).ConfigureAwait(false);

			var result = new List<TVariable>();
			foreach(TVariable debugVariable in cached) {
				if(AcceptsVariable(debugVariable, context)) {
					Variable<TVariableInfo> info = null;
					if(previousInfos != null)
						info = (Variable<TVariableInfo>)previousInfos.FirstOrDefault(previous => previous.Span == debugVariable.Span);
					if(info != null)
						debugVariable.CopyValueFrom(info);
					result.Add(debugVariable);
				}
			}
			return result;
		}
	}
}
