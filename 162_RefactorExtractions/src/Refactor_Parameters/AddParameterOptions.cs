/*
 * Holds a single boolean setting, UseSpecifiedType, which defaults to true. Load and Save read and
 * write it under the "General" section with the same key, so a value that is saved and then loaded
 * comes back unchanged.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Parameters
{
    public class AddParameterOptions
    {
        /// <summary>
        /// Load and Save share this key. If it is renamed, values saved under the old key are no
        /// longer read, and ReadBoolean's default of true applies.
        /// </summary>
        const string STR_UseSpecifiedType = "UseSpecifiedType";

        public AddParameterOptions()
        {
            ResetToDefaults();
        }
        private void ResetToDefaults()
        {
            _UseSpecifiedType = true;
        }
        public static AddParameterOptions LoadFrom(DecoupledStorage storage)
        {
            AddParameterOptions options = new AddParameterOptions();
            options.Load(storage);
            return options;
        }
        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves the current value in place, so LoadFrom(null) yields the
            // default of true.
            if (storage == null)
                return;
            _UseSpecifiedType = storage.ReadBoolean("General", STR_UseSpecifiedType, true);
        }
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteBoolean("General", STR_UseSpecifiedType, _UseSpecifiedType);
        }
        bool _UseSpecifiedType;
        /// <summary>
        /// Each access builds a new instance, so changes made to one Default result never reach
        /// later ones.
        /// </summary>
        public static AddParameterOptions Default
        {
            get { return new AddParameterOptions(); }
        }
        public bool UseSpecifiedType
        {
            get { return _UseSpecifiedType; }
            set
            {
                if (_UseSpecifiedType == value)
                    return;
                _UseSpecifiedType = value;
            }
        }
    }
}
