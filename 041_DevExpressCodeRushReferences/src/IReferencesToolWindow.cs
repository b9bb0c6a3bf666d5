/*
 * Contract for a references window that can start searches.
 */
namespace DevExpress.CodeRush.References {
    public interface IReferencesToolWindow {
        void SearchAllReferences();
        void SearchAllReferencesInNewTab();
        bool HasLocations { get; }
    }
}
