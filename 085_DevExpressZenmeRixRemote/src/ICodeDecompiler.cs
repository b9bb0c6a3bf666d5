namespace DevExpress.ZenmeRix.Remote {
    public interface ICodeDecompiler {
        /// <summary>
        /// The memberType argument and the result are plain ints rather than the MemberType and
        /// ResultCode enums.
        /// </summary>
        int DecompileMember(string assemblyName, string typeName, string memberSignature, int memberType, string languageName, out string disassembly, out string errors);
        AsyncDecompileResult DecompileMemberAsync(string assemblyName, string typeName, string memberSignature, int memberType, string languageName, int callbackIndex);
        bool AssemblyIsOpen(string assemblyName);
        bool LoadAssembly(string fullPathToAssembly);
        bool UnloadAssembly(string assemblyName);
        void UnloadOwnedAssemblies();
    }
}
