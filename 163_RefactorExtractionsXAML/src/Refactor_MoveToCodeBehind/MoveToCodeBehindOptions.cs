/*
 * Holds one persisted setting, the coding language, which defaults to C#, and reads and writes it
 * in a DecoupledStorage under the "General" section. The constructor resets to defaults, so both
 * LoadFrom and Default start from C#. Load then overwrites that value from storage. Load and Save
 * do nothing when the storage is null, which leaves the current value as it was.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_MoveToCodeBehind {
    public class MoveToCodeBehindOptions
    {
        private const CodingLanguages ENUM_CodingLanguageDefault = CodingLanguages.CSharp;
        #region Constructors
        public MoveToCodeBehindOptions()
        {
            ResetToDefaults();
        }
        #endregion


        #region Save, Default and Load methods
        void ResetToDefaults()
        {
            _CodingLanguage = CodingLanguages.CSharp;
        }
        public static MoveToCodeBehindOptions LoadFrom(DecoupledStorage storage)
        {
            MoveToCodeBehindOptions options = new MoveToCodeBehindOptions();
            options.Load(storage);
            return options;
        }
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            // ReadEnum returns an object, hence the cast; CSharp is the fallback passed in for
            // when no value is stored.
            _CodingLanguage = (CodingLanguages)storage.ReadEnum("General", "CodingLanguages", typeof(CodingLanguages), CodingLanguages.CSharp);
        }
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteEnum("General", "CodingLanguages", _CodingLanguage);
        }
        #endregion

        /// <summary>
        /// Each access builds a new instance, so changing the returned object never affects another
        /// caller's copy.
        /// </summary>
        public static MoveToCodeBehindOptions Default
        {
            get { return new MoveToCodeBehindOptions(); }
        }

        #region OptionsPersister members
        CodingLanguages _CodingLanguage;
        public CodingLanguages CodingLanguage
        {
            get { return _CodingLanguage; }
            set
            {
                if (_CodingLanguage == value)
                    return;
                _CodingLanguage = value;
            }
        }
        #endregion
    }
}
