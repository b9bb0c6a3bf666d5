/*
 * Stores one TypeInitializersCollection per language under the type-initializer options category
 * and page, creating a fresh collection whenever a new language item is needed.
 */
using DevExpress.CodeRush.Core;

namespace ObreRio {
    public class TypeInitializersLanguages : LanguageStorage {
        public TypeInitializersLanguages()
            : base(OptTypeInitializers.GetCategory(), OptTypeInitializers.GetPageName()) {
        }
        protected override object NewItem() {
            return new TypeInitializersCollection();
        }
        /// <summary>
        /// Hides the base indexer so that callers get the typed collection.
        /// </summary>
        public new TypeInitializersCollection this[string languageID] { get { return (TypeInitializersCollection)GetValue(languageID); } }
    }
}
