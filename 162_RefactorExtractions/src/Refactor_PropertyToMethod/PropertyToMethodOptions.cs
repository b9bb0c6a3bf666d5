/*
 * Holds the settings for turning a property into methods: where the new methods are placed, the
 * visibility and name prefix of the getter and setter methods, and whether the original property
 * is removed. The constructor fills in defaults. Load then replaces each value from a key in the
 * "General" section of the storage, falling back to the same defaults when a key is missing. Save
 * writes the same six keys back, so a value saved and later reloaded comes back unchanged.
 */
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_PropertyToMethod
{
    /// <summary>
    /// User settings for the property-to-method conversion, persisted under the "General" section
    /// of ZenmeRix storage.
    /// </summary>
    public class PropertyToMethodOptions
    {
        /// <summary>
        /// These static defaults serve both ResetToDefaults and the fallbacks in Load, so a new
        /// instance and a missing stored key get the same value. RemoveSourceProperty has no such
        /// field; its default of true is written out in both places.
        /// </summary>
        static MemberPosition ENUM_MethodsPositionDefault = MemberPosition.TreeOrder;
        static MethodVisibility ENUM_SetterMethodVisibilityDefault = MethodVisibility.UseSourceVisibility;
        static MethodVisibility ENUM_GetterMethodVisibilityDefault = MethodVisibility.UseSourceVisibility;
        static string STR_SetterMethodPrefixDefault = "Set";
        static string STR_GetterMethodPrefixDefault = "Get";

        private MemberPosition _MethodsPosition;
        private MethodVisibility _SetterMethodVisibility;
        private MethodVisibility _GetterMethodVisibility;
        private string _SetterMethodPrefix;
        private string _GetterMethodPrefix;
        private bool _RemoveSourceProperty;

        public PropertyToMethodOptions()
        {
            ResetToDefaults();
        }

        /// <summary>
        /// Assigns through the property setters rather than the backing fields, so any checks in
        /// the setters also run here.
        /// </summary>
        void ResetToDefaults()
        {
            MethodsPosition = PropertyToMethodOptions.ENUM_MethodsPositionDefault;
            SetterMethodVisibility = PropertyToMethodOptions.ENUM_SetterMethodVisibilityDefault;
            GetterMethodVisibility = PropertyToMethodOptions.ENUM_GetterMethodVisibilityDefault;
            SetterMethodPrefix = PropertyToMethodOptions.STR_SetterMethodPrefixDefault;
            GetterMethodPrefix = PropertyToMethodOptions.STR_GetterMethodPrefixDefault;
            RemoveSourceProperty = true;
        }

        /// <summary>
        /// Builds a default instance first so that a null storage, or any key missing from storage,
        /// leaves the default value in place.
        /// </summary>
        public static PropertyToMethodOptions LoadFrom(DecoupledStorage storage)
        {
            PropertyToMethodOptions result = new PropertyToMethodOptions();
            result.Load(storage);
            return result;
        }

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves every current value as it is. Through LoadFrom those values
            // are the constructor defaults.
            if (storage == null) return;

            // ReadEnum returns an untyped value, so each result is cast back to its enum type. The
            // default passed in is what comes back when no key is stored.
            MethodsPosition = (MemberPosition)storage.ReadEnum("General", "MethodsPosition", typeof(MemberPosition), PropertyToMethodOptions.ENUM_MethodsPositionDefault);
            SetterMethodVisibility = (MethodVisibility)storage.ReadEnum("General", "SetterMethodVisibility", typeof(MethodVisibility), PropertyToMethodOptions.ENUM_SetterMethodVisibilityDefault);
            GetterMethodVisibility = (MethodVisibility)storage.ReadEnum("General", "GetterMethodVisibility", typeof(MethodVisibility), PropertyToMethodOptions.ENUM_GetterMethodVisibilityDefault);
            SetterMethodPrefix = storage.ReadString("General", "SetterMethodPrefix", PropertyToMethodOptions.STR_SetterMethodPrefixDefault);
            GetterMethodPrefix = storage.ReadString("General", "GetterMethodPrefix", PropertyToMethodOptions.STR_GetterMethodPrefixDefault);
            RemoveSourceProperty = storage.ReadBoolean("General", "RemoveSourceProperty", true);
        }

        /// <summary>
        /// The section and key names here must match those in Load exactly, or saved values will
        /// not be read back and will silently fall back to defaults.
        /// </summary>
        public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            // A null storage makes saving do nothing, and no error is raised.
            if (storage == null) return;

            storage.WriteEnum("General", "MethodsPosition", MethodsPosition);
            storage.WriteEnum("General", "SetterMethodVisibility", SetterMethodVisibility);
            storage.WriteEnum("General", "GetterMethodVisibility", GetterMethodVisibility);
            storage.WriteString("General", "SetterMethodPrefix", SetterMethodPrefix);
            storage.WriteString("General", "GetterMethodPrefix", GetterMethodPrefix);
            storage.WriteBoolean("General", "RemoveSourceProperty", RemoveSourceProperty);
        }

        /// <summary>
        /// Each read returns a new instance, so changing the returned object never affects later
        /// reads of Default.
        /// </summary>
        public static PropertyToMethodOptions Default
        {
            get { return new PropertyToMethodOptions(); }
        }

        public MemberPosition MethodsPosition
        {
            get
            {
                return _MethodsPosition;
            }
            set
            {
                // Assigning a value equal to the current one returns early and leaves the field
                // untouched. No range check is made, so any value of the enum type is accepted.
                if (_MethodsPosition == value)
                    return;
                _MethodsPosition = value;
            }
        }

        public MethodVisibility SetterMethodVisibility
        {
            get
            {
                return _SetterMethodVisibility;
            }
            set
            {
                if (_SetterMethodVisibility == value)
                    return;
                _SetterMethodVisibility = value;
            }
        }

        public MethodVisibility GetterMethodVisibility
        {
            get
            {
                return _GetterMethodVisibility;
            }
            set
            {
                if (_GetterMethodVisibility == value)
                    return;
                _GetterMethodVisibility = value;
            }
        }

        public string SetterMethodPrefix
        {
            get
            {
                return _SetterMethodPrefix;
            }
            set
            {
                // For strings, == compares contents, so assigning an equal prefix returns early.
                // Null and empty prefixes are stored without a check.
                if (_SetterMethodPrefix == value)
                    return;
                _SetterMethodPrefix = value;
            }
        }

        public string GetterMethodPrefix
        {
            get
            {
                return _GetterMethodPrefix;
            }
            set
            {
                if (_GetterMethodPrefix == value)
                    return;
                _GetterMethodPrefix = value;
            }
        }

        public bool RemoveSourceProperty
        {
            get
            {
                return _RemoveSourceProperty;
            }
            set
            {
                // The default of true comes from ResetToDefaults and from the fallback in Load,
                // not from this field's initial value.
                if (_RemoveSourceProperty == value)
                    return;
                _RemoveSourceProperty = value;
            }
        }
    }
}
