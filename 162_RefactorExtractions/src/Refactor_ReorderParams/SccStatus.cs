namespace Refactor_ReorderParams
{
    /// <summary>
    /// A file's source-control status as the IDE's source-control manager gives it (SCCUtils.GetFileSccStatus):
    /// the IDE's own states (the values of its __SccStatus) and the states that the providers of Team Foundation
    /// Server, Mercurial and DXVCS report above them. Nothing means the file is under no source control.
    /// </summary>
    [System.Flags]
    public enum SccStatus
    {
        SCC_STATUS_INVALID = -1,
        SCC_STATUS_None = 0,
        SCC_STATUS_CONTROLLED = 0x1,
        SCC_STATUS_CHECKEDOUT = 0x2,
        SCC_STATUS_OUTOTHER = 0x4,
        SCC_STATUS_OUTEXCLUSIVE = 0x8,
        SCC_STATUS_OUTMULTIPLE = 0x10,
        SCC_STATUS_OUTOFDATE = 0x20,
        SCC_STATUS_DELETED = 0x40,
        SCC_STATUS_LOCKED = 0x80,
        SCC_STATUS_MERGED = 0x100,
        SCC_STATUS_SHARED = 0x200,
        SCC_STATUS_PINNED = 0x400,
        SCC_STATUS_MODIFIED = 0x800,
        SCC_STATUS_OUTBYUSER = 0x1000,
        SCC_STATUS_NOMERGE = 0x2000,
        // Team Foundation Server: the local copy is behind the index, another user holds a lock, the server
        // holds a newer version; its first provider property (a pending change of the user's own).
        SCC_STATUS_INDEXOUTOFDATE = 0x20000,
        SCC_STATUS_LOCKEDOTHER = 0x40000,
        SCC_STATUS_NEWERINREMOTE = 0x80000,
        SCC_STATUS_TFS_PROPERTY1_MASK = 0x100000,
        // Mercurial: the file is changed in the working copy, or its provider needs no check-out.
        SCC_STATUS_MERCURIAL_CHECKEDOUT = 0x200000,
        SCC_STATUS_MERCURIAL_NOCHECKOUT = 0x400000,
        // DXVCS: the file is checked out to the user.
        SCC_STATUS_DXVCS_CHECKEDOUT = 0x800000
    }
}
