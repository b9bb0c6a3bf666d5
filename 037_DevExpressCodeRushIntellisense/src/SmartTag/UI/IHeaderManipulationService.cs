/*
 * Sets a header to a given width or clears that width again.
 */
namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public interface IHeaderManipulationService {
        void SetHeaderWidth(double width);
        void ClearHeaderWidth();
    }
}
