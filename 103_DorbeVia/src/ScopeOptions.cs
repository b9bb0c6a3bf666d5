/*
 * Keeps the access level to use for each kind of generated member (fields, constants, methods,
 * properties, events, types and nested types) and moves these choices to and from a CodeRush
 * DecoupledStorage section named "Options". Every instance starts with the built-in defaults. Load
 * then overwrites each setting with its stored value, falling back to that setting's default. Save
 * writes all seven settings back under the same keys. The constructor is protected, so callers
 * outside the class hierarchy get instances through LoadFrom or Default.
 */
using DevExpress.CodeRush.Core;

namespace DorbeVia
{
    public class ScopeOptions
    {
        const string STR_OptionsSectionName = "Options";
        /// <summary>
        /// Built-in defaults are private for fields, constants and methods, public for properties,
        /// events and types, and Parent for nested types; Utils.GetMemberScopeExpansion resolves
        /// Parent from the editor's active element.
        /// </summary>
        const MemberScope DefaultFieldScope = MemberScope.Private;
        const MemberScope DefaultConstantScope = MemberScope.Private;
        const MemberScope DefaultMethodScope = MemberScope.Private;
        const MemberScope DefaultPropertyScope = MemberScope.Public;
        const MemberScope DefaultEventScope = MemberScope.Public;
        const MemberScope DefaultTypeScope = MemberScope.Public;
        const MemberScope DefaultNestedTypeScope = MemberScope.Parent;
        /// <summary>
        /// These key names are what Load and Save share; renaming one makes any value saved under
        /// the old key unreachable, so Load returns that setting's default instead.
        /// </summary>
        const string STR_FieldScope = "FieldScope";
        const string STR_ConstantScope = "ConstantScope";
        const string STR_MethodScope = "MethodScope";
        const string STR_PropertyScope = "PropertyScope";
        const string STR_EventScope = "EventScope";
        const string STR_TypeScope = "TypeScope";
        const string STR_NestedTypeScope = "NestedTypeScope";
        MemberScope _FieldScope;
        MemberScope _ConstantScope;
        MemberScope _MethodScope;
        MemberScope _PropertyScope;
        MemberScope _EventScope;
        MemberScope _TypeScope;
        MemberScope _NestedTypeScope;

        /// <summary>
        /// Applying defaults here means an instance never has uninitialized settings, even when a
        /// later Load returns early.
        /// </summary>
        protected ScopeOptions()
        {
            RestoreDefaults();
        }

        /// <summary>
        /// This is the only place that resets all seven fields; the constructor uses it, and Load
        /// uses it to recover from a failed read.
        /// </summary>
        void RestoreDefaults()
        {
            _FieldScope = DefaultFieldScope;
            _ConstantScope = DefaultConstantScope;
            _MethodScope = DefaultMethodScope;
            _PropertyScope = DefaultPropertyScope;
            _EventScope = DefaultEventScope;
            _TypeScope = DefaultTypeScope;
            _NestedTypeScope = DefaultNestedTypeScope;
        }

        /// <summary>
        /// The instance is built with defaults before loading, so passing null storage returns the
        /// plain defaults.
        /// </summary>
        public static ScopeOptions LoadFrom(DecoupledStorage storage)
        {
            ScopeOptions scope = new ScopeOptions();
            scope.Load(storage);
            return scope;
        }

        public void Load(DecoupledStorage storage)
        {
            // Null storage leaves the current values as they are rather than resetting them.
            if (storage == null)
                return;

            // Each read is given that setting's own default, so a missing key changes only that
            // one setting.
            try
            {
                _FieldScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_FieldScope, typeof(MemberScope), DefaultFieldScope);
                _ConstantScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_ConstantScope, typeof(MemberScope), DefaultConstantScope);
                _MethodScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_MethodScope, typeof(MemberScope), DefaultMethodScope);
                _PropertyScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_PropertyScope, typeof(MemberScope), DefaultPropertyScope);
                _EventScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_EventScope, typeof(MemberScope), DefaultEventScope);
                _TypeScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_TypeScope, typeof(MemberScope), DefaultTypeScope);
                _NestedTypeScope = (MemberScope)storage.ReadEnum(STR_OptionsSectionName, STR_NestedTypeScope, typeof(MemberScope), DefaultNestedTypeScope);
            }
            catch
            {
                // Any exception resets every field, including those read successfully before the
                // failing call, so a partly loaded state never remains.
                RestoreDefaults();
            }
        }

        /// <summary>
        /// Writes all seven values under the same section and keys that Load reads; null storage is
        /// ignored.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteEnum(STR_OptionsSectionName, STR_FieldScope, _FieldScope);
            storage.WriteEnum(STR_OptionsSectionName, STR_ConstantScope, _ConstantScope);
            storage.WriteEnum(STR_OptionsSectionName, STR_MethodScope, _MethodScope);
            storage.WriteEnum(STR_OptionsSectionName, STR_PropertyScope, _PropertyScope);
            storage.WriteEnum(STR_OptionsSectionName, STR_EventScope, _EventScope);
            storage.WriteEnum(STR_OptionsSectionName, STR_TypeScope, _TypeScope);
            storage.WriteEnum(STR_OptionsSectionName, STR_NestedTypeScope, _NestedTypeScope);
        }
        
        /// <summary>
        /// Each access returns a new instance, so changes made to it do not carry over to later
        /// calls.
        /// </summary>
        public static ScopeOptions Default { get { return new ScopeOptions(); } }

        public MemberScope FieldScope { get { return _FieldScope; } set { _FieldScope = value; } }
        public MemberScope ConstantScope { get { return _ConstantScope; } set { _ConstantScope = value; } }
        public MemberScope MethodScope { get { return _MethodScope; } set { _MethodScope = value; } }
        public MemberScope PropertyScope { get { return _PropertyScope; } set { _PropertyScope = value; } }
        public MemberScope EventScope { get { return _EventScope; } set { _EventScope = value; } }
        public MemberScope TypeScope { get { return _TypeScope; } set { _TypeScope = value; } }
        public MemberScope NestedTypeScope { get { return _NestedTypeScope; } set { _NestedTypeScope = value; } }
    }
}
