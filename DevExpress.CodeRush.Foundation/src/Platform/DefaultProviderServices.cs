using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// A service over the providers its composition imports (GetImportedProviders): it finds one by its name
	/// and the language it serves, a provider of the very language before one that serves any.
	/// </summary>
	public abstract class DefaultProviderServices<T> : IService where T : class, IProvider {
		public abstract string Name { get; }
		public abstract IEnumerable<T> GetImportedProviders();

		public virtual void InitializeService() {
		}
		public virtual void FinalizeService() {
		}
		public virtual void ServicesInitialized() {
		}
		public virtual void ServicesFinalized() {
		}

		/// <summary>The provider of that name for the language; null when none serves it.</summary>
		public T GetProvider(string name, string language) {
			IEnumerable<T> named = (GetImportedProviders() ?? Enumerable.Empty<T>()).Where(p => String.Equals(p.Name, name, StringComparison.Ordinal));
			return named.FirstOrDefault(p => p.Language == language) ?? named.FirstOrDefault(p => p.Language == null);
		}
	}
}
