/*
 * Named image whose XML wrapper element is called Category.
 */
namespace DevExpress.ZenmeRix.Achievements {
  public class CategoryInfo : NamedImageInfo {
    public CategoryInfo() { }
    public CategoryInfo(string name, byte[] imageData) : base(name, imageData) { }

    protected override string ItemName {
      get { return "Category"; }
    }
  }
}
