/*
 * Contract for highlighting references and stepping between them.
 */
namespace DevExpress.CodeRush.References {
    public interface INextReferenceEngine {
        bool CanNavigate();
        bool HighlightReferences();
        bool TabToNextReference();
        bool TabToPreviousReference();
    }
}
