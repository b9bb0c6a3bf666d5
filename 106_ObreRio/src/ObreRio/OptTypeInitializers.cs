using DevExpress.CodeRush.Core;

namespace ObreRio {
    /// <summary>
    /// The options page of the type initializers (Editor\Code Modification\Type Initializers, where the core's
    /// type initializer services read them), which CoreTypeInitializersProvider serves per language.
    /// Only its storage and identity are here: the page's editor is in no file.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptTypeInitializers : OptionsPage {
        public static string GetCategory() {
            return @"Editor\Code Modification";
        }
        public static string GetPageName() {
            return "Type Initializers";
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
