/*
 * Holds IntelliSense-related preference flags and stores them under the "Preferences" section of a
 * storage page found through the host's options system. The constructor resets every flag to its
 * default. Load builds a fresh instance and overlays whatever the storage holds, and SaveTo writes
 * the same keys back. CopyFrom copies all flags between instances. Each flag lives in a private
 * field behind a property, and keys, defaults, fields and properties are listed in the same order.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public class IntellisenseOptions
    {
        #region NAMED
        /// <summary>
        /// Section and key names; LoadFrom and SaveTo pair each key with one field. The three XAML
        /// keys begin with "AlwaysActivate" while the fields and properties begin with "Activate",
        /// so trace stored values by key name.
        /// </summary>
        private const string STR_Preferences = "Preferences";
        private const string STR_IntellisenseFeaturesEnabled = "IntellisenseFeaturesEnabled";
        private const string STR_SupressIntellisenseDot = "SupressIntellisenseDot";
        private const string STR_SuppressTemplateExpansion = "SuppressTemplateExpansion";
        private const string STR_AddMethodCallParentheses = "AddMethodCallParentheses";
        private const string STR_AlwaysActivateDxTabInXAMLforVS2010 = "AlwaysActivateDxTabInXAMLforVS2010";
		private const string STR_AlwaysActivateDxTabInXAMLforVS2012 = "AlwaysActivateDxTabInXAMLforVS2012";
        private const string STR_AlwaysActivateDxTabInXAMLforVS2013andLater = "AlwaysActivateDxTabInXAMLforVS2013andLater";
		#endregion

        #region INIT VALUES
        /// <summary>
        /// Defaults used by ResetToDefaults and as fallbacks in LoadFrom. The VS2010 and VS2012
        /// flags default to true and the VS2013-and-later flag to false.
        /// </summary>
        private const bool BOOL_IntellisenseFeaturesEnabledDefault = true;
        private const bool BOOL_SupressIntellisenseDotDefault = false;
        private const bool BOOL_SuppressTemplateExpansion = false;
        private const bool BOOL_AddMethodCallParentheses = false;
        private const bool BOOL_AlwaysActivateDxTabInXAMLforVS2010 = true;
        private const bool BOOL_AlwaysActivateDxTabInXAMLforVS2012 = true;
		private const bool BOOL_AlwaysActivateDxTabInXAMLforVS2013andLater = false;
		#endregion

        #region VARIABLES
        private bool _IntellisenseFeaturesEnabled;
        private bool _SupressIntellisenseDot;
        private bool _SuppressTemplateExpansion;
        private bool _AddMethodCallParentheses;
        private bool _ActivateDxTabInXAMLforVS2010;
        private bool _ActivateDxTabInXAMLforVS2012;
        private bool _ActivateDxTabInXAMLforVS2013andLater;
        #endregion

        /// <summary>
        /// Category and page name together locate this page's storage; Storage and
        /// OptionPageFullName are both built from them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string GetCategory()
        {
            return "Compatibility";
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string GetPageName()
        {
            return "IntelliSense";
        }
        public IntellisenseOptions()
        {
            this.ResetToDefaults();
        }
        /// <summary>
        /// Always returns an instance; with a null storage it keeps the defaults set by the
        /// constructor.
        /// </summary>
        public static IntellisenseOptions Load(DecoupledStorage storage)
        {
            IntellisenseOptions options = new IntellisenseOptions();
            options.LoadFrom(storage);
            return options;
        }
        /// <summary>
        /// Writes the fields directly, bypassing the property setters.
        /// </summary>
        public void ResetToDefaults()
        {
            _IntellisenseFeaturesEnabled = BOOL_IntellisenseFeaturesEnabledDefault;
            _SupressIntellisenseDot = BOOL_SupressIntellisenseDotDefault;
            _SuppressTemplateExpansion = BOOL_SuppressTemplateExpansion;
            _AddMethodCallParentheses = BOOL_AddMethodCallParentheses;
            _ActivateDxTabInXAMLforVS2010 = BOOL_AlwaysActivateDxTabInXAMLforVS2010;
            _ActivateDxTabInXAMLforVS2012 = BOOL_AlwaysActivateDxTabInXAMLforVS2012;
            _ActivateDxTabInXAMLforVS2013andLater = BOOL_AlwaysActivateDxTabInXAMLforVS2013andLater;
        }
        /// <summary>
        /// Each absent key falls back to its default constant, so afterwards every flag holds
        /// either the stored value or the default, never a value left from before. A null storage
        /// instead leaves all flags unchanged.
        /// </summary>
        public void LoadFrom(DecoupledStorage storage)
        {
            if (storage == null)
            {
                return;
            }

            _IntellisenseFeaturesEnabled = storage.ReadBoolean(STR_Preferences, STR_IntellisenseFeaturesEnabled, BOOL_IntellisenseFeaturesEnabledDefault);
            _SupressIntellisenseDot = storage.ReadBoolean(STR_Preferences, STR_SupressIntellisenseDot, BOOL_SupressIntellisenseDotDefault);
            _SuppressTemplateExpansion = storage.ReadBoolean(STR_Preferences, STR_SuppressTemplateExpansion, BOOL_SuppressTemplateExpansion);
            _AddMethodCallParentheses = storage.ReadBoolean(STR_Preferences, STR_AddMethodCallParentheses, BOOL_AddMethodCallParentheses);
            _ActivateDxTabInXAMLforVS2010 = storage.ReadBoolean(STR_Preferences, STR_AlwaysActivateDxTabInXAMLforVS2010, BOOL_AlwaysActivateDxTabInXAMLforVS2010);
            _ActivateDxTabInXAMLforVS2012 = storage.ReadBoolean(STR_Preferences, STR_AlwaysActivateDxTabInXAMLforVS2012, BOOL_AlwaysActivateDxTabInXAMLforVS2012);
            _ActivateDxTabInXAMLforVS2013andLater = storage.ReadBoolean(STR_Preferences, STR_AlwaysActivateDxTabInXAMLforVS2013andLater, BOOL_AlwaysActivateDxTabInXAMLforVS2013andLater);
        }
        /// <summary>
        /// Writes all seven flags under their key names; a null storage writes nothing.
        /// </summary>
        public void SaveTo(DecoupledStorage storage)
        {
            if (storage == null)
            {
                return;
            }

            storage.WriteBoolean(STR_Preferences, STR_IntellisenseFeaturesEnabled, _IntellisenseFeaturesEnabled);
            storage.WriteBoolean(STR_Preferences, STR_SupressIntellisenseDot, _SupressIntellisenseDot);
            storage.WriteBoolean(STR_Preferences, STR_SuppressTemplateExpansion, _SuppressTemplateExpansion);
            storage.WriteBoolean(STR_Preferences, STR_AddMethodCallParentheses, _AddMethodCallParentheses);
            storage.WriteBoolean(STR_Preferences, STR_AlwaysActivateDxTabInXAMLforVS2010, _ActivateDxTabInXAMLforVS2010);
            storage.WriteBoolean(STR_Preferences, STR_AlwaysActivateDxTabInXAMLforVS2012, _ActivateDxTabInXAMLforVS2012);
            storage.WriteBoolean(STR_Preferences, STR_AlwaysActivateDxTabInXAMLforVS2013andLater, _ActivateDxTabInXAMLforVS2013andLater);
        }
        public bool IntellisenseFeaturesEnabled
        {
            get { return _IntellisenseFeaturesEnabled; }
            set
            {
                if (_IntellisenseFeaturesEnabled == value)
                    return;

                _IntellisenseFeaturesEnabled = value;
            }
        }
        public bool SupressIntellisenseDot
        {
            get { return _SupressIntellisenseDot; }
            set
            {
                if (_SupressIntellisenseDot == value)
                    return;

                _SupressIntellisenseDot = value;
            }
        }
        public bool SuppressTemplateExpansion
        {
            get { return _SuppressTemplateExpansion; }
            set
            {
                if (_SuppressTemplateExpansion == value)
                    return;

                _SuppressTemplateExpansion = value;
            }
        }
        public bool AddMethodCallParentheses
        {
            get { return _AddMethodCallParentheses; }
            set
            {
                if (_AddMethodCallParentheses == value)
                    return;

                _AddMethodCallParentheses = value;
            }
        }
        public bool ActivateDxTabInXAMLforVS2010
        {
            get { return _ActivateDxTabInXAMLforVS2010; }
            set
            {
                if (_ActivateDxTabInXAMLforVS2010 == value)
                    return;
                _ActivateDxTabInXAMLforVS2010 = value;
            }
        }
        public bool ActivateDxTabInXAMLforVS2012
        {
            get { return _ActivateDxTabInXAMLforVS2012; }
            set
            {
                if (_ActivateDxTabInXAMLforVS2012 == value)
                    return;
                _ActivateDxTabInXAMLforVS2012 = value;
            }
        }
	    public bool ActivateDxTabInXAMLforVS2013andLater
        {
            get { return _ActivateDxTabInXAMLforVS2013andLater; }
            set
            {
                if (_ActivateDxTabInXAMLforVS2013andLater == value)
                    return;
                _ActivateDxTabInXAMLforVS2013andLater = value;
            }
	    }
        /// <summary>
        /// Copies every flag through the property setters. options must not be null, since the
        /// first read dereferences it.
        /// </summary>
        public void CopyFrom(IntellisenseOptions options)
        {
            this.IntellisenseFeaturesEnabled = options.IntellisenseFeaturesEnabled;
            this.SupressIntellisenseDot = options.SupressIntellisenseDot;
            this.SuppressTemplateExpansion = options.SuppressTemplateExpansion;
            this.AddMethodCallParentheses = options.AddMethodCallParentheses;
            this.ActivateDxTabInXAMLforVS2010 = options.ActivateDxTabInXAMLforVS2010;
            this.ActivateDxTabInXAMLforVS2012 = options.ActivateDxTabInXAMLforVS2012;
            this.ActivateDxTabInXAMLforVS2013andLater = options.ActivateDxTabInXAMLforVS2013andLater;
        }

        /// <summary>
        /// Calls GetStorage for category "Compatibility" and page "IntelliSense" on every read;
        /// pass the result to Load or SaveTo.
        /// </summary>
        public static DecoupledStorage Storage =>
            CodeRush.Options.GetStorage(GetCategory(), GetPageName());

        /// <summary>
        /// Joins the two parts with no separator, giving "CompatibilityIntelliSense".
        /// </summary>
        public static string OptionPageFullName =>
            GetCategory() + GetPageName();
    }
}
