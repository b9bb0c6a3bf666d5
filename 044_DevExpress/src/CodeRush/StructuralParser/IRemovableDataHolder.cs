/*
 * Declares a single-method contract for objects that can discard unused data.
 */
namespace DevExpress.CodeRush.StructuralParser {
  public interface IRemovableDataHolder {
    void RemoveUnusedData();
  }
}
