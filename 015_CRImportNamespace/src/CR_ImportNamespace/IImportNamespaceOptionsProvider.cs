/*
 * Declares a provider that exposes ImportNamespaceOptions through its Options property.
 */
namespace CR_ImportNamespace {
    public interface IImportNamespaceOptionsProvider {
        ImportNamespaceOptions Options { get; }
    }
}
