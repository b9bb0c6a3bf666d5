/*
 * Holds the show-color feature's stored options: whether it is enabled, the last palette chosen,
 * three color sort orders and the selected color edit mode. Load and Save use the same keys in the
 * "General" section of a DecoupledStorage, and enum options are written by name with ToString, so
 * Load reads back what Save wrote. A new instance starts from defaults until Load is called.
 */
namespace CR_ShowColor
{
    using DevExpress.CodeRush.Core;

    public class ShowColorSettings
    {
        public ShowColorSettings()
        {
            // Sets only Enabled and the palette; the sort and edit options start from their field
            // initializers.
            ResetToDefaults();
        }

        public static ShowColorSettings LoadFrom(DecoupledStorage storage)
        {
            ShowColorSettings result = new ShowColorSettings();
            result.Load(storage);
            return result;
        }

        private static SortOption ReadColorSortSetting(DecoupledStorage storage, string key, string defaultValue)
        {
            // Enum.Parse throws ArgumentException when the stored string is not a SortOption name;
            // defaultValue is used only when the key is absent.
            return (SortOption)System.Enum.Parse(typeof(SortOption), storage.ReadString(STR_General, key, defaultValue));
        }

        private static ColorEditOption ReadColorEditSetting(DecoupledStorage storage, string key, string defaultValue)
        {
            // Same parsing rule as the sort settings, applied to ColorEditOption names.
            return (ColorEditOption)System.Enum.Parse(typeof(ColorEditOption), storage.ReadString(STR_General, key, defaultValue));
        }

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves all current values unchanged.
            if (storage == null)
                return;

            _Enabled = storage.ReadBoolean(STR_General, STR_Enabled, BOOL_EnabledDefault);
            _LastPaletteSelected = storage.ReadString(STR_General, STR_LastPaletteSelected, string.Empty, true);
            // These defaults match the field initializers: Hue for document and favorite sorting,
            // Brightness for named colors.
            _LastDocColorSortOption = ReadColorSortSetting(storage, "DocSort", "Hue");
            _LastFaveColorSortOption = ReadColorSortSetting(storage, "FaveSort", "Hue");
            _LastNamedColorSortOption = ReadColorSortSetting(storage, "NamedColorSort", "Brightness");
            _SelectedColorEditOption = ReadColorEditSetting(storage, "ColorEdit", "Hue");
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteBoolean(STR_General, STR_Enabled, _Enabled);
            storage.WriteString(STR_General, STR_LastPaletteSelected, _LastPaletteSelected, true);
            storage.WriteString(STR_General, "DocSort", _LastDocColorSortOption.ToString());
            storage.WriteString(STR_General, "FaveSort", _LastFaveColorSortOption.ToString());
            storage.WriteString(STR_General, "NamedColorSort", _LastNamedColorSortOption.ToString());
            storage.WriteString(STR_General, "ColorEdit", _SelectedColorEditOption.ToString());
        }

        public void ResetToDefaults()
        {
            _Enabled = BOOL_EnabledDefault;
            _LastPaletteSelected = string.Empty;
        }

        public bool Enabled
        {
            get {return _Enabled ;}
            set {
                if (_Enabled == value)
                    return;
                _Enabled = value;
            }
        }

        public ColorEditOption SelectedColorEditOption
        {
            get { return _SelectedColorEditOption; }
            set { _SelectedColorEditOption = value; }
        }

        public SortOption LastDocColorSortOption
        {
            get { return _LastDocColorSortOption; }
            set { _LastDocColorSortOption = value; }
        }
        
        public SortOption LastFaveColorSortOption
        {
            get { return _LastFaveColorSortOption; }
            set { _LastFaveColorSortOption = value; }
        }
        
        public SortOption LastNamedColorSortOption
        {
            get { return _LastNamedColorSortOption; }
            set { _LastNamedColorSortOption = value; }
        }

        public string LastPaletteSelected
        {
            get { return _LastPaletteSelected; }
            set { _LastPaletteSelected = value; }
        }

        //	Private Variables
        private const string STR_General = "General";
        private const string STR_Enabled = "Enabled";
        private const string STR_LastPaletteSelected = "LastPaletteSelected";

        /// <summary>
        /// Enabled defaults to true, both for new instances and when the storage has no Enabled
        /// key.
        /// </summary>
        private const bool BOOL_EnabledDefault = true;

        private bool _Enabled;
        private SortOption _LastDocColorSortOption = SortOption.Hue;
        private SortOption _LastFaveColorSortOption = SortOption.Hue;
        private SortOption _LastNamedColorSortOption = SortOption.Brightness;
        private string _LastPaletteSelected;
        /// <summary>
        /// Starts at the enum's default value until Load sets it.
        /// </summary>
        private ColorEditOption _SelectedColorEditOption;
    }
}
