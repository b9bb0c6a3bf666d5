/*
 * Finds and loads the data assembly of the latest installed version through the real registry,
 * building fresh helpers on each call; gives null when no file is found or loading fails.
 */
using System.Reflection;
using Microsoft.Win32;

namespace DevExpress.Notifications {
    public class DXDataAssemblyLoader {
        public Assembly LoadDataAssembly() {
            IRegistryService registry = new RegistryServiceImpl();
            DXProducts products = new DXProducts(registry);
            return products.LoadDataAssembly();
        }
    }
}
