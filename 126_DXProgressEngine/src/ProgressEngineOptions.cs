/*
 * Holds the single Enabled setting and reads it from storage when constructed. The value lives in
 * the "Common" section under the "Enabled" key, and the default is true when no value is stored.
 */
using DevExpress.CodeRush.Core;

namespace DX_ProgressEngine
{
    //------------------------------------------------------------------------------
	internal class ProgressEngineOptions
	{
        const bool BlDefaultEnabled = true;
        const string STR_Common = "Common";
        const string STR_Enabled = "Enabled";
        bool _Enabled;

        public ProgressEngineOptions()
        {
            Load();
        }

        public void ResetToDefault()
        {
            _Enabled = BlDefaultEnabled;
        }

        public void LoadFrom(DecoupledStorage storage)
        {
            if (storage == null)
            {
                // With no storage, _Enabled keeps its current value, which on first construction
                // is false rather than the default of true.
                return;
            }
            _Enabled = storage.ReadBoolean(STR_Common, STR_Enabled, BlDefaultEnabled);
        }

        public void Load()
        {
            using (DecoupledStorage storage = OptProgressEngine.Storage)
            {
                LoadFrom(storage);
            }
        }

        public void Save()
        {
            using (DecoupledStorage storage = OptProgressEngine.Storage)
            {
                if (storage == null)
                {
                    // Without storage the save is skipped silently.
                    return;
                }

                storage.WriteBoolean(STR_Common, STR_Enabled, _Enabled);
            }
        }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }
    }
}
