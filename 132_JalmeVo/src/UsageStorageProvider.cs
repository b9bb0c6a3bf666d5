/*
 * Exposes the usage history options storage, category Editor\Refactoring and name Usage History,
 * fetched from CodeRush Options on every read of Storage.
 */
using DevExpress.CodeRush.Core;

namespace JalmeVo {
    public sealed class UsageStorageProvider {
        UsageStorageProvider() { }

        static string Catergory {
            get { return @"Editor\Refactoring"; }
        }

        static string Name {
            get { return @"Usage History"; }
        }

        public static DecoupledStorage Storage {
            get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(Catergory, Name); }
        }
    }
}
