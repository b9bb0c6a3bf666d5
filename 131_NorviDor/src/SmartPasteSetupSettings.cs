/*
 * Holds the smart-paste setup state, a selected index plus one settings object per registered
 * SmartPaste plug-in extension, and moves it to and from a DecoupledStorage. Load fills both from
 * storage, and Store writes them back, so Load must run before Store or Extensions is used.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

namespace NorviDor
{
    public class SmartPasteSetupSettings
    {
        const string SECTION_General = "General";

        const string KEY_SelectedIndex = "SelectedIndex";

        const int DEFAULT_SelectedIndex = 0;

        ExtensionSettings[] _Extensions;
        int _SelectedIndex;

        void ValidateArgs(DecoupledStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }
        }

        public void Load(DecoupledStorage storage)
        {
            ValidateArgs(storage);
            // A missing stored value falls back to 0.
            _SelectedIndex = storage.ReadInt32(SECTION_General, KEY_SelectedIndex, DEFAULT_SelectedIndex);
            PlugInExtension[] smartPastePlugInExtensions = CodeRush.PlugInExtensions["SmartPaste"];
            // The array is rebuilt on each Load, so its length matches the extensions registered
            // at that moment and older ExtensionSettings objects are dropped.
            _Extensions = new ExtensionSettings[smartPastePlugInExtensions.Length];
            for (int i = 0; i < smartPastePlugInExtensions.Length; i++)
            {
                SmartPasteExtension smartPasteExtension = smartPastePlugInExtensions[i] as SmartPasteExtension;
                _Extensions[i] = new ExtensionSettings(smartPasteExtension);
                _Extensions[i].Load(storage);
            }
        }

        public void Store(DecoupledStorage storage)
        {
            ValidateArgs(storage);
            storage.WriteInt32(SECTION_General, KEY_SelectedIndex, _SelectedIndex);
            // Iterates the array from the last Load; _Extensions is null until Load has run.
            for (int i = 0; i < _Extensions.Length; i++)
            {
                _Extensions[i].Store(storage);
            }
        }

        public ExtensionSettings[] Extensions
        {
            get { return _Extensions; }
        }

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            // No range check; the value is stored as given.
            set { _SelectedIndex = value; }
        }
    }
}
