/*
 * Event data holding a path and an untyped interop object.
 */
namespace DevExpress.ZenmeRix.Decompiler {
    public class LoadingResolvedScopeEventArgs {
        public string Path;
        public object InteropObject;
    }
}
