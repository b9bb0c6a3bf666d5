/*
 * Lets other code read and set an IsSelected flag on an item.
 */
namespace DevExpress.CodeRush.Intellisense.UI {
    public interface IHasIsSelectedProperty {
        bool IsSelected { get; set; }
    }
}
