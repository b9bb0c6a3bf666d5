/*
 * Holds the safe-rename settings, an Obsolete warning template and a name prefix, starting from
 * built-in defaults. It reads and writes them as strings under the Options section of a
 * DecoupledStorage.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Renaming.Safe
{
    public class SafeRenameOptions
    {
        const string STR_ObsoleteWarningMessage = "Use %NewName% instead.";
        const string STR_DefaultNamePrefix = "New";

        private string _AttrWarningMessage;
        private string _NamePrefix;

        public SafeRenameOptions()
        {
           _AttrWarningMessage = STR_ObsoleteWarningMessage;
           _NamePrefix = STR_DefaultNamePrefix;
        }

        /// <summary>
        /// Returns a fresh default instance on each access, so changes to one are never shared.
        /// </summary>
        public static SafeRenameOptions Default { get { return new SafeRenameOptions(); } }
        
        public string NamePrefix { get { return _NamePrefix; } set { if (_NamePrefix == value) return; _NamePrefix = value;} }
        
        public string AttrWarningMessage { get { return _AttrWarningMessage; } set { if (_AttrWarningMessage == value) return; _AttrWarningMessage = value;} }
            
        /// <summary>
        /// Starts from the defaults, so keys missing from storage keep their default values.
        /// </summary>
        public static SafeRenameOptions LoadFrom(DecoupledStorage storage)
        {
            SafeRenameOptions result = new SafeRenameOptions();
            result.Load(storage);
            return result;
        }

        /// <summary>
        /// A null storage leaves the current values as they are; each key falls back to its default
        /// when it is absent.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            _AttrWarningMessage = storage.ReadString("Options", "WarningMessage", STR_ObsoleteWarningMessage);
            _NamePrefix = storage.ReadString("Options", "NamePrefix", STR_DefaultNamePrefix);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteString("Options", "WarningMessage", AttrWarningMessage);
            storage.WriteString("Options", "NamePrefix", NamePrefix);
        }
    }
}
