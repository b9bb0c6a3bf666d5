/*
 * Holds the four boolean switches that control the source tree resolver: searching in assemblies,
 * caching elements from assemblies, resolving aliases, and allowing late-binding variable
 * declarations. Each switch has a constant default, which the constructor and ResetToDefaults
 * apply. Load and Save move the switches to and from the "General" section of an
 * IDecoupledStorage, with one key per switch. The properties read and write the fields directly,
 * and nothing is persisted until Save is called.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using DevExpress.CodeRush.Common;

    public class SourceTreeResolverOptions : ISourceTreeResolverOptions {        
        #region Private constants
        /// <summary>
        /// Every setting is stored in this one storage section, and the key names below must stay
        /// stable, or values saved earlier are no longer found.
        /// </summary>
        private const string STR_General = "General";
        private const string STR_SearchInAssemblies = "SearchInAssemblies";
        private const string STR_CacheElementsFromAssemblies = "CacheElementsFromAssemblies";
        private const string STR_ResolveAliases = "ResolveAliases";
        private const string STR_CanCreateLateBindingVariableDeclaration = "CanCreateLateBindingVariableDeclaration";
        private const bool BOOL_SearchInAssembliesDefault = true;
        private const bool BOOL_CacheElementsFromAssembliesDefault = true;
        /// <summary>
        /// Alias resolution is the only switch that is off by default.
        /// </summary>
        private const bool BOOL_ResolveAliases = false;
        private const bool BOOL_CanCreateLateBindingVariableDeclaration = true;
        #endregion
        #region Data Members
        private bool _SearchInAssemblies;
        private bool _CacheElementsFromAssemblies;
        private bool _ResolveAliases;
        private bool _CanCreateLateBindingVariableDeclaration;
        #endregion

        /// <summary>
        /// The constructor applies the defaults, so a new instance is usable without a call to
        /// Load.
        /// </summary>
        public SourceTreeResolverOptions() {
            ResetToDefaults();
        }


        /// <summary>
        /// A null storage leaves the current values as they are; a key missing from the storage
        /// falls back to its constant default, not to the current value.
        /// </summary>
        public void Load(IDecoupledStorage storage) {
            if (storage == null)
                return;
            _SearchInAssemblies = storage.ReadBoolean(STR_General, STR_SearchInAssemblies, BOOL_SearchInAssembliesDefault);
            _CacheElementsFromAssemblies = storage.ReadBoolean(STR_General, STR_CacheElementsFromAssemblies, BOOL_CacheElementsFromAssembliesDefault);
            _ResolveAliases = storage.ReadBoolean(STR_General, STR_ResolveAliases, BOOL_ResolveAliases);
            _CanCreateLateBindingVariableDeclaration = storage.ReadBoolean(STR_General, STR_CanCreateLateBindingVariableDeclaration, BOOL_CanCreateLateBindingVariableDeclaration);
        }

        /// <summary>
        /// A null storage writes nothing; otherwise all four keys are written, so a later Load
        /// restores every switch.
        /// </summary>
        public void Save(IDecoupledStorage storage) {
            if (storage == null)
                return;
            storage.WriteBoolean(STR_General, STR_SearchInAssemblies, _SearchInAssemblies);
            storage.WriteBoolean(STR_General, STR_CacheElementsFromAssemblies, _CacheElementsFromAssemblies);
            storage.WriteBoolean(STR_General, STR_ResolveAliases, _ResolveAliases);
            storage.WriteBoolean(STR_General, STR_CanCreateLateBindingVariableDeclaration, _CanCreateLateBindingVariableDeclaration);
        }

        /// <summary>
        /// The default constants used here must match the ones passed to ReadBoolean in Load, so a
        /// reset and a load from empty storage give the same state.
        /// </summary>
        public void ResetToDefaults() {
            _SearchInAssemblies = BOOL_SearchInAssembliesDefault;
            _CacheElementsFromAssemblies = BOOL_CacheElementsFromAssembliesDefault;
            _ResolveAliases = BOOL_ResolveAliases;
            _CanCreateLateBindingVariableDeclaration = BOOL_CanCreateLateBindingVariableDeclaration;
        }


        /// <summary>
        /// Each access builds a new instance with default values, so changes made through Default
        /// are not seen on the next access.
        /// </summary>
        public static SourceTreeResolverOptions Default { get { return new SourceTreeResolverOptions(); } }

        #region ISourceTreeResolverOptions Members
        public bool SearchInAssemblies {
            get { return _SearchInAssemblies; }
            set { _SearchInAssemblies = value; }
        }

        public bool CacheElementsFromAssemblies {
            get { return _CacheElementsFromAssemblies; }
            set { _CacheElementsFromAssemblies = value; }
        }

        public bool ResolveAliases {
            get { return _ResolveAliases; }
            set { _ResolveAliases = value; }
        }

        public bool CanCreateLateBindingVariableDeclaration {
            get { return _CanCreateLateBindingVariableDeclaration; }
            set { _CanCreateLateBindingVariableDeclaration = value; }
        }
        #endregion
    }
}
