using DevExpress.CodeRush.Core;

namespace ObreRio {
    /// <summary>
    /// The options page of the dynamic lists (Core\Dynamic Lists), which CoreListProviders serves from its storage.
    /// Only its storage and identity are here: the page's list editor is in no file.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptDynamicLists : OptionsPage {
        public static string GetCategory() {
            return "Core";
        }
        public static string GetPageName() {
            return "Dynamic Lists";
        }
        public static DecoupledStorage Storage {
            get {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category {
            get {
                return GetCategory();
            }
        }
        public override string PageName {
            get {
                return GetPageName();
            }
        }
    }
}
