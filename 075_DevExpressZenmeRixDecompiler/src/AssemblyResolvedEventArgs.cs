/*
 * Event data wrapping a resolved metadata scope, exposing the scope's location as a file path plus
 * a settable untyped interop object.
 */
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler {
    public class AssemblyResolvedEventArgs {
        IMetaDataScope _Scope;
        public AssemblyResolvedEventArgs(IMetaDataScope scope) {
            this._Scope = scope;
        }
        public IMetaDataScope Scope {
            get {
                return this._Scope;
            }
        }
        public string FilePath {
            get {
                // A null scope yields a null path instead of throwing.
                return this._Scope == null ? null : this._Scope.Location;
            }
        }
        public object InteropObject;
    }
}
