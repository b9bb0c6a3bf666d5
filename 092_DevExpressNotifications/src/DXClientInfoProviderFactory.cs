/*
 * Hands out the provider that looks up the client in a separate, throwaway AppDomain instead of
 * the caller's domain.
 */
namespace DevExpress.Notifications {
    public class DXClientInfoProviderFactory : IClientInfoProviderFactory {
        #region IClientInfoProviderFactory Members
        public IClientInfoProvider CreateClientInfoProvider() {
            return new DomainBasedClientInfoProvider();
        }
        #endregion
    }
}
