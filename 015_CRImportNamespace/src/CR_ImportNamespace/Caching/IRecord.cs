/*
 * A record with a long key that converts to and from bytes and creates new instances.
 */
namespace CR_ImportNamespace.Caching {
    public interface IRecord {
        long Key { get; set; }
        int GetSize();
        byte[] GetBytes();
        void ParseBytes(byte[] bytes);
        IRecord CreateInstance();
    }
}
