/*
 * Keeps one SmartPasteExtension's limit on clipboard line count, which defaults to 50. It moves
 * that limit to and from a DecoupledStorage section named after the extension. Load and Store each
 * reject a null storage first. Load falls back to the default when nothing is stored, while
 * ResetToDefaults changes only the in-memory value.
 */
using System;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace NorviDor
{
    public class ExtensionSettings
    {
        const string KEY_MaxLineThreshold = "MaxLineThreshold";
        const int DEFAULT_MaxLineThreshold = 50;

        private SmartPasteExtension _Extension;
        private int _MaxLineThreshold = DEFAULT_MaxLineThreshold;

        /// <summary>
        /// Rejecting null here keeps Name and ToString from failing later.
        /// </summary>
        public ExtensionSettings(SmartPasteExtension extension)
        {
            if (extension == null)
                throw new ArgumentNullException("extension");
            _Extension = extension;
        }
        private void ValidateArgs(DecoupledStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException("storage");
        }
        public override string ToString()
        {
            return Name;
        }
        public void Load(DecoupledStorage storage)
        {
            ValidateArgs(storage);
            // The section is the extension's name, so extensions that share a name share one
            // stored value.
            _MaxLineThreshold = storage.ReadInt32(Name, KEY_MaxLineThreshold, DEFAULT_MaxLineThreshold);
        }
        public void Store(DecoupledStorage storage)
        {
            ValidateArgs(storage);
            storage.WriteInt32(Name, KEY_MaxLineThreshold, _MaxLineThreshold);
        }
        public void ResetToDefaults()
        {
            _MaxLineThreshold = DEFAULT_MaxLineThreshold;
        }

        public SmartPasteExtension Extension
        {
            get { return _Extension; }
        }
        public string Name
        {
            get { return _Extension.ExtensionName; }
        }
        public int MaxLineThreshold
        {
            get { return _MaxLineThreshold; }
            set
            {
                if (_MaxLineThreshold == value)
                    return;
                _MaxLineThreshold = value;
            }
        }
    }
}
