/*
 * Index entry for one stored record: key, file offset, byte length, existence flag and an optional
 * cached instance.
 */
namespace CR_ImportNamespace.Caching
{
    public class RecordIndexDescriptor
    {
        public const int SIZE = 21; //sizeof(long) + sizeof(long) + sizeof(int) + sizeof(bool)
        public long Key;
        public long Offset;
        public int Size;
        public bool Exist;
        /// <summary>
        /// Not counted in SIZE.
        /// </summary>
        public IRecord CachedRecord;
    }
}
