/*
 * A resource entry exposes its data object and a flag saying whether it is a resource dictionary.
 */
namespace DevExpress.CodeRush.Decompiler.DataModel.Resources {
    public interface IResourceItem {
        bool IsResourceDictionary { get; }
        object Data { get; }
    }
}
