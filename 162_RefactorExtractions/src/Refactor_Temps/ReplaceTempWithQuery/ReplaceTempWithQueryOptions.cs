/*
 * Holds two flags, named for unique-name checks at type scope and member scope, which are both
 * true after construction or a reset.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace Refactor_Temps.ReplaceTempWithQuery {
    public class ReplaceTempWithQueryOptions {
        private bool _TypeScopeUniqueName;
        private bool _MemberScopeUniqueName;
        public ReplaceTempWithQueryOptions() {
            ResetToDefaults();
        }
        /// <summary>
        /// The constructor calls this, so a new instance and a reset one hold the same values.
        /// </summary>
        public void ResetToDefaults() {
            TypeScopeUniqueName = true;
            MemberScopeUniqueName = true;
        }
        public bool TypeScopeUniqueName {
            get { return _TypeScopeUniqueName; }
            set { _TypeScopeUniqueName = value; }
        }
        public bool MemberScopeUniqueName {
            get { return _MemberScopeUniqueName; }
            set { _MemberScopeUniqueName = value; }
        }
    }
}
