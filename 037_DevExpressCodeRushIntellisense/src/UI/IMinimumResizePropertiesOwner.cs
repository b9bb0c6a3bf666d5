/*
 * Holds settable minimum and maximum widths and heights that limit resizing.
 */
namespace DevExpress.CodeRush.Intellisense.UI {
    public interface IMinimumResizePropertiesOwner {
        double MinimumWidth { get; set; }
        double MinimumHeight { get; set; }
        double MaximumHeight { get; set; }
        double MaximumWidth { get; set; }
    }
}
