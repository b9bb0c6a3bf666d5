/*
 * Finds sharing providers among the plug-in extensions registered under "Sharing".
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core.Sharing
{
    public class SharingServices : Service
    {
        const string ExtensionName = "Sharing";

        protected internal override String Name
        {
            get { return ExtensionName; }
        }

        public SharingProvider FindProvider(string providerName)
        {
            SharingProvider[] providers = Providers;
            if (providers == null)
                return null;
            // Matching is case-sensitive because ignoreCase is false, and the first provider whose
            // ProviderName matches wins; the method returns null when none matches.
            foreach (SharingProvider provider in providers)
                if (string.Compare(provider.ProviderName, providerName, false) == 0)
                    return provider;
            return null;
        }

        public SharingProvider[] Providers
        {
            get
            {
                // Each read copies the registered extensions into a new array, so changing the
                // returned array does not affect the registered list.
                var extensions = CodeRush.PlugInExtensions[ExtensionName];
                var interfaces = new SharingProvider[extensions.Length];
                extensions.CopyTo(interfaces, 0);
                return interfaces;
            }
        }
    }
}
