/*
 * Image-and-text item type held by CategoryList and converted to and from CategoryInfo.
 */
namespace DevExpress.CodeRush.WPFUserControls {
    public class CategoryItem : ImageTextItem {
        public CategoryItem() {
        }
    }
}
