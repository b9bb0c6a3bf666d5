/*
 * Holds two extract-property settings: where generated code is inserted, and whether it is wrapped
 * in parentheses. Both are stored as keys under the "General" section of a DecoupledStorage.
 * LoadFrom builds an instance and loads it. Load and Save do nothing when the storage is null, and
 * Load falls back to the defaults below for absent keys.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_Extractions
{
    public class ExtractPropertyOptions
    {
        /// <summary>
        /// These defaults are used for keys missing from storage and by ResetToDefaults.
        /// </summary>
        private static InsertCode ENUM_InsertCode_Default = InsertCode.AtCaret;
        private static bool BOOL_EmbedInParens_Default = false;

        private const string KEY_General = "General";
        private const string KEY_InsertCode = "InsertCode";
        private const string KEY_EmbedInParens = "EmbedInParens";

        private InsertCode _InsertCode;
        private bool _EmbedInParens;

        public ExtractPropertyOptions() { }

        public static ExtractPropertyOptions LoadFrom(DecoupledStorage storage)
        {
            ExtractPropertyOptions options = new ExtractPropertyOptions();
            options.Load(storage);
            return options;
        }

        public void Load(DecoupledStorage storage)
        {
            // With null storage both fields keep their current values; on a fresh instance those
            // are the enum's zero value and false.
            if (storage == null)
                return;

            this._InsertCode = (InsertCode)storage.ReadEnum(KEY_General, KEY_InsertCode, typeof(InsertCode), ENUM_InsertCode_Default);
            this._EmbedInParens = storage.ReadBoolean(KEY_General, KEY_EmbedInParens, BOOL_EmbedInParens_Default);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteEnum(KEY_General, KEY_InsertCode, _InsertCode);
            // Both keys are written under the same section and names that Load reads.
            storage.WriteEnum(KEY_General, KEY_EmbedInParens, _EmbedInParens);
        }

        public void ResetToDefaults()
        {
            this._InsertCode = ENUM_InsertCode_Default;
            this._EmbedInParens = BOOL_EmbedInParens_Default;
        }

        public static ExtractPropertyOptions Default
        {
            // Each access returns a new instance from the empty constructor, which does not call
            // ResetToDefaults, so its fields hold the enum's zero value and false.
            get { return new ExtractPropertyOptions(); }
        }

        public InsertCode InsertCode
        {
            get { return _InsertCode; }
            set
            {
                if (_InsertCode == value)
                    return;
                _InsertCode = value;
            }
        }

        public bool EmbedInParens
        {
            get { return _EmbedInParens; }
            set
            {
                if (_EmbedInParens == value)
                    return;
                _EmbedInParens = value;
            }
        }
    }
}
