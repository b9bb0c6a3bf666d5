/*
 * Abstract record base that holds the table CachedTable assigns when reading or adding records.
 */
namespace CR_ImportNamespace.Caching {
  public abstract class CachedRecordBase : RecordBase, ICachedRecord {
    public ICachedTable Table { get; set; }

    protected CachedRecordBase() { }
  }
}
