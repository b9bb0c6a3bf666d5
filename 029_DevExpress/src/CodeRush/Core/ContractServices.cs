using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The contract providers as plug-ins reach them through CodeRush.Contract: the registered ones
    /// and the ones available where the caret is.
    /// </summary>
    public sealed class ContractServices : ContentServices
    {
        public const string ExtensionName = "Contract";

        internal ContractServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Contract; }
        }

        public override IEnumerable<ContentProvider> Providers
        {
            get
            {
                PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions[ExtensionName];
                if (plugInExtensions == null)
                    yield break;
                foreach (PlugInExtension extension in plugInExtensions)
                {
                    ContentProvider provider = extension as ContentProvider;
                    if (provider != null)
                        yield return provider;
                }
            }
        }

        public IEnumerable<ContractProvider> ContractProviders
        {
            get
            {
                foreach (ContentProvider provider in Providers)
                {
                    ContractProvider contractProvider = provider as ContractProvider;
                    if (contractProvider != null)
                        yield return contractProvider;
                }
            }
        }

        public IEnumerable<ContractProvider> AvailableContractProviders
        {
            get
            {
                foreach (ContentProvider provider in GetAvailableContentProviders(false))
                {
                    ContractProvider contractProvider = provider as ContractProvider;
                    if (contractProvider != null)
                        yield return contractProvider;
                }
            }
        }
    }
}
