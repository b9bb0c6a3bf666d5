/*
 * Holds two settings for the string-length refactoring: a method-call flag defaulting to false and
 * a prefix defaulting to "str". Load and Save move them through a DecoupledStorage, with the flag
 * under "General" and the prefix under "Types". A null storage leaves the values unchanged.
 */
namespace Refactor_Strings {
    using System.Windows.Forms;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using CR = DevExpress.CodeRush.Core.CodeRush;
    using UI = DevExpress.Refactor.Core.UI;

    public class UseStringLengthOptions {
        /// <summary>
        /// Default for UseForMethodCall, applied on construction and used when storage has no
        /// stored value.
        /// </summary>
        static bool BOOL_UseForMethodCall = false;
        static string STR_Prefix = "str";

        bool _UseForMethodCall;
        string _Prefix;

        public UseStringLengthOptions() {
            ResetToDefaults();
        }
        /// <summary>
        /// Called by the constructor, so every new instance, including Default, starts with the
        /// default values.
        /// </summary>
        void ResetToDefaults() {
            _UseForMethodCall = BOOL_UseForMethodCall;
            _Prefix = STR_Prefix;
        }
        /// <summary>
        /// Creates an instance with default values, then replaces them with any values found in
        /// storage.
        /// </summary>
        public static UseStringLengthOptions LoadFrom(DecoupledStorage storage) {
            UseStringLengthOptions result = new UseStringLengthOptions();
            result.Load(storage);
            return result;
        }
        /// <summary>
        /// Each key falls back to its default when storage holds no value for it.
        /// </summary>
        public void Load(DecoupledStorage storage) {
            if (storage == null) {
                return;
            }
            this.UseForMethodCall = storage.ReadBoolean("General", "UseForMethodCall", BOOL_UseForMethodCall);
            this.Prefix = storage.ReadString("Types", "Prefix", STR_Prefix);
        }
        public void Save(DecoupledStorage storage) {
            if (storage == null) {
                return;
            }
            storage.WriteBoolean("General", "UseForMethodCall", this.UseForMethodCall);
            storage.WriteString("Types", "Prefix", this.Prefix);
        }
        /// <summary>
        /// Returns a new instance on every call, so changes to one result do not affect later ones.
        /// </summary>
        public static UseStringLengthOptions Default {
            get {
                return new UseStringLengthOptions();
            }
        }
        public bool UseForMethodCall {
            get { return _UseForMethodCall; }
            set {
                _UseForMethodCall = value;
            }
        }
        public string Prefix {
            get { return _Prefix; }
            set {
                _Prefix = value;
            }
        }
    }
}
