/*
 * Holds four painting-compatibility switches and persists them as booleans under one section of a
 * storage object. The parameterless LoadSettings opens storage at a fixed path and reads from it.
 * Both load and save dispose the storage they are given, so each call needs a fresh storage. Keys
 * missing from storage fall back to the DEFAULT constants, which ResetToDefaults also restores.
 * Until a load or reset runs, all four fields are false, including the three whose default is
 * true.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    public class PaintingEventsSettings
    {
        /// <summary>
        /// These defaults apply both when a key is absent on load and in ResetToDefaults; only the
        /// language element switch is off by default.
        /// </summary>
        private const bool DEFAULT_EnableEditorPaint = true;
        private const bool DEFAULT_EnableEditorPaintBackground = true;
        private const bool DEFAULT_EnableEditorPaintForeground = true;
        private const bool DEFAULT_EnableEditorPaintLanguageElement = false;

        /// <summary>
        /// All four keys share this section name, and the other constants are key names within it;
        /// renaming any of them leaves previously stored values unread.
        /// </summary>
        private const string STR_PaintingCompatibility = "PaintingCompatibility";
        private const string STR_EnableEditorPaint = "EnableEditorPaint";
        private const string STR_EnableEditorPaintBackground = "EnableEditorPaintBackground";
        private const string STR_EnableEditorPaintForeground = "EnableEditorPaintForeground";
        private const string STR_EnableEditorPaintLanguageElement = "EnableEditorPaintLanguageElement";
        
        private bool _EnableEditorPaint;
        private bool _EnableEditorPaintBackground;
        private bool _EnableEditorPaintForeground;
        private bool _EnableEditorPaintLanguageElement;

        public void LoadSettings()
        {
            // The overload this storage is passed to disposes it.
            DecoupledStorage storage = new DecoupledStorage("Editor\\\\Painting", "GDI Compatibility");
            LoadSettings(storage);
        }

        public void LoadSettings(DecoupledStorage storage)
        {
            // A null storage leaves the current values unchanged.
            if (storage == null)
                return;
            // The using block disposes the caller's storage after reading, so the caller must not
            // use it again.
            using (storage)
            {
                _EnableEditorPaint = storage.ReadBoolean(STR_PaintingCompatibility, STR_EnableEditorPaint, DEFAULT_EnableEditorPaint);
                _EnableEditorPaintBackground = storage.ReadBoolean(STR_PaintingCompatibility, STR_EnableEditorPaintBackground, DEFAULT_EnableEditorPaintBackground);
                _EnableEditorPaintForeground = storage.ReadBoolean(STR_PaintingCompatibility, STR_EnableEditorPaintForeground, DEFAULT_EnableEditorPaintForeground);
                _EnableEditorPaintLanguageElement = storage.ReadBoolean(STR_PaintingCompatibility, STR_EnableEditorPaintLanguageElement, DEFAULT_EnableEditorPaintLanguageElement);
            }
        }

        /// <summary>
        /// Writes the current field values rather than the defaults and ignores a null storage.
        /// Like LoadSettings, it disposes the storage when done.
        /// </summary>
        public void SaveSettings(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            using (storage)
            {
                storage.WriteBoolean(STR_PaintingCompatibility, STR_EnableEditorPaint, _EnableEditorPaint);
                storage.WriteBoolean(STR_PaintingCompatibility, STR_EnableEditorPaintBackground, _EnableEditorPaintBackground);
                storage.WriteBoolean(STR_PaintingCompatibility, STR_EnableEditorPaintForeground, _EnableEditorPaintForeground);
                storage.WriteBoolean(STR_PaintingCompatibility, STR_EnableEditorPaintLanguageElement, _EnableEditorPaintLanguageElement);
            }
        }

        /// <summary>
        /// This only changes the values in memory; nothing is persisted until SaveSettings is
        /// called.
        /// </summary>
        public void ResetToDefaults()
        {
            _EnableEditorPaint = DEFAULT_EnableEditorPaint;
            _EnableEditorPaintBackground = DEFAULT_EnableEditorPaintBackground;
            _EnableEditorPaintForeground = DEFAULT_EnableEditorPaintForeground;
            _EnableEditorPaintLanguageElement = DEFAULT_EnableEditorPaintLanguageElement;
        }

        public bool EnableEditorPaint
        {
            get { return _EnableEditorPaint; }
            set { _EnableEditorPaint = value; }
        }

        public bool EnableEditorPaintBackground
        {
            get { return _EnableEditorPaintBackground; }
            set { _EnableEditorPaintBackground = value; }
        }

        public bool EnableEditorPaintForeground
        {
            get { return _EnableEditorPaintForeground; }
            set { _EnableEditorPaintForeground = value; }
        }

        public bool EnableEditorPaintLanguageElement
        {
            get { return _EnableEditorPaintLanguageElement; }
            set { _EnableEditorPaintLanguageElement = value; }
        }
    }
}
