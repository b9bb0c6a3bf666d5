/*
 * Holds three on/off settings, defaulting to true, false and false, and moves them to and from a
 * DecoupledStorage under the "General" section. LoadFrom starts from a constructed instance and
 * then overwrites each flag from storage. Save writes the flags back under the same keys.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Declarations
{
    public class SplitInitializationFromDeclarationOptions
    {
        private bool _BelowDeclaration;
        private bool _NearReference;
        private bool _InsertLine;

        public SplitInitializationFromDeclarationOptions()
        {
            // Load repeats these defaults as literal fallbacks, so both places must change
            // together to keep missing keys behaving like a fresh instance.
            _BelowDeclaration = true;
            _NearReference = false;
            _InsertLine = false;
        }

        public static SplitInitializationFromDeclarationOptions LoadFrom(DecoupledStorage storage)
        {
            SplitInitializationFromDeclarationOptions lResult = new SplitInitializationFromDeclarationOptions();
            lResult.Load(storage);

            return lResult;
        }

        public void Load(DecoupledStorage storage)
        {
            // With null storage the constructor's values remain, so LoadFrom(null) returns the
            // defaults.
            if (storage == null)
                return;

            BelowDeclaration = storage.ReadBoolean("General", "BelowDeclaration", true);
            NearReference = storage.ReadBoolean("General", "NearReference", false);
            InsertLine = storage.ReadBoolean("General", "InsertLine", false);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // The key names must match those read in Load for the values to round-trip.
            storage.WriteBoolean("General", "BelowDeclaration", BelowDeclaration);
            storage.WriteBoolean("General", "NearReference", NearReference);
            storage.WriteBoolean("General", "InsertLine", InsertLine);
        }

        public static SplitInitializationFromDeclarationOptions Default
        {
            // Each access builds a new instance, so changes to the returned object are not shared.
            get { return new SplitInitializationFromDeclarationOptions(); }
        }
        public bool BelowDeclaration
        {
            get { return _BelowDeclaration; }
            set { _BelowDeclaration = value; }
        }
        public bool NearReference
        {
            get { return _NearReference; }
            set { _NearReference = value; }
        }
        public bool InsertLine
        {
            get { return _InsertLine; }
            set { _InsertLine = value; }
        }
    }
}
