/*
 * Extends IRecord with a settable reference to its cached table.
 */
namespace CR_ImportNamespace.Caching {
    public interface ICachedRecord : IRecord {
        ICachedTable Table { get; set; }
    }
}
