/*
 * Not a Flags enum: read is 0, and read and write is 1.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum BufferLockFlags
    {
        BLF_READ = 0,
        BLF_READ_AND_WRITE = 1
    }
}
