using System.Linq;
using DevExpress.CodeRush.Core;

namespace CR_DecompilerUI
{
    /// <summary>
    /// Options of decompiler
    /// </summary>
    public class DecompilerOptions
    {
        /// <summary>
        /// Section and key strings are matched exactly against what earlier Store calls wrote.
        /// Editing any of them makes previously saved values unreadable, so Load falls back to the
        /// defaults.
        /// </summary>
        const string SECTION_GENERAL = "General";
        const string SECTION_INSTRUCITONSPROCESSING = "InstructionsProcessing";
        const string KEY_USEINNAVIGATION = "UseInNavigation";
        const string KEY_AUTOMATICRESOLVEREFERENCEASSEMBLY = "AutomaticResolveRefeernceAssembly";
        const string KEY_USEPDBSYMBOLS = "UsePdbSymblols";
        const string KEY_DECOMPILEANONYMOUSMETHODS = "DecompileAnonymousMethods";
        const string KEY_RESTORELASTLOADEDASSEMBLIES = "RestoreLastLoadedAssemblies";
        /// <summary>
        /// Every default is true, so a fresh storage, or one emptied by Store's Clear without the
        /// writes, yields all options switched on.
        /// </summary>
        const bool DEFAULT_USEINNAVIGATION = true;
        const bool DEFAULT_AUTOMATICRESOLVEREFERENCEASSEMBLY = true;
        const bool DEFAULT_USEPDBSYMBOLS = true;
        const bool DEFAULT_DECOMPILEANONYMOUSMETHODS = true;
        const bool DEFAULT_RESTORELASTLOADEDASSEMBLIES = true;
        /// <summary>
        /// Backing fields for the properties below, which are plain pass-throughs with no
        /// validation or change notification.
        /// </summary>
        private bool _UseInNavigation;
        private bool _AutomaticResolveReferenceAssembly;
        private bool _UsePdbSymbols;
        private bool _DecompileAnonymousMethods;
        private bool _RestoreLastLoadedAssemblies;

        /// <summary>
        /// Load options from storage
        /// </summary>
        /// <param name="storage"></param>
        public void Load(DecoupledStorage storage)
        {
            // Values go through the property setters. ReadBoolean returns the given default when a
            // key is missing, so an empty storage leaves every option true.
            UseInNavigation = storage.ReadBoolean(SECTION_GENERAL, KEY_USEINNAVIGATION, DEFAULT_USEINNAVIGATION);
            AutomaticResolveReferenceAssembly = storage.ReadBoolean(SECTION_GENERAL, KEY_AUTOMATICRESOLVEREFERENCEASSEMBLY, DEFAULT_AUTOMATICRESOLVEREFERENCEASSEMBLY);
            RestoreLastLoadedAssemblies = storage.ReadBoolean(SECTION_GENERAL, KEY_RESTORELASTLOADEDASSEMBLIES, DEFAULT_RESTORELASTLOADEDASSEMBLIES);
            UsePdbSymbols = storage.ReadBoolean(SECTION_INSTRUCITONSPROCESSING, KEY_USEPDBSYMBOLS, DEFAULT_USEPDBSYMBOLS);
            DecompileAnonymousMethods = storage.ReadBoolean(SECTION_INSTRUCITONSPROCESSING, KEY_DECOMPILEANONYMOUSMETHODS, DEFAULT_DECOMPILEANONYMOUSMETHODS);
        }

        /// <summary>
        /// Store option to storage
        /// </summary>
        /// <param name="storage"></param>
        public void Store(DecoupledStorage storage)
        {
            // Clear runs first, so anything else held in this storage is removed and only these
            // five keys remain after the call.
            storage.Clear();
            storage.WriteBoolean(SECTION_GENERAL, KEY_USEINNAVIGATION, _UseInNavigation);
            storage.WriteBoolean(SECTION_GENERAL, KEY_AUTOMATICRESOLVEREFERENCEASSEMBLY, _AutomaticResolveReferenceAssembly);
            storage.WriteBoolean(SECTION_GENERAL, KEY_RESTORELASTLOADEDASSEMBLIES, _RestoreLastLoadedAssemblies);
            storage.WriteBoolean(SECTION_INSTRUCITONSPROCESSING, KEY_USEPDBSYMBOLS, _UsePdbSymbols);
            storage.WriteBoolean(SECTION_INSTRUCITONSPROCESSING, KEY_DECOMPILEANONYMOUSMETHODS, _DecompileAnonymousMethods);
        }

        /// <summary>
        /// Reset all options to defaults
        /// </summary>
        public void ResetToDefaults()
        {
            // Only the in-memory fields change here; call Store afterwards to persist the
            // defaults.
            _UseInNavigation = DEFAULT_USEINNAVIGATION;
            _UsePdbSymbols = DEFAULT_USEPDBSYMBOLS;
            _AutomaticResolveReferenceAssembly = DEFAULT_AUTOMATICRESOLVEREFERENCEASSEMBLY;
            _DecompileAnonymousMethods = DEFAULT_DECOMPILEANONYMOUSMETHODS;
            _RestoreLastLoadedAssemblies = DEFAULT_RESTORELASTLOADEDASSEMBLIES;
        }

        /// <summary>
        /// Load options from storage
        /// </summary>
        /// <param name="storage">storage</param>
        /// <returns></returns>
        public static DecompilerOptions LoadFrom(DecoupledStorage storage)
        {
            // Same as constructing and calling Load: the returned instance holds stored values, or
            // the defaults for missing keys.
            DecompilerOptions options = new DecompilerOptions();
            options.Load(storage);
            return options;
        }

        /// <summary>
        /// Indicates if the plugin should be used in Go To Definition action
        /// </summary>
        public bool UseInNavigation
        {
            get { return _UseInNavigation; }
            set { _UseInNavigation = value; }
        }

        /// <summary>
        /// Automatic resolve  reference assemblies
        /// </summary>
        public bool AutomaticResolveReferenceAssembly
        {
            get { return _AutomaticResolveReferenceAssembly; }
            set { _AutomaticResolveReferenceAssembly = value; }
        }

        /// <summary>
        /// Use pdb symbols
        /// </summary>
        public bool UsePdbSymbols
        {
            get { return _UsePdbSymbols; }
            set { _UsePdbSymbols = value; }
        }

        /// <summary>
        /// Decompile anonymous methods
        /// </summary>
        public bool DecompileAnonymousMethods
        {
            get { return _DecompileAnonymousMethods; }
            set { _DecompileAnonymousMethods = value; }
        }

        /// <summary>
        /// Restore last loaded assemblies
        /// </summary>
        public bool RestoreLastLoadedAssemblies
        {
            get { return _RestoreLastLoadedAssemblies; }
            set { _RestoreLastLoadedAssemblies = value; }
        }

    }
}
