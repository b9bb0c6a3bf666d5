/*
 * Caches debugger locals per scope. Subclasses fill a per-scope set and decide which entries are
 * active, while this base keeps the sets, filters them and carries values over from a previous
 * snapshot. Entries live until Clear disposes them for their scope. GetInfo only reads the cache;
 * GetActiveInfo creates and refills it.
 */
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
	abstract class VariablesCacheBase
	{
		/// <summary>
		/// Equals compares NameRange but GetHashCode uses Name, so the set treats two entries as
		/// one only when both agree.
		/// </summary>
		private class DebugLocalInfoComparer : IEqualityComparer<DebugLocalInfo>
		{
			#region IEqualityComparer<DebugLocalInfo> Members

			public bool Equals(DebugLocalInfo x, DebugLocalInfo y)
			{
				if (x == null && y == null)
					return true;
				if (x == null || y == null)
					return false;
				if (x == y)
					return true;
				// For while the names of the variables are unique
				// and this saves me from recalculation of variable source
				// range each time the variable is read.
				return x.NameRange == y.NameRange;
			}

			public int GetHashCode(DebugLocalInfo obj)
			{
				return obj.Name.GetHashCode();
			}

			#endregion IEqualityComparer<DebugLocalInfo> Members
		}

		private static IEqualityComparer<DebugLocalInfo> _Comparer = new DebugLocalInfoComparer();
		private readonly Dictionary<IDebugScope, HashSet<DebugLocalInfo>> _Cache;

		protected abstract void FillFromActiveScope(HashSet<DebugLocalInfo> result, IDebuggerContext context);
		protected abstract bool AcceptsInfo(DebugLocalInfo info, IDebuggerContext context);

		public VariablesCacheBase()
		{
			_Cache = new Dictionary<IDebugScope, HashSet<DebugLocalInfo>>();
		}

		/// <summary>
		/// Returns the live set for the scope without refilling it, or an empty sequence when the
		/// context, the scope or the cached set is missing.
		/// </summary>
		public IEnumerable<DebugLocalInfo> GetInfo(IDebuggerContext context)
		{
			if (context == null)
				return Enumerable.Empty<DebugLocalInfo>();
			IDebugScope scope = context.Scope;
			if (scope == null)
				return Enumerable.Empty<DebugLocalInfo>();

			HashSet<DebugLocalInfo> resultSet;
			if (_Cache.TryGetValue(scope, out resultSet))
				return resultSet;

			return Enumerable.Empty<DebugLocalInfo>();
		}

		public IEnumerable<DebugLocalInfo> GetActiveInfo(IDebuggerContext context)
		{
			return GetActiveInfoCore(context, null);
		}

		public IEnumerable<DebugLocalInfo> GetActiveInfo(IDebuggerContext context, IEnumerable<DebugLocalInfo> previousLocalInfos)
		{
			return GetActiveInfoCore(context, previousLocalInfos);
		}

		/// <summary>
		/// Disposes every cached entry of the scope before dropping the set, so infos handed out
		/// earlier for that scope are disposed too.
		/// </summary>
		public void Clear(IDebugScope scope)
		{
			if (scope == null)
				return;
			HashSet<DebugLocalInfo> resultSet;
			if (_Cache.TryGetValue(scope, out resultSet))
			{
				foreach (DebugLocalInfo info in resultSet)
					info.Dispose();
				_Cache.Remove(scope);
			}
		}

		private IEnumerable<DebugLocalInfo> GetActiveInfoCore(IDebuggerContext context, IEnumerable<DebugLocalInfo> previousInfos)
		{
			if (context == null)
				return Enumerable.Empty<DebugLocalInfo>();
			IDebugScope scope = context.Scope;
			if (scope == null)
				return Enumerable.Empty<DebugLocalInfo>();

			HashSet<DebugLocalInfo> resultSet;
			if (!_Cache.TryGetValue(scope, out resultSet))
			{
				resultSet = new HashSet<DebugLocalInfo>(_Comparer);
				_Cache.Add(scope, resultSet);
			}
			// The subclass adds into the same set on every call, so entries from earlier calls
			// remain and duplicates collapse through the comparer.
			FillFromActiveScope(resultSet, context);
			List<DebugLocalInfo> infos = new List<DebugLocalInfo>();
			foreach (DebugLocalInfo info in resultSet)
				if (AcceptsInfo(info, context))
				{
					DebugLocalInfo previousInfo = null;
					if (previousInfos != null)
						previousInfo = previousInfos.FirstOrDefault(i => i.Range == info.Range);
					if (previousInfo != null)
						info.CopyValueFrom(previousInfo);
					infos.Add(info);
				}
			return infos;
		}
	}
}
