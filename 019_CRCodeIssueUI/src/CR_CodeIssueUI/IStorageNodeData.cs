/*
 * Declares a type that reads its data from a StorageNodeReader and writes it to a
 * StorageNodeWriter.
 */
namespace CR_CodeIssueUI
{
    public interface IStorageNodeData
    {
        void Read(StorageNodeReader reader);
        void Write(StorageNodeWriter writer);
    }
}
