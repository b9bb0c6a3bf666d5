namespace DevExpress.ZenmeRix.Remote {
    /// <summary>
    /// Gets the outcome as a ResultCode, while the async delegate's result carries it as an int.
    /// </summary>
    public delegate void DecompileMemberCallback(
        ResultCode resultCode,
        string disassembly,
        string errors
    );
    /// <summary>
    /// memberType is the int form of MemberType.
    /// </summary>
    public delegate AsyncDecompileResult DecompileMemberAsyncDelegate(
        string assemblyName,
        string typeName,
        string memberSignature,
        int memberType,
        string languageName,
        int callbackIndex
    );
}
