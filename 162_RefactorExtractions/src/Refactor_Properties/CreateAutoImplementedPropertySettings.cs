/*
 * Reads and writes one boolean option through a DecoupledStorage. LoadFrom builds an instance that
 * already holds the default and then overwrites the flag from storage, while Save writes the
 * current flag back under the same section and key. The default of false serves both as the
 * constructor's value and as the fallback when storage has no entry, so a fresh instance and one
 * loaded from empty storage agree.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_Properties {
    /// <summary>
    /// Holds the one on/off option for this refactoring, kept under the "General" section of a
    /// ZenmeRix decoupled storage.
    /// </summary>
    class CreateAutoImplementedPropertySettings {
        /// <summary>
        /// Load and Save must use the same section and key names; renaming either leaves values
        /// stored earlier unread.
        /// </summary>
        const string STR_GeneralSection = "General";
        const string STR_ConvertNotImplementedProperties = "ConvertNotImplementedProperties";

        const bool DEFAULT_ConvertNotImplementedProperties = false;

        bool convertNotImplementedProperties;

        public CreateAutoImplementedPropertySettings() {
            convertNotImplementedProperties = DEFAULT_ConvertNotImplementedProperties;
        }

        public bool ConvertNotImplementedProperties { get { return convertNotImplementedProperties; } set { convertNotImplementedProperties = value; } }


        internal static CreateAutoImplementedPropertySettings LoadFrom(DecoupledStorage storage) {
            CreateAutoImplementedPropertySettings settings = new CreateAutoImplementedPropertySettings();
            settings.Load(storage);
            return settings;
        }

        internal void Load(DecoupledStorage storage) {
            ConvertNotImplementedProperties = storage.ReadBoolean(STR_GeneralSection, STR_ConvertNotImplementedProperties, DEFAULT_ConvertNotImplementedProperties);
        }
        internal void Save(DecoupledStorage storage) {
            storage.WriteBoolean(STR_GeneralSection, STR_ConvertNotImplementedProperties, ConvertNotImplementedProperties);
        }

        internal static CreateAutoImplementedPropertySettings GetDefault() {
            return new CreateAutoImplementedPropertySettings();
        }
    }
}
