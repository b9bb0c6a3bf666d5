/*
 * Holds four settings (member position, replace mode, visibility and a name prefix) and moves them
 * to and from a DecoupledStorage under the "General" section, with one key per property. The
 * constructor fills in the defaults, and LoadFrom builds such a default instance before
 * overwriting it from storage. Because every read passes the same default, a key missing from
 * storage gives the same value as a fresh instance. Save writes the current values back under the
 * same keys that Load reads.
 */
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_CreateSetterMethod
{
    public class CreateSetterMethodOptions
    {
        private MemberPosition _MethodPosition;
        private ReplaceMethod _ReplaceMethod;
        private DeclarationVisibility _MethodVisibility;
        private string _MethodPrefix;

        public CreateSetterMethodOptions()
        {
            // Filling in defaults here means an instance is usable even when Load is given null
            // storage and returns early.
            ResetToDefaults();
        }

        private void ResetToDefaults()
        {
            MethodPosition = ENUM_MethodPositionDefault;
            ReplaceMethod = ENUM_ReplaceMethodDefault;
            MethodVisibility = ENUM_MethodVisibilityDefault;
            MethodPrefix = STR_MethodPrefixDefault;
        }

        public static CreateSetterMethodOptions LoadFrom(DecoupledStorage storage)
        {
            CreateSetterMethodOptions lResult = new CreateSetterMethodOptions();
            lResult.Load(storage);

            return lResult;
        }

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves the current values untouched, so LoadFrom(null) yields the
            // defaults.
            if (storage == null)
                return;

            // ReadEnum returns an object that is cast back to the enum. The fallback is the same
            // static default used by ResetToDefaults, so a missing key matches a new instance.
            MethodPosition = (MemberPosition)storage.ReadEnum("General", "MethodPosition", typeof(MemberPosition), ENUM_MethodPositionDefault);
            ReplaceMethod = (ReplaceMethod)storage.ReadEnum("General", "ReplaceMethod", typeof(ReplaceMethod), ENUM_ReplaceMethodDefault);
            MethodVisibility = (DeclarationVisibility)storage.ReadEnum("General", "MethodVisibility", typeof(DeclarationVisibility), ENUM_MethodVisibilityDefault);
            MethodPrefix = storage.ReadString("General", "MethodPrefix", STR_MethodPrefixDefault);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // The section and key names must stay identical to those in Load, or saved values will
            // not be read back.
            storage.WriteEnum("General", "MethodPosition", MethodPosition);
            storage.WriteEnum("General", "ReplaceMethod", ReplaceMethod);
            storage.WriteEnum("General", "MethodVisibility", MethodVisibility);
            storage.WriteString("General", "MethodPrefix", MethodPrefix);
        }

        public static CreateSetterMethodOptions Default
        {
            // A new instance is built on each access, so a caller changing the returned object
            // does not affect later uses of Default.
            get { return new CreateSetterMethodOptions(); }
        }

        public MemberPosition MethodPosition
        {
            get { return _MethodPosition; }
            set { _MethodPosition = value; }
        }
        public ReplaceMethod ReplaceMethod
        {
            get { return _ReplaceMethod; }
            set { _ReplaceMethod = value; }
        }
        public string MethodPrefix
        {
            get { return _MethodPrefix; }
            set { _MethodPrefix = value; }
        }
        public DeclarationVisibility MethodVisibility
        {
            get { return _MethodVisibility; }
            set { _MethodVisibility = value; }
        }

        /// <summary>
        /// These defaults are shared by ResetToDefaults and by Load's fallbacks, so changing one
        /// here updates both paths.
        /// </summary>
        private static readonly MemberPosition ENUM_MethodPositionDefault = MemberPosition.Custom;
        private static readonly ReplaceMethod ENUM_ReplaceMethodDefault = global::DevExpress.Refactor.Core.ReplaceMethod.Confirm;
        private static readonly DeclarationVisibility ENUM_MethodVisibilityDefault = DeclarationVisibility.Public;
        private static readonly string STR_MethodPrefixDefault = "Set";
    }
}
