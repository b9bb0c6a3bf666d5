using DevExpress.CodeRush.Core;

namespace Refactor_WidenScope {
    /// <summary>
    /// The settings of Widen Scope and Promote to Field: how far a variable's scope is widened, and
    /// whether a promoted field keeps the local's initial value.
    /// </summary>
    public class WidenScopeOptions {
        const VariableScope DefaultVariableScope = VariableScope.IncreaseByOneLevel;
        const bool DefaultInitializePromotedField = true;

        VariableScope _VariableScope;
        bool _InitializePromotedField;

        public WidenScopeOptions() {
            _VariableScope = DefaultVariableScope;
            _InitializePromotedField = DefaultInitializePromotedField;
        }

        public static WidenScopeOptions Default { get { return new WidenScopeOptions(); } }

        public VariableScope VariableScope { get { return _VariableScope; } set { _VariableScope = value; } }
        public bool InitializePromotedField { get { return _InitializePromotedField; } set { _InitializePromotedField = value; } }

        public static WidenScopeOptions LoadFrom(DecoupledStorage storage) {
            WidenScopeOptions result = new WidenScopeOptions();
            if (storage != null) {
                result._VariableScope = (VariableScope)storage.ReadInt32("Options", "VariableScope", (int)DefaultVariableScope);
                result._InitializePromotedField = storage.ReadBoolean("Options", "InitializePromotedField", DefaultInitializePromotedField);
            }
            return result;
        }

        public void Save(DecoupledStorage storage) {
            if (storage == null)
                return;
            storage.WriteInt32("Options", "VariableScope", (int)VariableScope);
            storage.WriteBoolean("Options", "InitializePromotedField", InitializePromotedField);
        }
    }
}
