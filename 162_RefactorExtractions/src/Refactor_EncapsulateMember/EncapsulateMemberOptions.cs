/*
 * Holds three settings for the encapsulate member refactoring, each starting at its DEFAULT_
 * constant. Load reads all three from the General section of a DecoupledStorage, passing the same
 * defaults as the fallback values, and Save writes them back under the same keys. LoadFrom builds
 * a default instance and then calls Load, while GetDefault only builds it.
 */
using DevExpress.CodeRush.Core;
using System.Windows.Forms;

namespace Refactor_EncapsulateMember {
    class EncapsulateMemberOptions {
        /// <summary>
        /// Load and Save share these section and key names, so renaming one leaves values already
        /// stored under the old name unread.
        /// </summary>
        const string STR_GeneralSection = "General";
        const string STR_UseFieldName = "UseFieldName";
        const string STR_SeparateFieldName = "SeparateFieldName";
        const string STR_FieldNamePosition = "FieldNamePosition";
		const bool DEFAULT_UseFieldName = true;
		const bool DEFAULT_SeparateFieldName = false;
		const FieldNamePosition DEFAULT_FieldNamePosition = FieldNamePosition.End;
		bool _UseFieldName;
        bool _SeparateFieldName;
        FieldNamePosition _FieldNamePosition;
        public EncapsulateMemberOptions() {
			_UseFieldName = DEFAULT_UseFieldName;
			_SeparateFieldName = DEFAULT_SeparateFieldName;
			_FieldNamePosition = DEFAULT_FieldNamePosition;
		}
        /// <summary>
        /// The constructor sets the defaults first, so an instance is fully set up even before Load
        /// runs.
        /// </summary>
        internal static EncapsulateMemberOptions LoadFrom(DecoupledStorage storage) {
            EncapsulateMemberOptions result = new EncapsulateMemberOptions();
            result.Load(storage);
            return result;
        }
        /// <summary>
        /// Each call returns a new instance, so a caller can change it without affecting other
        /// callers.
        /// </summary>
        internal static EncapsulateMemberOptions GetDefault() {
			EncapsulateMemberOptions result = new EncapsulateMemberOptions();
			return result;
		}
		internal void Load(DecoupledStorage storage) {
            UseFieldName = storage.ReadBoolean(STR_GeneralSection, STR_UseFieldName, DEFAULT_UseFieldName);
            SeparateFieldName = storage.ReadBoolean(STR_GeneralSection, STR_SeparateFieldName, DEFAULT_SeparateFieldName);
            // ReadEnum takes the enum type and returns an untyped value, which is why the result
            // is cast back to FieldNamePosition.
            FieldNamePosition = (FieldNamePosition)storage.ReadEnum(STR_GeneralSection, STR_FieldNamePosition, typeof(FieldNamePosition), DEFAULT_FieldNamePosition);
        }
        internal void Save(DecoupledStorage storage) {
            storage.WriteBoolean(STR_GeneralSection, STR_UseFieldName, UseFieldName);
            storage.WriteBoolean(STR_GeneralSection, STR_SeparateFieldName, SeparateFieldName);
            storage.WriteEnum(STR_GeneralSection, STR_FieldNamePosition, FieldNamePosition);
        }
        #region Properties
        public bool UseFieldName {
            get { return _UseFieldName; }
            set { _UseFieldName = value; }
        }
        public bool SeparateFieldName {
            get { return _SeparateFieldName; }
            set { _SeparateFieldName = value; }
        }
        public FieldNamePosition FieldNamePosition {
            get { return _FieldNamePosition; }
            set { _FieldNamePosition = value; }
        }
        #endregion
    }
}
