/*
 * Objects that load and save themselves through a DecoupledStorage.
 */
namespace DevExpress.CodeRush.Core {
  public interface IStorable {
    void Load(DecoupledStorage storage);
    void Save(DecoupledStorage storage);
  }
}
