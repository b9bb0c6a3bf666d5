/*
 * Keeps the organize-members settings as a single CriteriaGroupsByScope object and hands loading
 * and saving to it. SetDefaultSettings swaps in a new object, so any reference taken earlier still
 * sees the old settings.
 */
using DevExpress.CodeRush.Core;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
    internal class OrganizeMembersOptions {
        public const string STR_OrganizeMembers = "OrganizeMembers";

        private CriteriaGroupsByScope _GroupsByScope;

        public OrganizeMembersOptions() {
            _GroupsByScope = new CriteriaGroupsByScope();
        }

        public void LoadOptions(DecoupledStorage storage) {
            _GroupsByScope.Load(storage);
        }
        public void SaveOptions(DecoupledStorage storage) {
            _GroupsByScope.Save(storage);
        }
        public void SetDefaultSettings() {
            _GroupsByScope = CriteriaGroupsByScope.GetDefaultSettings();
        }
        public CriteriaGroupsByScope GroupsByScope {
            get { return _GroupsByScope; }
            set { _GroupsByScope = value; }
        }
    }
}
