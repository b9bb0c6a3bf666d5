/*
 * Combines the caching host, the background task host and the options provider into one interface.
 * It adds the target framework moniker, a scanning-in-progress flag, and import items looked up by
 * type name.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;

namespace CR_ImportNamespace {
    public interface IImportNamespace : ICachingServiceHost, IBackgroundTaskServiceHost, IImportNamespaceOptionsProvider {
        string TargetFrameworkMoniker { get; }
        bool ScanningInProgress { get; }
        IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(string typeName);
    }
}
