/*
 * Offers one call that clears a grid's column definitions.
 */
namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public interface IGridManipulationService {
        void ClearGridColumnDefinitions();
    }
}
