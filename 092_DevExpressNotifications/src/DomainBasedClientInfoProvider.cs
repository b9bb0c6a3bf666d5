/*
 * Reads the current client inside a temporary AppDomain, so assemblies loaded by reflection during
 * the lookup can be unloaded afterwards. DomainBasedClientInfoProvider first checks the registry
 * permission, then starts a uniquely named domain, creates DomainClientInfoProviderImpl there
 * through a proxy, and calls it. The ClientInfo comes back serialized by value. Any exception is
 * logged and yields null, and the helper is always stopped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.Notifications {
    public class DomainClientInfoProviderImpl : MarshalByRefObject {
        public ClientInfo GetCurrentClient() {
            DXClientInfoProvider provider = new DXClientInfoProvider();
            return provider.GetCurrentClient();
        }
    }

    public class DomainBasedClientInfoProvider : IClientInfoProvider {
        const string StrDXClientAppDomain = "DXClientAppDomain";
        List<Assembly> GetAssemblies() {
            List<Assembly> list = new List<Assembly>();
            // Both entries may be the same assembly; the duplicate is harmless because lookup
            // stops at the first match.
            list.Add(Assembly.GetExecutingAssembly());
            Assembly assembly = typeof(ClientInfo).Assembly;
            list.Add(assembly);
            return list;
        }
        ClientInfo GetCurrentClientUsingSeparateDomain() {
            ClientInfo client = null;
            AppDomainHelper helper = null;
            try {

                // "B" formats the Guid inside braces, so each call gets a distinct domain name.
                string domainName = StrDXClientAppDomain + Guid.NewGuid().ToString("B");

                helper = new AppDomainHelper();
                helper.Start(domainName, GetAssemblies());
                DomainClientInfoProviderImpl impl = helper.CreateInstanceAndUnwrap<DomainClientInfoProviderImpl>();
                // Runs in the child domain; a null proxy would throw here, and the catch would log
                // it.
                client = impl.GetCurrentClient();
            }
            catch(Exception e) {
                Log.SendException(e);
            }
            finally {
                if(helper != null)
                    helper.Stop();
            }
            return client;
        }
        #region IClientInfoProvider Members
        public ClientInfo GetCurrentClient() {
            // Checked first, so no domain is created when identity use is off.
            if(!DXClientInfoProvider.CanUseClientInfo())
                return null;
            return GetCurrentClientUsingSeparateDomain();
        }
        #endregion
    }
}
