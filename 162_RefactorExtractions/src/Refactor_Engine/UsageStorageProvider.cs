/*
 * Gives static access to the CodeRush options storage named Usage History under
 * Editor\Refactoring. Each access calls GetStorage again, and the private constructor prevents
 * instances.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Engine {
    public sealed class UsageStorageProvider {
        private UsageStorageProvider() {
        }
        static string Catergory { get { return @"Editor\Refactoring"; } }
        static string Name { get { return @"Usage History"; } }
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(Catergory, Name); } }
    }
}
