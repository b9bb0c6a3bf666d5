/*
 * Holds the member icon preferences (an enabled flag, an icon style and an opacity) and moves them
 * between fields and a DecoupledStorage under the "Preferences" section. A new instance starts
 * from the defaults. LoadFrom then replaces each value with the stored one, or with the same
 * default when a key is absent, so Load yields a complete set. SaveTo writes the three values back
 * under the same keys. Both LoadFrom and SaveTo dispose the storage they are handed, so each call
 * needs its own storage object.
 */
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.StructuralParser;

namespace CR_MemberIcons
{
    public class MemberIconSettings
    {
        /// <summary>
        /// Section and key names shared by LoadFrom and SaveTo; the options page writes the same
        /// "Preferences"/"Enabled" pair as literals, so a rename here needs a matching change
        /// there.
        /// </summary>
        private const string STR_Preferences = "Preferences";
        private const string STR_Enabled = "Enabled";
        private const string STR_MemberIconStyle = "MemberIconStyle";
        private const string STR_MemberIconOpacity = "MemberIconOpacity";

        /// <summary>
        /// Stored on a 0–255 alpha scale; the options page shows it inverted (slider = 255 −
        /// value), so 165 puts the slider at 90.
        /// </summary>
        private const int DefaultIconOpacity = 165;
        private const bool DefaultEnabled = true;
        private const MemberIconStyle DefaultIconStyle = MemberIconStyle.Member;

        private bool _Enabled;
        private int _IconOpacity;
        private MemberIconStyle _IconStyle;

        public MemberIconSettings()
        {
            ResetToDefaults();
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public int IconOpacity
        {
            get { return _IconOpacity; }
            set { _IconOpacity = value; }
        }

        public MemberIconStyle IconStyle
        {
            get { return _IconStyle; }
            set { _IconStyle = value; }
        }

        public void ResetToDefaults()
        {
            _Enabled = true;
            _IconOpacity = DefaultIconOpacity;
            _IconStyle = MemberIconStyle.Member;
        }

        /// <summary>
        /// Obtains the storage through OptMemberIcons.Storage; LoadFrom disposes it once the three
        /// values are read.
        /// </summary>
        public static MemberIconSettings Load()
        {
            MemberIconSettings result = new MemberIconSettings();
            result.LoadFrom(OptMemberIcons.Storage);
            return result;
        }

        public void LoadFrom(DecoupledStorage storage)
        {
            // A null storage leaves the current values untouched, which for a freshly constructed
            // instance means the defaults.
            if (storage == null)
                return;
            // The using block disposes the caller's storage even if a read throws, so callers must
            // not use that object afterwards.
            using (storage)
            {
                _Enabled = storage.ReadBoolean(STR_Preferences, STR_Enabled, DefaultEnabled);
                _IconStyle = (MemberIconStyle)storage.ReadEnum(STR_Preferences, STR_MemberIconStyle, typeof(MemberIconStyle), DefaultIconStyle);
                _IconOpacity = storage.ReadInt32(STR_Preferences, STR_MemberIconOpacity, DefaultIconOpacity);
            }
        }

        public void SaveTo(DecoupledStorage storage)
        {
            // As in LoadFrom, null means nothing is written, and the storage passed in is disposed
            // after the three writes.
            if (storage == null)
                return;
            using (storage)
            {
                storage.WriteBoolean(STR_Preferences, STR_Enabled, _Enabled);
                storage.WriteEnum(STR_Preferences, STR_MemberIconStyle, _IconStyle);
                storage.WriteInt32(STR_Preferences, STR_MemberIconOpacity, _IconOpacity);
            }
        }
    }

    public class VisibilityMenuItem : MenuItem
    {
        private int _ImageIndex;

        public VisibilityMenuItem()
        {            
        }

        /// <summary>
        /// The setter skips assignment when the value is unchanged; nothing else in this class
        /// reacts to the index.
        /// </summary>
        public int ImageIndex
        {
            get { return _ImageIndex; }
            set
            {
                if (_ImageIndex == value)
                    return;
                _ImageIndex = value;
            }
        }
    }
}
